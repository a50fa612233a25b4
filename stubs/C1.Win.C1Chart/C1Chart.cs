// Stand-in for the commercial chart library C1.Win.C1Chart (no registry serves it): the chart
// model with the members the chart renderer calls. SaveImage draws it with System.Drawing (ChartPainter).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace C1.Win.C1Chart
{
    public enum Chart2DTypeEnum { XYPlot, Bar, Area, Pie, Bubble }
    public enum SymbolShapeEnum { None, Box }
    public enum LinePatternEnum { None, Solid }
    public enum FillTypeEnum { Solid }
    public enum CompassEnum { North, South, East, West }
    public enum AnnotationMethodEnum { Values, ValueLabels }
    public enum AttachMethodEnum { DataIndex }
    public enum LabelCompassEnum { Center }

    public class C1Chart : ISupportInitialize
    {
        public int Width { get; set; } = 300;
        public int Height { get; set; } = 200;
        public Area ChartArea { get; } = new Area();
        public ChartGroups ChartGroups { get; } = new ChartGroups();
        public Legend Legend { get; } = new Legend();
        public ChartLabels ChartLabels { get; } = new ChartLabels();
        public bool UseAntiAliasedGraphics { get; set; }
        public bool UseAntiAliasedText { get; set; }

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>Draws the chart at Width x Height and stores the encoded image in imageData.</summary>
        public void SaveImage(ref byte[] imageData, ImageFormat format)
        {
            using (var image = new Bitmap(Width, Height))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(image))
                    ChartPainter.Paint(this, g);
                image.Save(ms, format);
                imageData = ms.ToArray();
            }
        }
    }

    public class Legend
    {
        public bool Visible { get; set; }
        public CompassEnum Compass { get; set; } = CompassEnum.East;
    }

    public class Area
    {
        /// <summary>Swaps the axes: X runs up the left side and Y along the bottom.</summary>
        public bool Inverted { get; set; }
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    public class Axis
    {
        /// <summary>NaN means the limit is taken from the data.</summary>
        public double Min { get; set; } = double.NaN;
        public double Max { get; set; } = double.NaN;
        public bool NoAnnoOverlap { get; set; }
        public AnnotationMethodEnum AnnoMethod { get; set; }
        public ValueLabelsCollection ValueLabels { get; } = new ValueLabelsCollection();
    }

    public class ValueLabel
    {
        public double NumericValue { get; set; }
        public string Text { get; set; }
    }

    public class ValueLabelsCollection : IEnumerable<ValueLabel>
    {
        private readonly List<ValueLabel> items = new List<ValueLabel>();

        public ValueLabel Add(double value, string text)
        {
            var label = new ValueLabel { NumericValue = value, Text = text };
            items.Add(label);
            return label;
        }

        public void Clear() => items.Clear();
        public IEnumerator<ValueLabel> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ChartGroups : IEnumerable<ChartGroup>
    {
        private readonly ChartGroup[] groups = { new ChartGroup(), new ChartGroup() };

        public ChartGroup this[int index] => groups[index];
        public IEnumerator<ChartGroup> GetEnumerator() => ((IEnumerable<ChartGroup>)groups).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ChartGroup
    {
        public Chart2DTypeEnum ChartType { get; set; }
        public bool Stacked { get; set; }
        /// <summary>
        /// The painter never reads Use3D, so a group set to 3D still draws flat here, whereas
        /// C1Chart gives such a group depth.
        /// </summary>
        public bool Use3D { get; set; }
        public PieStyle Pie { get; } = new PieStyle();
        public ChartData ChartData { get; } = new ChartData();
    }

    public class PieStyle
    {
        public bool Clockwise { get; set; }
        /// <summary>Radius of the hole as a percentage of the pie's radius; 0 draws a full pie.</summary>
        public int InnerRadius { get; set; }
    }

    public class ChartData
    {
        public ChartDataSeriesCollection SeriesList { get; } = new ChartDataSeriesCollection();
    }

    public class ChartDataSeriesCollection : IEnumerable<ChartDataSeries>
    {
        private readonly List<ChartDataSeries> items = new List<ChartDataSeries>();

        public int Count => items.Count;
        public ChartDataSeries this[int index] => items[index];

        public ChartDataSeries AddNewSeries()
        {
            var series = new ChartDataSeries();
            items.Add(series);
            return series;
        }

        public int IndexOf(ChartDataSeries series) => items.IndexOf(series);
        public void Clear() => items.Clear();
        public IEnumerator<ChartDataSeries> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ChartDataSeries
    {
        public ChartDataSeries()
        {
            PointData = new PointDataArray(this);
        }

        public string Label { get; set; }
        public ChartDataArray X { get; } = new ChartDataArray();
        public ChartDataArray Y { get; } = new ChartDataArray();
        /// <summary>Bubble sizes.</summary>
        public ChartDataArray Y1 { get; } = new ChartDataArray();
        /// <summary>Setting its Length sizes X and Y together.</summary>
        public PointDataArray PointData { get; }
        public FillStyle FillStyle { get; } = new FillStyle();
        public LineStyle LineStyle { get; } = new LineStyle();
        public SymbolStyle SymbolStyle { get; } = new SymbolStyle();
    }

    public class ChartDataArray
    {
        private double[] values = new double[0];

        public int Length
        {
            get { return values.Length; }
            set { Array.Resize(ref values, value); }
        }

        /// <summary>Takes any numeric value; reads back as double.</summary>
        public object this[int index]
        {
            get { return values[index]; }
            set { values[index] = Convert.ToDouble(value); }
        }
    }

    public class PointDataArray
    {
        private readonly ChartDataSeries series;

        internal PointDataArray(ChartDataSeries series)
        {
            this.series = series;
        }

        public int Length
        {
            get { return series.X.Length; }
            set { series.X.Length = value; series.Y.Length = value; }
        }
    }

    public class FillStyle
    {
        public FillTypeEnum FillType { get; set; }
        public Color Color1 { get; set; } = Color.Gray;
        public Color OutlineColor { get; set; } = Color.Black;
        public int OutlineThickness { get; set; }
    }

    public class LineStyle
    {
        public LinePatternEnum Pattern { get; set; } = LinePatternEnum.Solid;
    }

    public class SymbolStyle
    {
        public SymbolShapeEnum Shape { get; set; } = SymbolShapeEnum.Box;
    }

    public class ChartLabels
    {
        public LabelsCollection LabelsCollection { get; } = new LabelsCollection();
    }

    public class LabelsCollection : IEnumerable<Label>
    {
        private readonly List<Label> items = new List<Label>();

        public Label AddNewLabel()
        {
            var label = new Label();
            items.Add(label);
            return label;
        }

        public IEnumerator<Label> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A text attached to one data point (group, series, point index).</summary>
    public class Label
    {
        /// <summary>
        /// Only DataIndex exists here, and the painter ignores this value: it always places the
        /// label by group, series and point index. C1Chart also offers attaching by coordinates.
        /// </summary>
        public AttachMethodEnum AttachMethod { get; set; }
        public AttachMethodData AttachMethodData { get; } = new AttachMethodData();
        public string Text { get; set; }
        /// <summary>
        /// The painter centres every label on its point and ignores Compass and Connected. In
        /// C1Chart these place the label to one side of the point and draw a line joining them.
        /// </summary>
        public LabelCompassEnum Compass { get; set; }
        public bool Connected { get; set; }
        public int Offset { get; set; }
        public bool Visible { get; set; }
    }

    public class AttachMethodData
    {
        public int GroupIndex { get; set; }
        public int SeriesIndex { get; set; }
        public int PointIndex { get; set; }
    }
}
