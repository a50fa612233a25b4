/*
 * Defines a page part that shows a column chart, built from the framework's default column chart
 * settings with series editing turned off.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class ColumnsChartPart : ChartPart
    {
        public ColumnsChartPart()
        {
            Title = "Columns Chart";
            ComponentName = "Columns Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.ColumnChart);
            chartInfo.EditChartSeries = false;
            ChartInfo = chartInfo;
        }
    }
}
