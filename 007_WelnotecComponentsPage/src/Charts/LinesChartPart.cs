/*
 * Defines a page part that shows a line chart, built from the framework's default line chart
 * settings with series editing turned off.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class LinesChartPart : ChartPart
    {
        public LinesChartPart()
        {
            Title = "Lines Chart";
            ComponentName = "Lines Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.LineChart);
            chartInfo.EditChartSeries = false;
            ChartInfo = chartInfo;
        }
    }
}
