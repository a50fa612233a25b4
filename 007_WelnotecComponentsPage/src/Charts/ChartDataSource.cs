using System.Linq;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.Design.Report.Matrix;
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
        
        public ChartDataSourceMode Mode { get; set; }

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
