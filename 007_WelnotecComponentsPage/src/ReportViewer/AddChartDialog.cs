/*
 * Builds a small child window in code, fills its two lists from the caller's measures and chart
 * types, and exposes the picks through read-only properties once OK or Cancel sets DialogResult.
 * The measure list's positions match the measures array one for one, so the selected index is read
 * straight back into that array. Choosing a measure rewrites the label box with that measure's
 * name.
 */
namespace Welnotec.Components.Page.ReportViewer
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using NorbeTix.UI.Controls;
    using DecisionsFramework.Design.Report;
    using DecisionsFramework.Design.Report.SubcalcFields;

    /// <summary>
    /// Asks for an ad-hoc chart of a report viewer: the measure (the count of the first group, then the
    /// report's subtotals), the chart type and the label of the measure. Target is the grouped field
    /// the chart splits by, the field of the first measure.
    /// </summary>
    public class AddChartDialog : SilverChildWindow
    {
        private readonly ComboBox cbMeasure = new ComboBox { Margin = new Thickness(2) };
        private readonly ComboBox cbChartType = new ComboBox { Margin = new Thickness(2) };
        private readonly TextBox txtLabel = new TextBox { Margin = new Thickness(2) };
        /// <summary>
        /// Starts empty rather than null so Target, Measure and ShowDialog can read its length
        /// before any measures arrive.
        /// </summary>
        private SubCalcFieldDefinition[] measures = new SubCalcFieldDefinition[0];

        public AddChartDialog()
        {
            WindowTitle = "Add Chart";
            DefaultWindowSize = new Size(300, 170);

            Button ok = new Button { Content = "OK", Width = 75, Margin = new Thickness(2) };
            Button cancel = new Button { Content = "Cancel", Width = 75, Margin = new Thickness(2) };
            ok.Click += (s, e) => DialogResult = true;
            cancel.Click += (s, e) => DialogResult = false;
            // Overwrites whatever label was typed each time the measure changes; when the
            // selection clears, Measure is null and the label becomes empty.
            cbMeasure.SelectionChanged += (s, e) => txtLabel.Text = MeasureName(Measure);

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            StackPanel root = new StackPanel { Margin = new Thickness(4) };
            root.Children.Add(new TextBlock { Text = "Measure" });
            root.Children.Add(cbMeasure);
            root.Children.Add(new TextBlock { Text = "Chart Type" });
            root.Children.Add(cbChartType);
            root.Children.Add(new TextBlock { Text = "Label" });
            root.Children.Add(txtLabel);
            root.Children.Add(buttons);
            Content = root;
        }

        /// <summary>The grouped field the chart splits its values by.</summary>
        public string Target
        {
            get { return measures.Length > 0 ? measures[0].FieldName : null; }
        }

        public SubCalcFieldDefinition Measure
        {
            // The index is valid here because the combo's items are built from this array in the
            // same order.
            get { return cbMeasure.SelectedIndex >= 0 ? measures[cbMeasure.SelectedIndex] : null; }
        }

        public ChartType ChartType
        {
            // With no chart types given nothing is selected, so the enum's default value is
            // returned.
            get { return cbChartType.SelectedItem is KeyValuePair<ChartType, string> ? ((KeyValuePair<ChartType, string>)cbChartType.SelectedItem).Key : default(ChartType); }
        }

        public string MeasureLabel
        {
            get { return txtLabel.Text; }
        }

        /// <summary>Describes the count measure; null when another measure is charted.</summary>
        public string RecordCountDescription
        {
            // Only index 0 gets a description: with Target "Region" this gives "Count of Region".
            get { return cbMeasure.SelectedIndex == 0 ? string.Format("Count of {0}", Target) : null; }
        }

        /// <summary>The chart takes its category labels from the group values.</summary>
        public string[] CategoryLabels
        {
            get { return null; }
        }

        public void ShowDialog(SubCalcFieldDefinition[] measures, IEnumerable<KeyValuePair<ChartType, string>> chartTypes)
        {
            // Assigned before the combo is filled, since filling or selecting fires
            // SelectionChanged, whose handler reads Measure from this array.
            this.measures = measures ?? new SubCalcFieldDefinition[0];
            cbMeasure.ItemsSource = this.measures.Select(MeasureName).ToArray();
            cbChartType.ItemsSource = (chartTypes ?? new KeyValuePair<ChartType, string>[0]).ToArray();
            cbChartType.DisplayMemberPath = "Value";
            // Selecting the first entry fires SelectionChanged, so the label starts with that
            // measure's name.
            if (this.measures.Length > 0) cbMeasure.SelectedIndex = 0;
            if (cbChartType.Items.Count > 0) cbChartType.SelectedIndex = 0;
            Show();
        }

        private static string MeasureName(SubCalcFieldDefinition measure)
        {
            if (measure == null) return string.Empty;
            // For example, a TypeOfCalc that formats as Sum on field Amount shows as "Sum of
            // Amount".
            return string.Format("{0} of {1}", measure.TypeOfCalc, measure.FieldName);
        }
    }
}
