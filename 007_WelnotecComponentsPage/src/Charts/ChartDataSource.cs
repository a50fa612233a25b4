using System.Linq;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Page.Layouts;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Components.Page.Charts
{
    /// <summary>
    /// Names the report a chart reads from, so the report can be listed as something the chart
    /// uses.
    /// </summary>
    public class ChartDataSource : IElementLinkProvider
    {

        [WritableValue]
        public string ReportId { get; set; }

        [WritableValue]
        public SubCalcFieldDefinition[] Series { get; set; }
        
        // Saved with the page, as the part reads them when it runs.
        [WritableValue]
        public ChartDataSourceMode Mode { get; set; }

        [WritableValue]
        public string DefaultSeries { get; set; }

        /// <summary>
        /// The output the chart reads from the loaded view: the matrix in matrix mode, the
        /// report's subtotals otherwise.
        /// </summary>
        public Output OutputOf(ReportViewContext context)
        {
            if (context == null)
                return null;
            return Mode == ChartDataSourceMode.Matrix ? context.MatrixOutput : context.ReportAggregationData;
        }

        /// <summary>
        /// The names of the picked series (null when none is picked, so every series is read).
        /// </summary>
        public string[] SeriesNames()
        {
            return Series == null || Series.Length == 0 ? null : Series.Select(s => s.OutputName).ToArray();
        }

        /// <summary>
        /// The values the chart exports: the top level of the picked series of the output, or,
        /// with no output, the report's total (none when that is not known either).
        /// </summary>
        public ChartDataItem[] ExportItems(Output output, int? total)
        {
            if (output != null)
                return new NorbeTix.UI.Controls.Charting.ChartSource(output).GetItems(new string[0], SeriesNames())
                    .SelectMany(series => series.Value.Where(item => item.Value.HasValue)
                        .Select(item => new ChartDataItem { Series = series.Key, Label = item.Label, Value = item.Value.Value, Format = item.Format }))
                    .ToArray();
            if (total.HasValue)
                return new[] { new ChartDataItem { Series = "Total", Label = "Total", Value = total.Value } };
            return new ChartDataItem[0];
        }

        /// <summary>
        /// Returns null, not an empty array, when no report is set or it is only whitespace.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (!string.IsNullOrWhiteSpace(ReportId))
                return new ElementUsageData[] { new ElementUsageData() { ToEntityId = this.ReportId, Role = "Report" } };

            return null;
        }
    }

}
