namespace Welnotec.Designers.Reports.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using NorbeTix.UI.Controls;
    using DecisionsFramework.Design.Report;
    using DecisionsFramework.Design.Report.SubcalcFields;

    /// <summary>
    /// Asks the report designer for a new chart: its title, its type (the one chosen in the views
    /// menu first) and which of the report's groupings and subtotals it charts. ChartInfo holds the
    /// answer once DialogResult is true.
    /// </summary>
    public class AddChartDialog : SilverChildWindow
    {
        private readonly TextBox txtTitle = new TextBox { Margin = new Thickness(2) };
        private readonly ComboBox cbChartType = new ComboBox { Margin = new Thickness(2) };
        private readonly ListBox lbFields = new ListBox { Margin = new Thickness(2), Height = 120 };
        private SubCalcFieldDefinition[] fields = new SubCalcFieldDefinition[0];

        public AddChartDialog()
        {
            WindowTitle = "Add Chart";
            DefaultWindowSize = new Size(320, 300);

            Button ok = new Button { Content = "OK", Width = 75, Margin = new Thickness(2) };
            Button cancel = new Button { Content = "Cancel", Width = 75, Margin = new Thickness(2) };
            ok.Click += (s, e) =>
            {
                // A chart needs a title and at least one charted field.
                if (string.IsNullOrEmpty(txtTitle.Text) || SelectedFields.Length == 0)
                    return;
                DialogResult = true;
            };
            cancel.Click += (s, e) => DialogResult = false;

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            StackPanel root = new StackPanel { Margin = new Thickness(4) };
            root.Children.Add(new TextBlock { Text = "Title" });
            root.Children.Add(txtTitle);
            root.Children.Add(new TextBlock { Text = "Chart Type" });
            root.Children.Add(cbChartType);
            root.Children.Add(new TextBlock { Text = "Fields" });
            root.Children.Add(lbFields);
            root.Children.Add(buttons);
            Content = root;
        }

        /// <summary>The chart to add: the chosen type's settings with the title and the charted fields.</summary>
        public ChartInfo ChartInfo
        {
            get
            {
                ChartInfo info = ChartInfo.BuildChartInfo(SelectedChartType);
                info.ChartType = SelectedChartType;
                info.Title = txtTitle.Text;
                info.FieldsDefinition = SelectedFields;
                return info;
            }
        }

        private ChartType SelectedChartType
        {
            get { return cbChartType.SelectedItem is ChartType ? (ChartType)cbChartType.SelectedItem : default(ChartType); }
        }

        private SubCalcFieldDefinition[] SelectedFields
        {
            get
            {
                return lbFields.Items.OfType<CheckBox>()
                    .Where(cb => cb.IsChecked == true)
                    .Select(cb => (SubCalcFieldDefinition)cb.Tag)
                    .ToArray();
            }
        }

        /// <summary>
        /// Shows the dialog for a chart of the given type over the given groupings and subtotals; the
        /// first of them (the first grouping when there is one) is checked.
        /// </summary>
        public void ShowDialog(ChartType chartType, SubCalcFieldDefinition[] fieldDefinitions)
        {
            fields = fieldDefinitions ?? new SubCalcFieldDefinition[0];
            cbChartType.ItemsSource = System.Enum.GetValues(typeof(ChartType)).Cast<ChartType>().Where(t => t != ChartType.Table).ToArray();
            cbChartType.SelectedItem = chartType;
            lbFields.Items.Clear();
            for (int i = 0; i < fields.Length; i++)
            {
                lbFields.Items.Add(new CheckBox { Content = FieldLabel(fields[i]), Tag = fields[i], IsChecked = i == 0 });
            }
            txtTitle.Text = fields.Length > 0 ? FieldLabel(fields[0]) : chartType.ToString();
            Show();
        }

        private static string FieldLabel(SubCalcFieldDefinition field)
        {
            if (!string.IsNullOrEmpty(field.OutputName))
                return field.OutputName;
            return string.Format("{0} of {1}", field.TypeOfCalc, field.FieldName);
        }
    }
}
