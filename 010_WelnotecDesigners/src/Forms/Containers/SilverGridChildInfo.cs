using Welnotec.Components.Page;

namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Class that contains information about a child that's contained in a grid/table. 
    /// </summary>
    public sealed class SilverGridChildInfo : SilverContainerChildInfo
    {
        /// <summary>
        /// The column the control is displayed in.
        /// </summary>
        public int Column { get; private set; }
        /// <summary>
        /// The number of columns that the child spans.
        /// </summary>
        public int ColumnSpan { get; private set; }
        /// <summary>
        /// The row the control is displayed on.
        /// </summary>
        public int Row { get; private set; }
        /// <summary>
        /// The number of rows that the child spans. 
        /// </summary>
        public int RowSpan { get; private set; }

        /// <summary>
        /// Initializes a child with a grid layout.
        /// </summary>
        /// <param name="child">The child.</param>
        /// <param name="column">The column.</param>
        /// <param name="columnSpan">The column span.</param>
        /// <param name="row">The row.</param>
        /// <param name="rowSpan">The row span. </param>
        public SilverGridChildInfo(object child,int column, int columnSpan, int row, int rowSpan) : base(child)
        {
            // Values are stored exactly as given, with no range or span check. A zero or negative
            // span, or a negative column or row, is kept as is. Each property has a private
            // setter, so an instance cannot change after it is built; moving or resizing a child
            // means building a new one.
            this.Column = column;
            this.ColumnSpan = columnSpan;
            this.Row = row;
            this.RowSpan = rowSpan;
        }
    }
}
