/*
 * A chart fed by a single list of aggregated data items, with no series names.
 */
using System.Collections.Generic;

namespace NorbeTix.UI.Controls.Charting
{
    public interface IChartSingleSeries : IChart
    {
        List<AggregatedDataItem> DataSource { get; set; }
    }
}
