/*
 * Provides a WPF editor control for a calculated matrix dimension, with one child field config for
 * each non-null field of the dimension. Child configs are filled either through the static
 * PopulateDimensionConfiguration or by AfterDimensionIsSet once DimensionDefinition is assigned.
 * Both paths also copy the dimension's total and percentage flags. After every collection change,
 * each child is marked as first or last. Newly configured items open the dimension editor, and the
 * template's add button asks the owning MatrixConfig to add a child element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnotec.Designers.Reports.Matrix.Editors;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Matrix.Dimensions;

namespace Welnotec.Designers.Reports.Matrix
{
    /// <summary>
    /// The control template may supply a Button named PART_AddField, which OnApplyTemplate wires to
    /// add a field.
    /// </summary>
    [TemplatePart(Name = TemplatePartAddFieldButton, Type = typeof(Button))]
    public class CalcDimensionConfig : DimensionConfigurations
    {
        private const string TemplatePartAddFieldButton = "PART_AddField";
        private Button _addButton;

        /// <summary>
        /// The static constructor sets the Type exposed through DimensionType.
        /// </summary>
        static CalcDimensionConfig()
        {
            _dimensionType = typeof (CalculatedDimension);
        }

        private static Type _dimensionType;
        public static Type DimensionType
        {
            get { return _dimensionType; }
        }

        public CalcDimensionConfig()
        {
            Style = MatrixResources.CalcDimensionConfig;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no such Button, the cast yields null and no click handler is
            // attached.
            _addButton = GetTemplateChild(TemplatePartAddFieldButton) as Button;
            if (_addButton != null) _addButton.Click += OnAddButtonClick;
        }

        private void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            // Without an owning MatrixConfig, the click does nothing.
            if (MatrixConfig != null)
                MatrixConfig.AddChildElement(ElementId);
        }

        protected override void AfterCollectionChanged()
        {
            base.AfterCollectionChanged();
            var configs = configurations;
            // For example, with 3 configs lastPos is 2: index 0 is first, index 2 is last and
            // index 1 is neither. A single config is both, and an empty collection skips the loop.
            int lastPos = configs.Count - 1;
            for (int i = 0; i <= lastPos; i++)
            {
                var data = configs[i];
                data.IsFirstDimension = (i == 0);
                data.IsLastDimension = (i == lastPos);
            }
        }

        protected override void AfterConfiguringItem(DimensionConfig item)
        {
            base.AfterConfiguringItem(item);
            // Only items flagged IsNew open the editor; existing ones are left as they are.
            if (item.IsNew)
            {
                MatrixElementEditor.EditDimensionConfiguration(item);
            }
        }

        public static new CalcDimensionConfig GetDimensionConfig(CalculatedDimension dimension)
        {
            // The returned config has no fields yet; PopulateDimensionConfiguration fills it.
            return new CalcDimensionConfig();
        }

        public new static void PopulateDimensionConfiguration(CalculatedDimension dimension, CalcDimensionConfig dimensionConfig)
        {
            foreach (var field in dimension.Fields)
            {
                // Null fields are skipped, so there can be fewer configs than Fields.
                if (field != null)
                {
                    var config = new CalcFieldConfig();
                    config.ParentDimension = dimensionConfig;
                    DimensionConfig.PopulateDimensionConfiguration(field, config);
                    config.IsEditing = false;
                    dimensionConfig.configurations.Add(config);
                }
            } 
            dimensionConfig.HasTotal = dimension.TotalDimension;
            dimensionConfig.HasPercent = dimension.ComputePercentageDimension;
        }

        protected override void AfterDimensionIsSet()
        {
            // If the definition is not a CalculatedDimension, the control is left untouched.
            var calculatedDim = DimensionDefinition as CalculatedDimension;
            if (calculatedDim == null)
                return;
            foreach (var field in calculatedDim.Fields)
            {
                if (field != null)
                {
                    var config = new CalcFieldConfig();
                    config.ParentDimension = this;
                    config.DimensionDefinition = field;
                    config.IsEditing = false;
                    // New configs are appended to whatever the collection already holds.
                    configurations.Add(config);
                }
            }
            HasTotal = calculatedDim.TotalDimension;
            HasPercent = calculatedDim.ComputePercentageDimension;
        }
    }
}
