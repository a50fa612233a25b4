/*
 * Value converters for report wizard bindings. One turns a collection of report elements into an
 * enabled flag, one picks a display name for an element, and one picks a themed icon for a title
 * string or an element type. All three are one-way: ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using Welnotec.Designers.Reports.Components;
using NorbeTix.UI.Themes;
using DecisionsFramework;
using Welnotec.Designers.Reports.ReportWizard.Controls;

namespace Welnotec.Designers.Reports.ReportWizard {
    /// <summary>
    /// Yields true only for a non-empty ObservableCollection&lt;SilverReportElement&gt;; null,
    /// empty or any other type yields false. For example, two elements give true and zero give
    /// false.
    /// </summary>
    public class ItemSourceToEnableConverter : IValueConverter {
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            if (value is System.Collections.ObjectModel.ObservableCollection<SilverReportElement>) {
                var silReports = value as System.Collections.ObjectModel.ObservableCollection<SilverReportElement>;
                if (silReports.Count > 0)
                    return true;
                else
                    return false;
            } else
                return false;
        }
        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Type checks run in order, so the first matching branch decides. Charts show Label, elements
    /// and columns show ComponentName, and any other value gives an empty string.
    /// </summary>
    public class RenderDisplayName : IValueConverter {
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            if (value is SilverReportElement) {
                var silElement = value as SilverReportElement;
                return silElement.ComponentName;
            } else if (value is SilverReportColumnElement) {
                var silColumn = value as SilverReportColumnElement;
                return silColumn.ComponentName;

            } else if (value is SilverReportChartElement) {
                var silChart = value as SilverReportChartElement;
                return silChart.Label;
            } else
                return string.Empty;            
        }
        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotSupportedException();
        }
    }



    public class RenderImageBasedOnTitle : IValueConverter {
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            if (value is string) {
                var stringVal = value as string;
                // Titles are matched exactly and case-sensitively; any other string yields an
                // empty string instead of an image.
                if (stringVal == "Data Sources")
                    return ThemeManager.Instance.GetThemedImageByKey("RWIconDataSource");
                else if (stringVal == "Data Filters")
                    return ThemeManager.Instance.GetThemedImageByKey("RWIconFunnelSource");
                else
                    return string.Empty;
            } else if (value is SilverReportElement) {
                var silElement = value as SilverReportElement;
                // Elements flagged IsDataSource get the data-source icon; all other elements share
                // the filter icon.
                return ThemeManager.Instance.GetThemedImageByKey(
                    silElement.IsDataSource ? "RWIconDataSource" : "RWIconFunnelSource");
            } else if (value is SilverReportColumnElement)
            {
                return ThemeManager.Instance.GetThemedImageByKey("ReportDataColumn");

            } else if (value is SilverReportChartElement) {
                // Images are fetched from ThemeManager by key, so they follow the active theme.
                return ThemeManager.Instance.GetThemedImageByKey("TabAddChart");
            } else
                return string.Empty;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotSupportedException();
        }
    }
}
