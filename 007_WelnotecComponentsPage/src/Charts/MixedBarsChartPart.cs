/*
 * Defines a page part that shows a mixed bar chart from the framework's default settings, with
 * series editing turned off and custom colors allowed.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class MixedBarsChartPart : ChartPart
    {
        public MixedBarsChartPart()
        {
            Title = "Mixed Bars Chart";
            ComponentName = "Mixed Bars Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.MixedBarChart);
            chartInfo.EditChartSeries = false;
            chartInfo.CanUseCustomColors = true;
            ChartInfo = chartInfo;
        }
    }
}
