/*
 * Defines a page part that shows an area chart, built from the framework's default area chart
 * settings with series editing turned off.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class AreasChartPart : ChartPart
    {
        public AreasChartPart()
        {
            Title = "Areas Chart";
            ComponentName = "Areas Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.AreaChart);
            chartInfo.EditChartSeries = false;
            ChartInfo = chartInfo;
        }
    }
}
