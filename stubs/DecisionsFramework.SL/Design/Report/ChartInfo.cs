// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the settings of a report
// chart. Each chart type has its own settings class; BuildChartInfo makes the one for a type. Setting a
// property raises PropertyChanged so a shown chart can redraw.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DecisionsFramework.Design.Report
{
    public enum ChartType
    {
        Pie,
        Doughnut,
        CounterChart,
        CountersChart,
        BarChart,
        SimpleBarChart,
        StackedBarChart,
        MixedBarChart,
        WinLossChart,
        BulletChart,
        ColumnChart,
        DotChart,
        GaugeChart,
        AreaChart,
        BubbleChart,
        LineChart,
        Table
    }

    public enum ChartLabelType
    {
        None,
        Label,
        Value,
        LabelAndValue
    }

    public enum HistoricalValueMode
    {
        None,
        CurrentValue,
        Provide,
        ThirtyDays,
        Stored
    }

    public partial class ChartInfo : INotifyPropertyChanged
    {
        private ChartLabelType chartLabelType;
        private int groupsOverXCount;
        private bool putAnyGroupOverXIntoOtherCategory;

        public event PropertyChangedEventHandler PropertyChanged;

        public ChartType ChartType { get; set; }

        public ChartLabelType ChartLabelType
        {
            get { return chartLabelType; }
            set { Set(ref chartLabelType, value); }
        }

        public int GroupsOverXCount
        {
            get { return groupsOverXCount; }
            set { Set(ref groupsOverXCount, value); }
        }

        public bool PutAnyGroupOverXIntoOtherCategory
        {
            get { return putAnyGroupOverXIntoOtherCategory; }
            set { Set(ref putAnyGroupOverXIntoOtherCategory, value); }
        }

        /// <summary>A settings object of the class that belongs to <paramref name="chartType"/>.</summary>
        public static ChartInfo BuildChartInfo(ChartType chartType)
        {
            ChartInfo info;
            switch (chartType)
            {
                case ChartType.CounterChart: info = new CounterChartInfo(); break;
                case ChartType.CountersChart: info = new CountersChartInfo(); break;
                case ChartType.GaugeChart: info = new GaugeChartInfo(); break;
                default: info = new ChartInfo(); break;
            }
            info.ChartType = chartType;
            return info;
        }

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(field, value)) return;
            field = value;
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>Settings of a chart whose values are shown as counters colored low/normal/high by thresholds.</summary>
    public abstract partial class CounterChartInfoBase : ChartInfo
    {
        private double lowValue, normalValue, highValue, historicalValue;
        private HistoricalValueMode historicalValueMode;
        private bool useHistoricalValue, reverseLowAndHighStyles;

        public double LowValue { get { return lowValue; } set { Set(ref lowValue, value); } }
        public double NormalValue { get { return normalValue; } set { Set(ref normalValue, value); } }
        public double HighValue { get { return highValue; } set { Set(ref highValue, value); } }
        public double HistoricalValue { get { return historicalValue; } set { Set(ref historicalValue, value); } }
        public HistoricalValueMode HistoricalValueMode { get { return historicalValueMode; } set { Set(ref historicalValueMode, value); } }
        public bool UseHistoricalValue { get { return useHistoricalValue; } set { Set(ref useHistoricalValue, value); } }
        public bool ReverseLowAndHighStyles { get { return reverseLowAndHighStyles; } set { Set(ref reverseLowAndHighStyles, value); } }
    }

    public partial class CounterChartInfo : CounterChartInfoBase
    {
    }

    public partial class CountersChartInfo : CounterChartInfoBase
    {
    }

    public enum SortOrder
    {
        None,
        Ascending,
        Descending,
        Unknown
    }

    /// <summary>An action offered on a report row's entity.</summary>
    public partial class EntityReportAction
    {
        public string EntityID { get; set; }
        public string EntityTypeName { get; set; }
    }
}
