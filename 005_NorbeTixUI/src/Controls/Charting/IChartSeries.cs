/*
 * A chart fed by several named series, each a list of aggregated data items.
 */
using System.Collections.Generic;
using DecisionsFramework.Design.Report;

namespace NorbeTix.UI.Controls.Charting
{
    public interface IChartSeries : IChart
    {
        Dictionary<string, List<AggregatedDataItem>> DataSource { get; set; }
    }
}
