// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the report grid's members of
// report columns, rows and navigate action headers (number format options, row and cell colours, the
// parameters a row hands to the page it opens). Data only.
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Utilities.Data;
using NorbeTix.UI.Utilities;

namespace DecisionsFramework.Design.Report.Service.Comunication
{
    public partial class ReportColumnInfo
    {
        /// <summary>Position of the column among the grouped columns; -1 when it is not grouped.</summary>
        public int GroupingOrder { get; set; }
        /// <summary>With CustomFormat a currency or percentage column uses Decimals and the group separator below.</summary>
        public NumberFormatOptions FormatOptions { get; set; }
        public int Decimals { get; set; }
        public string NumberGroupSeparator { get; set; }
        public bool UseNumberGroupSeparator { get; set; }
    }

    /// <summary>The colours of a report row or cell; a colour left null keeps the grid's default.</summary>
    public class ReportColors
    {
        public DesignerColor Foreground { get; set; }
        public DesignerColor SelectedForeground { get; set; }
        public DesignerColor Background { get; set; }
        public DesignerColor SelectedBackground { get; set; }
    }

    public partial class ReportRow
    {
        public ReportColors RowColors { get; set; }
        /// <summary>Colours of single cells: Name is the column's field name, OutputValue a ReportColors.</summary>
        public DataPair[] CellColors { get; set; }
        /// <summary>The values the row hands on when it is selected (e.g. to the page a navigate action opens).</summary>
        public DataPair[] SelectionParameters { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Actions
{
    public partial class NavigateActionHeader
    {
        public string PageName { get; set; }
        public DataPair[] PageParameters { get; set; }
    }
}
