using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// One text output laid into a cell of the text view grid by ReportDataBuilder: the output,
    /// its row and column slot, whether it has the alternate background and whether it is among
    /// the last cells of its group.
    /// </summary>
    public class ReportTextCellModel
    {
        public ReportCustomOutput Data { get; set; }

        public bool IsAlternate { get; set; }

        public bool IsLastSlot { get; set; }

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }
    }
}
