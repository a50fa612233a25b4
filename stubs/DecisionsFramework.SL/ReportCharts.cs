// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the groupings and subtotals
// a designed chart is drawn from, and the ReportingService operation that adds a chart to the report being
// designed (the client reaches the implementation registered with ServiceClientFactory; no server here). Also the object editor information of
// ReplaceDateColumnEditor.
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.SubcalcFields;

namespace DecisionsFramework.Design.Report
{
    public partial class ChartInfo
    {
        /// <summary>The groupings and subtotals of the report the chart is drawn from.</summary>
        public SubCalcFieldDefinition[] FieldsDefinition { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Reporting
{
    public partial interface IReportingServiceContract
    {
        /// <summary>Adds a chart to the report being designed; returns the context id of the chart.</summary>
        string AddChart(AbstractUserContext userContext, string reportContextId, string title, ChartType chartType, SubCalcFieldDefinition[] fieldsDefinition, string[] categoryLabels);
    }

    public partial class ReportingServiceClient : ServiceClientBase<IReportingServiceContract>
    {
        public string AddChart(AbstractUserContext userContext, string reportContextId, string title, ChartType chartType, SubCalcFieldDefinition[] fieldsDefinition, string[] categoryLabels)
        {
            return Invoke("AddChart", s => s.AddChart(userContext, reportContextId, title, chartType, fieldsDefinition, categoryLabels));
        }
    }
}

namespace DecisionsFramework.Design.Report
{
    /// <summary>The object editor that replaces a date column by a calculated column of the given type.</summary>
    public partial class ReplaceDateColumnEditorInformation : DecisionsFramework.Design.Properties.EditorInformation
    {
        public string SourceColumnId { get; set; }
        public string CalculatedColumnTypeName { get; set; }
    }
}
