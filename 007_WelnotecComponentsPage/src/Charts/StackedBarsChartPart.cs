/*
 * Defines a page part that shows a stacked bar chart from the framework's default settings, with
 * series editing turned off and custom colors allowed.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class StackedBarsChartPart : ChartPart
    {
        public StackedBarsChartPart()
        {
            Title = "Stacked Bars Chart";
            ComponentName = "Stacked Bars Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.StackedBarChart);
            chartInfo.EditChartSeries = false;
            chartInfo.CanUseCustomColors = true;
            ChartInfo = chartInfo;
        }
    }
}
