/*
 * Value converters that colour a report cell from per-field brushes stored on its row item.
 * Convert looks up FieldName in the row's CellsColors and passes the entry to the virtual
 * GetBrush. Each subclass overrides GetBrush to choose the foreground, selected foreground,
 * background or selected background brush.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DecisionsFramework.ServiceLayer.Services.ContextData;
namespace Welnotec.Controls.ReportDesigner
{
    /// <summary>
    /// Derives from FrameworkElement so that FieldName can be a bindable dependency property.
    /// </summary>
    public class CellPresenterForegroundConverter : FrameworkElement,IValueConverter
    {
        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register("FieldName", typeof(string), typeof(CellPresenterForegroundConverter), 
            new PropertyMetadata(null));


        /// <summary>
        /// Returns null when the value is not a ReportRowItem, FieldName is null, or the row holds
        /// no brushes for that field.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Brush textBrush = null;

            ReportRowItem rowData = value as ReportRowItem;
            if (rowData != null)
            {
                string fldName = this.FieldName;

                if (fldName != null && rowData.CellsColors.ContainsKey(fldName))
                        textBrush = GetBrush(rowData.CellsColors[fldName]);
            }

            return textBrush; 
        }

        /// <summary>
        /// Conversion is one way only; nothing is written back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        protected virtual  Brush GetBrush(ReportElementBrushes brushes)
        {
            return brushes.Foreground;
        }

        /// <summary>
        /// Performs the same field lookup as Convert against a supplied dictionary, then defers to
        /// the overridable GetBrush.
        /// </summary>
        protected Brush GetBrush(IDictionary<string, ReportElementBrushes>  brushes)
        {
            if (this.FieldName != null && brushes.ContainsKey(this.FieldName))
                return GetBrush(brushes[this.FieldName]);
            else
                return null;
        }
   
    }

    public class CellPresenterSelectedForegroundConverter : CellPresenterForegroundConverter
    {
        protected override Brush GetBrush(ReportElementBrushes brushes)
        {
            return brushes.SelectedForeground;
        }
    }

    public class CellPresenterBackgroundConverter : CellPresenterForegroundConverter
    {
        protected override Brush GetBrush(ReportElementBrushes brushes)
        {
            return brushes.Background;
        }
    }

    public class CellPresenterSelectedBackgroundConverter : CellPresenterForegroundConverter
    {
        protected override Brush GetBrush(ReportElementBrushes brushes)
        {
            return brushes.SelectedBackground;
        }
    }
}
