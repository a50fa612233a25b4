/*
 * Tracks one vertex of a polyline's point collection as a GlobalPoint that reads the vertex again
 * on each GetPoint call, so it follows edits made to the collection after construction.
 */
using System;
using System.Windows;
using NorbeTix.UI;

namespace Welnotec.Designers.Flows.Adorners
{
    /// <summary>
    /// Represents a point of a Polyline control within a global coordinates system.
    /// </summary>
    public sealed class PolylinePoint : GlobalPoint
    {
        private System.Windows.Media.PointCollection points;
        private int pointIndex;

        /// <summary>
        /// points[pointIndex] is read at construction, so the index must be valid at that moment.
        /// </summary>
        public PolylinePoint(UIElement sourceElement, System.Windows.Media.PointCollection points, int pointIndex)
            : base(sourceElement, points[pointIndex])
        {
            this.points = points;
            this.pointIndex = pointIndex;
        }

        public override Point GetPoint(UIElement target)
        {
            // If the collection is null or has shrunk below the index, the source point falls back
            // to 0,0 instead of throwing, and the base conversion uses that.
            if (this.points == null || this.points.Count <= this.pointIndex) this.SourcePoint = new Point(0, 0);
            else this.SourcePoint = this.points[this.pointIndex];
            return base.GetPoint(target);
        }
    }
}
