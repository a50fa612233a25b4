/*
 * Defines a page part that shows a dot chart, built from the framework's default dot chart
 * settings with series editing turned off.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class DotsChartPart : ChartPart
    {
        public DotsChartPart()
        {
            Title = "Dots Chart";
            ComponentName = "Dots Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.DotChart);
            chartInfo.EditChartSeries = false;
            ChartInfo = chartInfo;
        }
    }
}
