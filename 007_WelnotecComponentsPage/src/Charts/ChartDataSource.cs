using DecisionsFramework.Design;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Report.SubcalcFields;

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
