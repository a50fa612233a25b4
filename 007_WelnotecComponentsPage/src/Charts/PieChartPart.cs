/*
 * Defines a page part that shows a pie chart from the framework's default pie settings, with
 * series editing turned off and custom colors allowed.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class PieChartPart : ChartPart
    {
        public PieChartPart()
        {
            Title = "Pies Chart";
            ComponentName = "Pies Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.Pie);
            chartInfo.EditChartSeries = false;
            chartInfo.CanUseCustomColors = true;
            ChartInfo = chartInfo;
        }
    }
}
