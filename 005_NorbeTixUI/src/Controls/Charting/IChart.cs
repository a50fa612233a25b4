/*
 * A chart is given a host and chart info, builds its elements, shows itself in a panel, and
 * exposes its legend items and whether it has data.
 */
using DecisionsFramework.Design.Report;
using System.Collections.ObjectModel;
using System.Windows.Controls;


namespace NorbeTix.UI.Controls.Charting
{
    public interface IChart
    {
        ChartHost Host { get; set; }
        ChartInfo ChartInfo { get; set; }
        bool HasData { get; }
        void Show(Panel area);
        void BuildChartElements();

        ObservableCollection<ChartLegendItem> LegendItems { get; }
    }
}
