// Stand-in for the outside framework's chart request (DecisionsFramework.Design.Report):
// the chart type, size, settings and data rows that the server hands to an IChartRenderer.
using System.Collections.Generic;
using DecisionsFramework.Design.Flow.CoreSteps.StandardSteps;
using DecisionsFramework.Design.Page;

namespace DecisionsFramework.Design.Report
{
    public class ChartOutputData
    {
        public ChartType OutputType { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public DynamicDataRow[] ChartDataSource { get; set; }
        /// <summary>One row of named settings, e.g. LowValue, PieIsDonut.</summary>
        public DynamicDataRow ExtraSettings { get; set; }
        public ChartLabelType ChartLabelType { get; set; }
        public ChartLegendPosition LegendPosition { get; set; }
        public DesignerColor ElementsBorderColor { get; set; }
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
    }

    /// <summary>A plug-in that turns chart data into images (PNG bytes).</summary>
    public interface IChartRenderer
    {
        IEnumerable<byte[]> RenderChart(ChartOutputData data);
    }

    public enum ChartType
    {
        Pie,
        Doughnut,
        CounterChart,
        CounterChartWithLabel,
        BarChartHorizontal,
        BarChartVertical,
        BarChartHorizontalStacked,
        BarChartVerticalStacked,
        ColumnChart,
        LineChart,
        DotChart,
        AreaChart,
        BubbleChart,
        GaugeChart
    }

    public enum ChartLabelType { None, Value, Label, Both }

    public enum ChartLegendPosition { None, North, South, East, West }

    public enum HistoricalValueMode { None, CurrentValue, Provide, ThirtyDays, Stored }

    public enum CounterChartLabelBehavior { None, Bottom, BottomWrap, BottomFixedWidth }
}

namespace DecisionsFramework.Design.Page
{
    /// <summary>A colour chosen in a designer, by HTML name or #RRGGBB.</summary>
    public class DesignerColor
    {
        public string ColorName { get; set; }
    }
}
