/*
 * Draws multi-series data as bar charts, one series per distinct "Series" value.
 */
using C1.Win.C1Chart;
using DecisionsFramework.Design.Report;

namespace JaltaTec.ChartRenderer
{
    internal sealed class ColumnsRenderer : C1MultiSeriesBaseRenderer
    {
        protected override void SetupChartGroup(ChartOutputData data, ChartGroup group)
        {
            group.ChartType = Chart2DTypeEnum.Bar;
        }
    }
}
