namespace Welnotec.Designers.Common.Mapping
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using NorbeTix.UI;
    using NorbeTix.UI.Adorners;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Controls.Timber;
    using NorbeTix.UI.Themes;
    using Welnotec.Designers.Common.Mapping.Models;

    /// <summary>
    /// The mapping link drag layer is an adorner layer that manages the dragging
    /// of a mapping link between two trees.  The layer keeps track of the current
    /// target, repainting as it needs to and keeping track of the start of the link.
    /// 
    /// This is a very self contained little chunk.  The class itself handles all 
    /// of the OnUpdate and dragging events for both trees, and expects to be placed
    /// between the trees in the stack panel.  Its only external contract is to know
    /// when the drag starts and ends.
    /// </summary>
    public sealed class MappingLinkDragLayer : AdornerLayer
    {
        #region Fields

        /// <summary>
        /// Created lazily on the first real drag movement and thrown away at DragEnd, so each drag
        /// gets a fresh arrow.
        /// </summary>
        private Arrow arrow;
        private SilverNode dragStart;
        /// <summary>
        /// False between DragStart and the pointer first leaving the start node; a press without
        /// movement draws no arrow.
        /// </summary>
        private bool dragStarted;
        private bool dragStartIsLeft;
        private IEnumerable<SilverNode> dragEnds;
        private GlobalPoint dragCurrentLocation;
        private SilverNode dragCurrentNode;
        private ISilverLinkableNode dragCurrentTarget;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the MappingLinkDragLayer class.
        /// </summary>
        public MappingLinkDragLayer()
        {
            this.arrow = null;
        }

        #endregion

        #region Layout and Drawing

        /// <summary>
        /// Called in response to the OnUpdate cycle arranging this layer, allowing it
        /// to arrange its content.
        /// </summary>
        /// <param name="child">The child to arrange, either the arrow or the target ellipse</param>
        /// <param name="size">The size of the layout</param>
        protected override void ArrangeChild(UIElement child, Size size)
        {
            // Draw the arrow adorner and end ellipse
            if (child == this.arrow)
            {
                // Arrange the arrow and get the points
                this.arrow.Arrange(new Rect(0, 0, size.Width, size.Height));

                // Calculate the drag start and end points, used for the actual drawing
                GlobalPoint dragStartPoint = null;
                GlobalPoint dragEndPoint = null;
                double? dragStartPointRadialBias = null;
                double? dragEndPointRadialBias = null;

                // Start by the item being dragged, if there is one.  (It may have been
                // cleared in an odd drag/drop move.)

                UIElement startDrawFrom;
                if (this.dragStart != null)
                {
                    startDrawFrom = this.dragStart;
                    if (this.dragStart.NodeData is ISilverLinkableNode)
                        startDrawFrom = ((ISilverLinkableNode)this.dragStart.NodeData).LinkTarget ?? this.dragStart;
                    // Radial bias is a quarter of width plus height, about half the mean side; a
                    // 20x40 node gives 15, so the line starts at the node's edge, not its centre.
                    dragStartPointRadialBias = (startDrawFrom.RenderSize.Width + startDrawFrom.RenderSize.Height) / 4;
                    dragStartPoint = GlobalRelativePoint.Create(startDrawFrom, double.NaN, double.NaN, double.NaN, double.NaN);
                }

                // If this.dragCurrentNode exists, that takes priority over the mouse position
                if (this.dragCurrentNode != null)
                {
                    // Assumes dragCurrentTarget is set whenever dragCurrentNode is; DragProgress
                    // always sets and clears the two together.
                    UIElement endDrawFrom = this.dragCurrentTarget.LinkTarget ?? this.dragCurrentNode;
                    dragEndPoint = GlobalRelativePoint.Create(endDrawFrom, double.NaN, double.NaN, double.NaN, double.NaN);
                    // The extra 2 keeps the arrowhead just short of the target's edge.
                    dragEndPointRadialBias = (endDrawFrom.RenderSize.Width + endDrawFrom.RenderSize.Height) / 4 + 2;

                }
                else if (this.dragCurrentLocation != null)
                {
                    dragEndPoint = this.dragCurrentLocation;
                }

                // If in dragging mode, move the points to align with the point they are attached to
                if (dragStartPoint != null && dragEndPoint != null)
                {
                    if (dragStartPointRadialBias.HasValue)
                        dragStartPoint = dragStartPoint.MoveToward(dragEndPoint, dragStartPointRadialBias.Value);
                    if (dragEndPointRadialBias.HasValue)
                        dragEndPoint = dragEndPoint.MoveToward(dragStartPoint, dragEndPointRadialBias.Value);

                    // Points are only updated when both ends are known; otherwise the arrow keeps
                    // its last drawn position.
                    this.arrow.SetPoint(0, dragStartPoint.GetPoint(this.arrow));
                    this.arrow.SetPoint(1, dragEndPoint.GetPoint(this.arrow));
                }
            }
            else
                base.ArrangeChild(child, size);
        }

        #endregion

        #region DragStart

        /// <summary>
        /// When called, begin a drag operation on the specified node, with the end nodes
        /// being the specified ones.
        /// </summary>
        /// <param name="start">The start of the link being dragged</param>
        /// <param name="ends">The end collection for the link</param>
        public void DragStart(SilverNode start, IEnumerable<SilverNode> ends, bool startIsLeftTree)
        {
            this.dragStart = start;
            this.dragStarted = false;
            // A non-null ends collection marks the layer as armed; DragProgress returns false
            // while it is null.
            this.dragEnds = ends;
            this.dragCurrentTarget = null;
            this.dragStartIsLeft = startIsLeftTree;
        }

        #endregion

        #region DragProgress

        /// <summary>
        /// When called, get the drag layer to drag to the specified location, determining
        /// if we're on top of a new target, and tossing the arrow up if that's happening.
        /// ***If this returns false, you need to handle the event yourself
        /// </summary>
        /// <param name="currentLocation">The relative mouse position</param>
        /// <returns>Whether or not we're dragging.</returns>
        public bool DragProgress(GlobalPoint currentLocation)
        {

            // If there are no ends, we're still in our down state
            if (this.dragEnds == null)
                return false;

            // We're in dragging mode, and the drag just started.
            if (!dragStarted && this.dragStart != null && this.dragStart.NodeData is ISilverLinkableNode && !this.dragStart.IsInside(currentLocation))
            {
                dragStarted = true;

                // Make sure to tag it as being a temporary link
                ((ISilverLinkableNode)this.dragStart.NodeData).IsTemporaryLinked = true;

                // Add an adorner so that we can show the target
                if (this.arrow == null)
                {
                    this.arrow = new Arrow();
                    ThemeManager.SetStyleKey(this.arrow, "MappingArrow");
                }
                this.EnsureAdorner(this.dragStart, this.arrow, 0, 0);
            }
            else if (!this.dragStarted)
                return false;

            // Update the drag current location
            this.dragCurrentLocation = currentLocation;

            // Figure out if we're over an end right now.
            bool currentLocationIsOverEnd = false;
            foreach (SilverNode node in this.dragEnds)
            {
                if (!(node.NodeData is ISilverLinkableNode))
                    continue;

                if (node.IsInside(currentLocation))
                {
                    ISilverLinkableNode newTarget = node.NodeData as ISilverLinkableNode;

                    // The old target's IsTarget is cleared before the new one is set, so at most
                    // one node is highlighted.
                    if (this.dragCurrentTarget != newTarget)
                    {
                        if (this.dragCurrentTarget != null)
                            this.dragCurrentTarget.IsTarget = false;

                        // Set the target node
                        this.dragCurrentNode = node;
                        this.dragCurrentTarget = newTarget;
                        this.dragCurrentTarget.IsTarget = true;
                    }

                    currentLocationIsOverEnd = true;
                    // The first matching end wins; with overlapping nodes, list order decides the
                    // target.
                    break;
                }
            }

            // If current location isn't over an end, we need to clear the target
            if (!currentLocationIsOverEnd && this.dragCurrentTarget != null)
            {
                this.dragCurrentTarget.IsTarget = false;
                this.dragCurrentTarget = null;
                this.dragCurrentNode = null;
            }

            // Finally, get ourselves redrawn
            this.InvalidateArrange();

            // We did handle it.
            return true;
        }

        #endregion

        #region DragEnd

        /// <summary>
        /// When called, give the drag layer confirmation that it should end its drag
        /// operation.
        /// </summary>
        /// <returns>The ending ISilverLinkableNode</returns>
        public ISilverLinkableNode DragEnd()
        {
            // The finally block clears the target after the return value is taken, so a later
            // DragEnd with no new drag returns null.
            try
            {
                // Make sure to tell the start item to turn off its temporary link mode.
                if (this.dragStart != null && this.dragStart.NodeData is ISilverLinkableNode)
                    ((ISilverLinkableNode)this.dragStart.NodeData).IsTemporaryLinked = false;

                // Null out our drag parameters so that old ones aren't acted on.
                this.dragStart = null;
                this.dragEnds = null;
                this.dragCurrentLocation = null;
                this.dragCurrentNode = null;

                // Make sure to reset the target
                if (this.dragCurrentTarget != null)
                    this.dragCurrentTarget.IsTarget = false;

                // Remove the arrow adorner
                if (this.arrow != null)
                {
                    // A later DragStart never reuses this arrow; DragProgress builds a new one.
                    this.RemoveAdorner(this.arrow);
                    this.arrow = null;
                }

                return this.dragCurrentTarget;
            }
            finally
            {
                // We're going to return the variable, right, up above, but go ahead
                // and null it out.  (We have to cache it first for the return otherwise
                // by the time it's handed off to our caller it will already be null.)
                this.dragCurrentTarget = null;
            }
        }

        #endregion
    }
}
