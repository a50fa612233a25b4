// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the kinds of matrix
// dimensions a report's MatrixDefinition holds (namespace ...Report.Matrix.Dimensions), the calculated
// field of a calc dimension (...Report.Matrix.Field), and the ReportingService operation that opens a
// server-side edit context for one matrix element. Data classes only: they hold what the server fills in.
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Design.Report.Matrix
{
    public partial class AbstractDimension
    {
        /// <summary>Id of the element inside the report's matrix definition.</summary>
        public string Id { get; set; }
        /// <summary>Name of the kind of dimension, as the matrix designer lists it.</summary>
        public string DimensionTypeName { get; set; }
        public string DimensionName { get; set; }
        /// <summary>The report field the dimension groups by (null for dimensions over no field).</summary>
        public string FieldName { get; set; }
        public string NumberFormatString { get; set; }
        public bool TotalDimension { get; set; }
        public bool ComputePercentageDimension { get; set; }
    }
}

namespace DecisionsFramework.Design.Report.Matrix.Field
{
    public enum CalculationType
    {
        Value,
        Count,
        Sum,
        Average,
        Min,
        Max
    }

    /// <summary>One calculation of a calculated dimension.</summary>
    public class CalculatedField : AbstractDimension
    {
        public string Title { get; set; }
        public CalculationType CalculationType { get; set; }
    }
}

namespace DecisionsFramework.Design.Report.Matrix.Dimensions
{
    using DecisionsFramework.Design.Report.Matrix.Field;

    public enum SummaryOverflowType
    {
        None,
        Expand,
        Summarize
    }

    public enum UnspecifiedValueBehavior
    {
        Draw,
        DoNotDraw
    }

    public enum DateCalculationType
    {
        Normal,
        DayOfWeekNumber,
        DayOfWeekName,
        DayOfMonth,
        Month,
        Quarter,
        Year
    }

    public enum AgingSummarySortOrder
    {
        Ascending,
        Descending
    }

    public enum AgingDimensionReferencePointType
    {
        Now,
        Today
    }

    public enum SummarizedDataOtherHandling
    {
        Ignore,
        Include
    }

    /// <summary>One dimension over all rows.</summary>
    public class AllDimension : AbstractDimension { }

    /// <summary>Groups by the values of a field.</summary>
    public class ByValueDimension : AbstractDimension { }

    /// <summary>Groups by a calculated part of a date field.</summary>
    public class ByDateValueDimension : AbstractDimension
    {
        public DateCalculationType CalculationType { get; set; }
    }

    /// <summary>Groups a date field into age ranges.</summary>
    public class AgingDimension : AbstractDimension
    {
        public AgingSummary[] AgingSummaries { get; set; }
        public AgingSummarySortOrder SortOrder { get; set; }
        public AgingDimensionReferencePointType ReferencePointType { get; set; }
        public SummaryOverflowType BeforeSummariesAction { get; set; }
        public string BeforeSummariesLabel { get; set; }
        public SummaryOverflowType AfterSummariesAction { get; set; }
        public string AfterSummariesLabel { get; set; }
    }

    public class AgingSummary
    {
        public string Label { get; set; }
        public int Days { get; set; }
    }

    /// <summary>Groups a numeric field into ranges.</summary>
    public class NumericRangeDimension : AbstractDimension
    {
        public NumericRangeSummary[] NumericRangeSummaries { get; set; }
        public decimal Start { get; set; }
        public SortOrder SortOrder { get; set; }
        public SummaryOverflowType BeforeSummariesAction { get; set; }
        public string BeforeSummariesLabel { get; set; }
        public SummaryOverflowType AfterSummariesAction { get; set; }
        public string AfterSummariesLabel { get; set; }
    }

    public class NumericRangeSummary
    {
        public string Label { get; set; }
        public decimal Size { get; set; }
    }

    /// <summary>Groups the values of a field into named summaries.</summary>
    public class SummarizedValueDimension : AbstractDimension
    {
        public SummarizedValueData[] ValuesToSummarize { get; set; }
        public SummarizedDataOtherHandling OtherHandling { get; set; }
        public string OtherLabel { get; set; }
    }

    public class SummarizedValueData
    {
        public string Id { get; set; }
        public string SummaryName { get; set; }
        public string[] Values { get; set; }
        public bool IncludeNulls { get; set; }
    }

    /// <summary>A dimension of calculations over fields.</summary>
    public class CalculatedDimension : AbstractDimension
    {
        public CalculatedField[] Fields { get; set; }
    }

    /// <summary>A fixed label.</summary>
    public class LabelDimension : AbstractDimension { }
}

namespace DecisionsFramework.ServiceLayer.Services.Reporting
{
    public partial interface IReportingServiceContract
    {
        /// <summary>Opens an edit context (for a remote context editor) on one element of the report's matrix.</summary>
        string GetMatrixElementEditContext(AbstractUserContext userContext, string reportContextId, string elementId);
    }

    public partial class ReportingServiceClient : ServiceClientBase<IReportingServiceContract>
    {
        public string GetMatrixElementEditContext(AbstractUserContext userContext, string reportContextId, string elementId)
        {
            return Invoke("GetMatrixElementEditContext", s => s.GetMatrixElementEditContext(userContext, reportContextId, elementId));
        }
    }
}
