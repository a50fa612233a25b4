// Stands in for the Silverlight Toolkit's charting types (System.Windows.Controls.DataVisualization.Charting):
// the data point and legend item controls that series expose, and the series types (bars, columns, lines,
// areas, scatter dots, bubbles), which make one data point per item of their ItemsSource, reading its
// independent and dependent values by property name. They hold their values; nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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

    public abstract class Series : Control
    {
        private readonly ObservableCollection<object> legendItems = new ObservableCollection<object>();

        public object Title { get; set; }

        public ObservableCollection<object> LegendItems
        {
            get { return legendItems; }
        }
    }

    /// <summary>A series of one data point per item of ItemsSource, with one legend item.</summary>
    public abstract class DataPointSeries : Series
    {
        private readonly List<DataPoint> dataPoints = new List<DataPoint>();
        private IEnumerable itemsSource;
        private string independentValuePath;
        private string dependentValuePath;

        public Style DataPointStyle { get; set; }

        public string IndependentValuePath
        {
            get { return independentValuePath; }
            set { independentValuePath = value; Refresh(); }
        }

        public string DependentValuePath
        {
            get { return dependentValuePath; }
            set { dependentValuePath = value; Refresh(); }
        }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set { itemsSource = value; Refresh(); }
        }

        public IEnumerable<DataPoint> ActiveDataPoints
        {
            get { return dataPoints; }
        }

        private void Refresh()
        {
            dataPoints.Clear();
            LegendItems.Clear();
            if (itemsSource == null)
                return;
            foreach (object item in itemsSource)
            {
                DataPoint point = new DataPoint { DataContext = item, IndependentValue = Read(item, independentValuePath), DependentValue = Read(item, dependentValuePath) as IComparable };
                if (DataPointStyle != null)
                    point.Style = DataPointStyle;
                dataPoints.Add(point);
            }
            LegendItems.Add(new LegendItem { Owner = this, Content = Title });
        }

        private static object Read(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
                return item;
            var property = item.GetType().GetProperty(path);
            return property == null ? null : property.GetValue(item, null);
        }
    }

    public class BarSeries : DataPointSeries
    {
    }

    public class ColumnSeries : DataPointSeries
    {
    }

    public class LineSeries : DataPointSeries
    {
    }

    public class AreaSeries : DataPointSeries
    {
    }

    public class ScatterSeries : DataPointSeries
    {
    }

    public class BubbleSeries : DataPointSeries
    {
    }
}
