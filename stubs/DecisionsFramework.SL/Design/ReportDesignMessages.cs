// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the messages the server sends
// to the report designer's notification bus when the report being designed (ReportContextId) changes.
// Data classes only.
namespace DecisionsFramework.Design.Report.Service.Comunication
{
    public abstract class ReportDesignMessage
    {
        public string ReportContextId { get; set; }
    }

    public class ReportPreviewDataChanged : ReportDesignMessage { }

    public class ReportFiltersDeleted : ReportDesignMessage
    {
        public string[] ReportFilters { get; set; }
    }

    public class ReportFilterAdded : ReportDesignMessage { }

    public class ReportPropertyChanged : ReportDesignMessage { }

    public class FilterPropertyChanged : ReportDesignMessage { }

    public class FilterNameChanged : ReportDesignMessage
    {
        public string FilterContextId { get; set; }
        public string Name { get; set; }
    }

    public class ColumnPropertyChanged : ReportDesignMessage
    {
        public string ColumnContextId { get; set; }
        public string Title { get; set; }
    }

    public class ColumnDefinitionChanged : ReportDesignMessage
    {
        public string ColumnContextId { get; set; }
    }

    public class CalculatedColumnPropertyChanged : ReportDesignMessage
    {
        public string ObjectContextId { get; set; }
        public string Title { get; set; }
    }

    public class GroupedColumnChanged : ReportDesignMessage
    {
        public string[] NewGroupedColumns { get; set; }
    }

    public class ChartPropertyChanged : ReportDesignMessage
    {
        public DecisionsFramework.Design.Report.ChartInfo NewChartInfo { get; set; }
    }

    public class ReportElementAdded : ReportDesignMessage
    {
        public ReportElementInfo ReportElementInfo { get; set; }
    }

    public class ReportMatrixDefinitionChanged : ReportDesignMessage { }

    public class ReportFieldAdded : ReportDesignMessage
    {
        public string DataSource { get; set; }
        public string FieldName { get; set; }
    }

    public class ReportFieldRemoved : ReportDesignMessage
    {
        public string DataSource { get; set; }
        public string FieldName { get; set; }
    }

    public class ReportFieldsAdded : ReportDesignMessage
    {
        public ReportFieldInfo[] FieldInfos { get; set; }
    }

    public class ReportReportFieldsUpdated : ReportDesignMessage { }
}

namespace DecisionsFramework.Design.Form.Service.Communication
{
    /// <summary>Sent by the server when an object that is edited remotely (a report element) changed.</summary>
    public class RemoteEditableObject
    {
    }
}
