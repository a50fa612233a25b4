/*
 * Builds a tree of row headers. AddRow attaches a child one level deeper, gives it its sibling
 * index and links it to the previous sibling, then returns that index. Collapse and Expand flip
 * IsCollapsed and push the same height difference, negative or positive, to the following rows and
 * to the parent.
 */
using System;

namespace NorbeTix.UI.Controls.Matrix
{
    public class RowHeaderInfo : HeaderInfo
    {
        public int AddRow(RowHeaderInfo row)
        {
            row.Parent = this;
            row.Level = this.Level + 1;
            int index = row.Index = Children.Count;

            Children.Add(row);

            if (index > 0)
            {
                row.Previous = Children[index - 1];
                Children[index - 1].Next = row;
            }

            return index;
        }

        public override void Collapse()
        {
            IsCollapsed = true;
            // With a minimum height set, only the part above it is removed. For example, Height 40
            // and MinHeight 10 give 30; without a minimum the full 40 goes.
            double heightDif = this.MinHeight > 0 ? this.Height - this.MinHeight : this.Height;
            this.UpdateNext(0, -heightDif);
            this.UpdateParent(0, -heightDif);
        }

        public override void Expand()
        {
            IsCollapsed = false;
            double heightDif = this.MinHeight > 0 ? this.Height - this.MinHeight : this.Height;
            this.UpdateParent(0, heightDif);
            this.UpdateNext(0, heightDif);
        }
    }
}
