/*
 * Defines a page part that shows a bullet chart, built from the framework's default bullet chart
 * settings with series editing turned off.
 */
using DecisionsFramework.Design.Report;

namespace Welnotec.Components.Page.Charts
{
    public class BulletsChartPart : ChartPart
    {
        public BulletsChartPart()
        {
            Title = "Bullets Chart";
            ComponentName = "Bullets Chart";
            var chartInfo = DecisionsFramework.Design.Report.ChartInfo.BuildChartInfo(ChartType.BulletChart);
            chartInfo.EditChartSeries = false;
            ChartInfo = chartInfo;
        }
    }
}
