/*
 * Supplies the midpoint of one arrow segment as a GlobalPoint, recomputed from the arrow's current
 * points each time it is asked.
 */
using System.Windows;
using NorbeTix.UI.Controls;

namespace NorbeTix.UI
{
    public sealed class SegmentCenterPoint : GlobalPoint
    {
        private Arrow arrow;
        private int segmentStartIndex;

        public SegmentCenterPoint(Arrow arrow, int segmentStartIndex)
            : base(arrow, new Point(0, 0))
        {
            this.arrow = arrow;
            this.segmentStartIndex = segmentStartIndex;
        }

        /// <summary>
        /// The midpoint is stored in SourcePoint and then mapped through the base class. Points
        /// (0,0) and (10,4) give (5,2). segmentStartIndex must leave room for the next vertex.
        /// </summary>
        public override Point GetPoint(UIElement target)
        {
            if (this.arrow == null)
            {
                this.SourcePoint = new Point(0, 0);
            }
            else
            {
                var verticies = arrow.Points;
                Point previousVertex = verticies[segmentStartIndex];
                Point vertex = verticies[segmentStartIndex + 1];
                this.SourcePoint = new Point((previousVertex.X + vertex.X) / 2, (previousVertex.Y + vertex.Y) / 2);
            }
            return base.GetPoint(target);
        }
    }
}
