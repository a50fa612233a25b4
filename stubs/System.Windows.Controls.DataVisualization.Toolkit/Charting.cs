// Stands in for the Silverlight Toolkit's charting types (System.Windows.Controls.DataVisualization.Charting):
// the data point and legend item controls that series expose. They hold their values; nothing is drawn.
using System.Windows;
using System.Windows.Controls;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public class DataPoint : Control
    {
        public static readonly DependencyProperty IndependentValueProperty =
            DependencyProperty.Register("IndependentValue", typeof(object), typeof(DataPoint), new PropertyMetadata(null));

        public static readonly DependencyProperty DependentValueProperty =
            DependencyProperty.Register("DependentValue", typeof(IComparable), typeof(DataPoint), new PropertyMetadata(null));

        public object IndependentValue
        {
            get { return GetValue(IndependentValueProperty); }
            set { SetValue(IndependentValueProperty, value); }
        }

        public IComparable DependentValue
        {
            get { return (IComparable)GetValue(DependentValueProperty); }
            set { SetValue(DependentValueProperty, value); }
        }
    }

    public class LegendItem : ContentControl
    {
        public object Owner { get; set; }
    }
}
