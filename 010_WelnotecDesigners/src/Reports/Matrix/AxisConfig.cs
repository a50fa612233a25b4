using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DecisionsFramework.Design.Report.Matrix;

namespace Welnotec.Designers.Reports.Matrix
{
    /// <summary>
    /// The rows or the columns of a matrix: the configs of the axis' dimensions, laid out along
    /// Orientation, and a placeholder that adds a dimension of one of DimensionTypes.
    /// </summary>
    [TemplatePart(Name = TemplatePartAddDimension, Type = typeof(System.Windows.Controls.Primitives.Selector))]
    public class AxisConfig : Control
    {
        private const string TemplatePartAddDimension = "PART_AddDimension";

        private readonly ObservableCollection<DimensionConfig> dimensionConfigs = new ObservableCollection<DimensionConfig>();
        private System.Windows.Controls.Primitives.Selector addDimension;

        public static readonly DependencyProperty IsRowAxisProperty = DependencyProperty.Register("IsRowAxis", typeof(bool), typeof(AxisConfig), new PropertyMetadata(false));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(AxisConfig), new PropertyMetadata(Orientation.Horizontal));
        public static readonly DependencyProperty DimensionTypesProperty = DependencyProperty.Register("DimensionTypes", typeof(IEnumerable), typeof(AxisConfig), new PropertyMetadata(null));

        public AxisConfig()
        {
            Style = MatrixResources.AxisConfig;
        }

        /// <summary>True for the rows of the matrix, false for its columns.</summary>
        public bool IsRowAxis
        {
            get { return (bool)GetValue(IsRowAxisProperty); }
            set { SetValue(IsRowAxisProperty, value); }
        }

        /// <summary>The direction the dimensions of this axis follow one another in.</summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>The kinds of dimensions (AbstractDimension instances) that can be added to this axis.</summary>
        public IEnumerable DimensionTypes
        {
            get { return (IEnumerable)GetValue(DimensionTypesProperty); }
            set { SetValue(DimensionTypesProperty, value); }
        }

        public ObservableCollection<DimensionConfig> DimensionConfigs
        {
            get { return dimensionConfigs; }
        }

        public MatrixConfig MatrixConfig
        {
            get { return TemplatedParent as MatrixConfig ?? FindAncestor<MatrixConfig>(this); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (addDimension != null)
                addDimension.SelectionChanged -= OnAddDimensionSelectionChanged;
            addDimension = GetTemplateChild(TemplatePartAddDimension) as System.Windows.Controls.Primitives.Selector;
            if (addDimension != null)
                addDimension.SelectionChanged += OnAddDimensionSelectionChanged;
        }

        private void OnAddDimensionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AbstractDimension dimension = addDimension.SelectedItem as AbstractDimension;
            if (dimension == null)
                return;
            // The placeholder goes back to its prompt; the new dimension comes with the reloaded definition.
            addDimension.SelectedItem = null;
            AddDimension(dimension);
        }

        /// <summary>Asks the matrix to add a dimension of the kind of the given one to this axis.</summary>
        public void AddDimension(AbstractDimension dimensionType)
        {
            MatrixConfig matrix = MatrixConfig;
            if (matrix == null || dimensionType == null)
                return;
            if (IsRowAxis)
                matrix.AddRowDimension(dimensionType.GetType());
            else
                matrix.AddColumnDimension(dimensionType.GetType());
        }

        /// <summary>Drops every dimension config of the axis.</summary>
        public void ResetConfig()
        {
            foreach (DimensionConfig config in dimensionConfigs)
                config.Axis = null;
            dimensionConfigs.Clear();
        }

        /// <summary>Adds a dimension config at the end of the axis.</summary>
        public void AddConfiguration(DimensionConfig config)
        {
            config.Axis = this;
            config.Orientation = Orientation == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal;
            dimensionConfigs.Add(config);
            for (int i = 0; i < dimensionConfigs.Count; i++)
            {
                dimensionConfigs[i].IsFirstDimension = i == 0;
                dimensionConfigs[i].IsLastDimension = i == dimensionConfigs.Count - 1;
            }
        }

        internal static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element;
            while (current != null)
            {
                current = VisualTreeHelper.GetParent(current) ?? (current as FrameworkElement)?.Parent;
                if (current is T)
                    return (T)current;
            }
            return null;
        }
    }
}
