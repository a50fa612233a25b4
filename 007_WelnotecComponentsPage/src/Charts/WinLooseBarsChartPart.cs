/*
 * Defines a page part that shows a win-loss chart from the framework's default win-loss settings,
 * with series editing turned off.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class WinLooseBarsChartPart : ChartPart
    {
        public WinLooseBarsChartPart()
        {
            Title = "Win-Loss Bars Chart";
            ComponentName = "Win-Loss Bars Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.WinLossChart);
            chartInfo.EditChartSeries = false;
            ChartInfo = chartInfo;
        }
    }
}
