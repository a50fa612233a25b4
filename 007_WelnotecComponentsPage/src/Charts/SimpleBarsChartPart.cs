/*
 * Defines a page part that shows a simple bar chart from the framework's default settings, with
 * series editing turned off and custom colors allowed.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class SimpleBarsChartPart : ChartPart
    {
        public SimpleBarsChartPart()
        {
            Title = "Simple Bars Chart";
            ComponentName = "Simple Bars Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.SimpleBarChart);
            chartInfo.EditChartSeries = false;
            chartInfo.CanUseCustomColors = true;
            ChartInfo = chartInfo;
        }
    }
}
