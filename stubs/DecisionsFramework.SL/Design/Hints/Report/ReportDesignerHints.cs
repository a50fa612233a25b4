// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the hints the server offers
// for the report designer (add a column, add a view, a column's header menu) and the context the designer
// hands the hints service. Data classes only.
namespace DecisionsFramework.Design.Hints.Report
{
    /// <summary>Names the report being designed that the hints are asked for.</summary>
    public class ReportDesignerHintContext
    {
        public string ReportContextId { get; set; }
    }

    public class AddColumnHintData : DecisionsFramework.Design.Hints.AbstractHintData { }

    public class AddViewHintData : DecisionsFramework.Design.Hints.AbstractHintData { }

    /// <summary>A hint on the header of a column of the designed report's data grid.</summary>
    public class ColumnHeaderHintData : DecisionsFramework.Design.Hints.AbstractHintData
    {
        /// <summary>The field of the column; null for any column.</summary>
        public string FieldName { get; set; }
    }
}
