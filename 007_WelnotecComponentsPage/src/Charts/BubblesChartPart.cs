/*
 * Defines a page part that shows a bubble chart, built from the framework's default bubble chart
 * settings with series editing turned off.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class BubblesChartPart : ChartPart
    {
        public BubblesChartPart()
        {
            Title = "Bubbles Chart";
            ComponentName = "Bubbles Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.BubbleChart);
            chartInfo.EditChartSeries = false;
            ChartInfo = chartInfo;
        }
    }
}
