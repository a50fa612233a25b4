using System;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

namespace Welnotec.Designers.Reports.Templates
{
    /// <summary>
    /// Tells which cell of a table template an item was added to, removed from or moved to.
    /// For a move, Row and Column are the new place and OldRow and OldColumn the former one.
    /// </summary>
    public class CellTemplateEventArgs : EventArgs
    {
        public CellTemplateEventArgs(int row, int column, CellDataTemplate dataTemplate)
            : this(row, column, row, column, dataTemplate)
        {
        }

        public CellTemplateEventArgs(int oldRow, int oldColumn, int newRow, int newColumn, CellDataTemplate dataTemplate)
        {
            this.OldRow = oldRow;
            this.OldColumn = oldColumn;
            this.Row = newRow;
            this.Column = newColumn;
            this.DataTemplate = dataTemplate;
        }

        public int Row { get; private set; }

        public int Column { get; private set; }

        public int OldRow { get; private set; }

        public int OldColumn { get; private set; }

        public CellDataTemplate DataTemplate { get; private set; }
    }
}
