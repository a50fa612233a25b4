/*
 * Defines a page part that shows a ring chart using the framework's doughnut chart type, with
 * series editing turned off and custom colors allowed.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class RingChartPart : ChartPart
    {
        public RingChartPart()
        {
            Title = "Ring Chart";
            ComponentName = "Ring Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.Doughnut);
            chartInfo.EditChartSeries = false;
            chartInfo.CanUseCustomColors = true;
            ChartInfo = chartInfo;
        }
    }
}
