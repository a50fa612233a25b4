/*
 * Column node of the matrix header tree. AddColumn links a child into Children with parent, level,
 * index and sibling links. Collapse and Expand shift every following sibling by the width given up
 * or restored. Each Width assignment resizes stretched cells.
 */
using System;
using System.Linq;

namespace NorbeTix.UI.Controls.Matrix
{
    public class ColumnHeaderInfo : HeaderInfo
    {
        public ColumnHeaderInfo()
        {
        }

        public int AddColumn(ColumnHeaderInfo column)
        {
            column.Parent = this;
            column.Level = this.Level + 1;
            // The child's index is the count before insertion, so the third child gets 2 and its
            // Previous is Children[1].
            int index = column.Index = Children.Count;
            Children.Add(column);

            if (index > 0)
            {
                column.Previous = Children[index - 1];
                Children[index - 1].Next = column;
            }

            return index;
        }

        public override void Collapse()
        {
            foreach (ColumnHeaderInfo column in this.Children)
                column.IsCollapsed = true;
            IsCollapsed = HasCollapsedChildern = true;
            // Width given up: with Width 120 and MinWidth 20 following siblings move left by 100,
            // with MinWidth 0 by all 120; Expand mirrors this only if both values are unchanged
            // between the calls.
            double offset = this.MinWidth > 0 ? this.Width - this.MinWidth : this.Width;
            UpdateNext(-offset, 0.0);
        }

        public override void Expand()
        {
            foreach (ColumnHeaderInfo column in this.Children)
                column.IsCollapsed = false;
            IsCollapsed = HasCollapsedChildern = false;
            double offset = this.MinWidth > 0 ? this.Width - this.MinWidth : this.Width;
            UpdateNext(offset, 0.0);
        }
        protected override void OnHeaderWidthChanged()
        {
            foreach (var cell in this.Cells)
            {
                if (cell.ItemSizeMode == MatrixCellSizeMode.Stretch)
                {
                    if (cell.Width < width)
                    {
                        if (cell.CellDisplayData.Count > 0)
                        {
                            // Only stretched cells narrower than the header are resized, rounding
                            // down: a width of 100 over 3 items gives 33 each.
                            cell.ItemWidth = Math.Floor(this.width / cell.CellDisplayData.Count);
                        }
                        else
                        {
                            cell.ItemWidth = width;
                        }
                    }
                }
            }
        }
    }
}
