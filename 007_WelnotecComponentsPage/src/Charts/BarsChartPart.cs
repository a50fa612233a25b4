/*
 * Defines a page part that shows a bar chart, built from the framework's default bar chart
 * settings with series editing turned off.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class BarsChartPart : ChartPart
    {
        public BarsChartPart()
        {
            Title = "Bars Chart";
            ComponentName = "Bars Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.BarChart);
            chartInfo.EditChartSeries = false;
            ChartInfo = chartInfo;
        }
    }
}
