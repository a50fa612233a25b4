/*
 * What a waypoint drag moves: nothing, the start point, the end point, or a point.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Designers.Flows
{
    public enum WaypointDragMode
    {
        None,
        StartPoint,
        EndPoint,
        Point
    }
}
