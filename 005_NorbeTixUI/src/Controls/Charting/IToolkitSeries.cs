/*
 * A series drawn in a toolkit chart: it knows its owning chart and exposes its data points, its
 * legend item and its data point style.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows;

namespace NorbeTix.UI.Controls.Charting
{
    public interface IToolkitSeries
    {
        ToolkitChart Owner { get; set; }

        IEnumerable<DataPoint> DataPoints { get; }
        LegendItem LegendItem { get; }

        Style DataPointStyle { get; }
    }
}
