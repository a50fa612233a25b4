/*
 * Hosts form components at absolute left/top coordinates on a canvas panel, lets the designer
 * resize the selected child with eight drag handles, and snaps added, pasted or hovered children
 * against the edges, centres and gaps of sibling components while drawing guideline paths.
 * Positions live as SilverCanvasPanel Left/Top attached values. BeforeWrite copies them into
 * child-info records, and on load each record read raises ChildRead, which turns it back into an
 * AddChild call. GetSnapZone caches sibling rectangles in feedbackZones until HideHoverFeedback
 * clears them, and AddChild calls HideHoverFeedback itself, so each drop starts a fresh cache. A
 * nested editor exposes one child's Left and Top to the property grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Properties;
using Welnotec.Designers.Forms.Containers.Internals;
using Welnotec.Designers.Forms.QuickAdd;

namespace Welnotec.Designers.Forms.Containers
{
    public partial class SilverCanvas : SilverContainerBase, ISilverFormAdornerContainer, IBeforeWrite, ISilverFormContainerEx, ICanAddDefaultOutcome
    {
        /// <summary>
        /// Smallest width or height the resize functions allow; dragging one edge past the opposite
        /// edge stops this many units short of it.
        /// </summary>
        private const double MIN_SIZE = 10;
        /// <summary>
        /// Default snap range, used by GetSnapZone when neither Control nor Alt is held.
        /// </summary>
        private const double MAX_SNAP_DISTANCE = 10;
        /// <summary>
        /// Gap left between two elements when one snaps against the facing edge of a neighbour
        /// rather than aligning with it.
        /// </summary>
        private const double SNAP_DISTANCE = 8;
        
        /// <summary>
        /// Handles currently shown for currentAdornedChild; null means none are shown, which
        /// HideAdorners uses to skip its work.
        /// </summary>
        private List<DragHandle> adorners = null;
        /// <summary>
        /// Element the resize handles act on; both drag handlers return early while it is null.
        /// </summary>
        private FrameworkElement currentAdornedChild = null;
        /// <summary>
        /// Set at drag start to the distance from the pointer to the nearest edge of the child, and
        /// added to the pointer on every move so the edge does not jump to the pointer.
        /// </summary>
        private Point dragOffset = new Point(0, 0);

        /// <summary>
        /// Always true; hidden from the property grid.
        /// </summary>
        [PropertyHidden]
        public bool FirstLevelOnly { get { return true; } }

        /// <summary>
        /// Creates a 3×3 grid of drag handles around the child minus the centre one, and tags each
        /// with the resize functions for the axes it controls. Children that are not
        /// FrameworkElements are ignored, and any earlier set of handles is removed first.
        /// </summary>
        public void ShowAdorners(IAdornerLayer layer, ISilverFormComponent child)
        {
            FrameworkElement e = child as FrameworkElement;
            if (e == null)
                return;

            // Removing the old handles detaches their drag events before the list is replaced, so
            // stale handles cannot keep resizing.
            if (adorners != null)
                HideAdorners(layer);

            adorners = new List<DragHandle>();
            currentAdornedChild = e;

            // Functions keyed 0 and 1 that move the left or right edge; they take the current
            // rectangle and pointer position and return the new rectangle.
            Dictionary<double, Func<Rect, double, double, Rect>> xBasedResize = new Dictionary<double, Func<Rect, double, double, Rect>>();
            // Moves the left edge while keeping the right edge fixed. Example: left 100, width 50
            // (right 150), pointer x 145 gives left = min(140, 145) = 140 and width 10.
            xBasedResize[0.0] = (source, currentX, currentY) =>
            {
                double left = Math.Min(source.Right - MIN_SIZE, currentX);
                return new Rect(left, source.Top, source.Right - left, source.Height);
            };
            // Moves the right edge while keeping the left edge fixed. Example: left 100, pointer x
            // 90 gives width max(10, −10) = 10.
            xBasedResize[1] = (source, currentX, currentY) => new Rect(source.Left, source.Top, Math.Max(MIN_SIZE, currentX - source.Left), source.Height);

            Dictionary<double, Func<Rect, double, double, Rect>> yBasedResize = new Dictionary<double, Func<Rect, double, double, Rect>>();
            // Moves the top edge while keeping the bottom fixed, clamped the same way as the left
            // edge.
            yBasedResize[0.0] = (source, currentX, currentY) =>
            {
                double top = Math.Min(source.Bottom - MIN_SIZE, currentY);
                return new Rect(source.Left, top, source.Width, source.Bottom - top);
            };
            // Moves the bottom edge, so the height never drops below MIN_SIZE.
            yBasedResize[1] = (source, currentX, currentY) => new Rect(source.Left, source.Top, source.Width, Math.Max(MIN_SIZE, currentY - source.Top));

            // Steps of 0.5 are exact in binary floating point, so the equality tests and
            // dictionary lookups below match 0, 0.5 and 1 exactly.
            for (double y = 0; y <= 1; y += 0.5)
            {
                for (double x = 0; x <= 1; x += 0.5)
                {
                    // The centre position has no handle, which leaves eight.
                    if (y == 0.5 && x == 0.5)
                        continue;

                    DragHandle d = new DragHandle();

                    d.VerticalAlignment = VerticalAlignment.Center;
                    d.HorizontalAlignment = HorizontalAlignment.Center;

                    ThemeManager.SetStyleKey(d, "CanvasResizeHandle");

                    adorners.Add(d);

                    // Functions this handle applies, in order, on each move.
                    List<Func<Rect, double, double, Rect>> funcChain = new List<Func<Rect, double, double, Rect>>();

                    // The outer value selects the horizontal function. The value 0.5 is not a key,
                    // so middle handles get no function on that axis and resize along one axis
                    // only; corner handles get both.
                    if (xBasedResize.ContainsKey(y))
                        funcChain.Add(xBasedResize[y]);

                    if (yBasedResize.ContainsKey(x))
                        funcChain.Add(yBasedResize[x]);

                    // OnResizeHandleMove reads this array back from Tag as an IEnumerable.
                    d.Tag = funcChain.ToArray();

                    // These subscriptions are undone in HideAdorners.
                    d.DragStart += OnResizeHandleDragStart;
                    d.DragMove += OnResizeHandleMove;

                    // Passes the same two fractions that chose the functions to place the handle
                    // on the child.
                    layer.EnsureAdorner(e, d, y, x);
                    // Pushes each handle 5 units outward, negative for the 0 side and positive for
                    // the 1 side, with no offset for the middle; the last two arguments are NaN.
                    layer.SetAdornerOffsets(
                        d,
                        y == 0 ? -5 : y == 1 ? 5 : 0,
                        x == 0 ? -5 : x == 1 ? 5 : 0,
                        Double.NaN,
                        Double.NaN);
                }
            }
        }

        /// <summary>
        /// Detaches the drag events before removing each handle, then clears the state. It does
        /// nothing when there is no layer or nothing is shown; the child argument is not consulted.
        /// </summary>
        public void HideAdorners(IAdornerLayer layer, ISilverFormComponent child = null)
        {
            if (layer == null || adorners == null || adorners.Count == 0)
                return;

            foreach (DragHandle d in adorners)
            {
                d.DragStart -= OnResizeHandleDragStart;
                d.DragMove -= OnResizeHandleMove;

                layer.RemoveAdorner(d);
            }

            // Resetting both fields makes any late drag events return early.
            adorners = null;
            currentAdornedChild = null;
        }

        /// <summary>
        /// Records how far the pointer starts from the child's edge so that moves track the edge
        /// rather than the pointer.
        /// </summary>
        private void OnResizeHandleDragStart(object sender, DragHandleCancelableEventArgs args)
        {
            if (currentAdornedChild == null || !(sender is DragHandle))
                return;

            // Components size through RequestedWidth/Height, falling back to the actual size when
            // that is NaN; other elements use Width/Height.
            ISilverFormComponent c = currentAdornedChild as ISilverFormComponent;

            // Build the requested element rectangle.
            Rect source = new Rect(
                SilverCanvasPanel.GetLeft(currentAdornedChild),
                SilverCanvasPanel.GetTop(currentAdornedChild),
                c == null ? currentAdornedChild.Width : Double.IsNaN(c.RequestedWidth) ? currentAdornedChild.ActualWidth : c.RequestedWidth,
                c == null ? currentAdornedChild.Height : Double.IsNaN(c.RequestedHeight) ? currentAdornedChild.ActualHeight : c.RequestedHeight);

            // Converts to panel coordinates, the same space as the Left/Top attached values.
            Point initialLocation = args.InitialLocation.GetPoint(panel);

            // Per axis: the distance back to the nearer edge when the pointer is outside the
            // rectangle, otherwise 0. Example: left 100, right 150, pointer x 95 (on a handle
            // pushed 5 outward) gives offset X = 5.
            dragOffset = new Point(
                initialLocation.X < source.Left ? source.Left - initialLocation.X : initialLocation.X > source.Right ? source.Right - initialLocation.X : 0,
                initialLocation.Y < source.Top ? source.Top - initialLocation.Y : initialLocation.Y > source.Bottom ? source.Bottom - initialLocation.Y : 0);
        }

        /// <summary>
        /// Recomputes the child's rectangle from the pointer on every move and writes the position
        /// and size back.
        /// </summary>
        private void OnResizeHandleMove(object sender, DragHandleEventArgs args)
        {
            if (currentAdornedChild == null || !(sender is DragHandle))
                return;

            DragHandle d = (DragHandle)sender;

            // Handles without a function array in Tag are ignored.
            IEnumerable<Func<Rect, double, double, Rect>> tag = d.Tag as IEnumerable<Func<Rect, double, double, Rect>>;
            if (tag == null)
                return;

            ISilverFormComponent c = currentAdornedChild as ISilverFormComponent;

            // Build the requested element rectangle.
            Rect source = new Rect(
                SilverCanvasPanel.GetLeft(currentAdornedChild),
                SilverCanvasPanel.GetTop(currentAdornedChild),
                c == null ? currentAdornedChild.Width : Double.IsNaN(c.RequestedWidth) ? currentAdornedChild.ActualWidth : c.RequestedWidth,
                c == null ? currentAdornedChild.Height : Double.IsNaN(c.RequestedHeight) ? currentAdornedChild.ActualHeight : c.RequestedHeight);

            Point location = args.CurrentLocation.GetPoint(panel);
            // Adds the start offset so the dragged edge stays where it was grabbed.
            double currentX = location.X + dragOffset.X, currentY = location.Y + dragOffset.Y;

            // Each function gets the previous one's result; for a corner handle the horizontal
            // change runs first and the vertical one keeps it.
            foreach (var func in tag)
                source = func(source, currentX, currentY);

            // Left and Top are written back because moving the left or top edge also moves the
            // child's origin.
            SilverCanvasPanel.SetLeft(currentAdornedChild, source.Left);
            SilverCanvasPanel.SetTop(currentAdornedChild, source.Top);

            // The size goes to the same properties it was read from, so the next move starts from
            // the new size.
            if (c != null)
            {
                c.RequestedWidth = source.Width;
                c.RequestedHeight = source.Height;
            }
            else
            {
                currentAdornedChild.Width = source.Width;
                currentAdornedChild.Height = source.Height;
            }

            // Flags the designer as changed on every move step.
            FormDesigner des = Extenders.GetProvidedStuff<FormDesigner>(this);
            if (des != null)
                des.IsDirty = true;
        }

        /// <summary>
        /// Subscribing here turns every child record read during load into a placed child through
        /// OnChildRead.
        /// </summary>
        public SilverCanvas()
        {
            InitializeComponent();

            ChildRead += OnChildRead;
        }

        /// <summary>
        /// Quick-add is only wired up in design mode.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (IsInDesignMode)
                InitializeQuickAdd();
        }

        /// <summary>
        /// Leaves quickAddHandler null when there is no designer context or handler, which makes
        /// OnQuickAddMenuItemClick do nothing.
        /// </summary>
        private void InitializeQuickAdd()
        {
            IFormDesignerContext idc = Extenders.GetProvidedStuff<IFormDesignerContext>(this);
            if (idc == null)
                return;

            IFormQuickAddHandler handler = idc.QuickAddHandler;
            if (handler == null)
                return;

            quickAddHandler = handler;
        }

        private IFormQuickAddHandler quickAddHandler = null;

        /// <summary>
        /// Opens the quick-add menu at the point stored in the item's Tag; the callback places the
        /// created component with its top-left at that point, then selects it in the designer.
        /// </summary>
        internal void OnQuickAddMenuItemClick(ContextMenuItem item)
        {
            ISilverContext ctx = Extenders.GetProvidedStuff<ISilverContext>(this);

            if (item == null || ctx == null || quickAddHandler == null)
                return;

            GlobalPoint point = item.Tag as GlobalPoint;
            if (point == null)
                return;

            QuickAddHelper.DisplayMenu(point, quickAddHandler, new FormQuickAddContext(ctx, c => {

                // The public AddChild returns false for non-UIElements, so an unsupported type is
                // reported here as an exception instead.
                if (!(c is UIElement))
                    throw new InvalidOperationException("Invalid child type. Should be an UIElement.");

                // A zero offset makes the menu point the child's top-left corner before snapping.
                AddChild(c, point, new Point(0, 0));

                if (ctx is IFormDesignerContext)
                    ((IFormDesignerContext)ctx).SelectComponent(c);

            }));
        }

        #region Persistence

        /// <summary>
        /// Adds the position under "&lt;prefix&gt;_left" and "&lt;prefix&gt;_top" after the base
        /// data; with prefix "c0" the keys are "c0_left" and "c0_top". Infos of other types get
        /// only the base data.
        /// </summary>
        protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
        {
            base.SaveChildInfo(stream, child, prefix);

            SilverCanvasChildInfo c = child as SilverCanvasChildInfo;
            if (c == null)
                return;

            stream.Add(String.Format("{0}_left", prefix), c.Left);
            stream.Add(String.Format("{0}_top", prefix), c.Top);
        }

        /// <summary>
        /// Raised once for each child record read, carrying its saved Left/Top.
        /// </summary>
        private event Action<SilverCanvasChildInfo> ChildRead;

        /// <summary>
        /// Reads back the keys written by SaveChildInfo and hands the result to ChildRead
        /// subscribers.
        /// </summary>
        protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            base.ReadChildInfo(stream, child, prefix);

            double left = stream.GetValue<double>(String.Format("{0}_left", prefix));
            double top = stream.GetValue<double>(String.Format("{0}_top", prefix));

            SilverCanvasChildInfo info = new SilverCanvasChildInfo(child, left, top);

            if (ChildRead != null)
                ChildRead(info);
        }

        /// <summary>
        /// Restores a loaded child at its saved position. The position goes through the same
        /// snapping as a drop, against siblings already placed.
        /// </summary>
        protected virtual void OnChildRead(SilverCanvasChildInfo info)
        {
            if (!(info.Child is ISilverFormComponent))
                return;

            AddChild(info.Child as ISilverFormComponent, new GlobalPoint(panel, new Point(info.Left, info.Top)), new Point(0, 0));
        }

        #endregion Persistence

        #region Scrolling

        /// <summary>
        /// Cached template part; null until OnApplyTemplate finds it, and UpdateScrollbars does
        /// nothing while it is null.
        /// </summary>
        private ScrollViewer scrollView = null;
        /// <summary>
        /// Refreshes the scrollbars only when the template part actually changes.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ScrollViewer scrollView = GetTemplateChild("scrollView") as ScrollViewer;
            if (scrollView != this.scrollView)
            {
                this.scrollView = scrollView;
                UpdateScrollbars();
            }
        }

        /// <summary>
        /// Re-checks the scrollbars after every arrange, since child positions change the scroll
        /// extent.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            finalSize = base.ArrangeOverride(finalSize);

            UpdateScrollbars();

            return finalSize;
        }

        /// <summary>
        /// Shows a bar when the content extent exceeds the viewport and hides it otherwise.
        /// Example: viewport 400, extent 520 makes the vertical bar visible. Only the Hidden and
        /// Visible states are toggled; any other visibility setting is left alone.
        /// </summary>
        internal void UpdateScrollbars()
        {
            if (scrollView == null)
                return;

            bool vertNewVisible = scrollView.ViewportHeight < scrollView.ExtentHeight;
            if (vertNewVisible && scrollView.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
                scrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            else if (!vertNewVisible && scrollView.VerticalScrollBarVisibility == ScrollBarVisibility.Visible)
                scrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;

            bool horizNewVisible = scrollView.ViewportWidth < scrollView.ExtentWidth;
            if (horizNewVisible && scrollView.HorizontalScrollBarVisibility == ScrollBarVisibility.Hidden)
                scrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            else if (!horizNewVisible && scrollView.HorizontalScrollBarVisibility == ScrollBarVisibility.Visible)
                scrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        #endregion Scrolling

        #region Child management

        /// <summary>
        /// Converts the drop point to panel space and subtracts the grab offset inside the element.
        /// Example: pointer at (200, 150) grabbed 20, 10 into the element gives top-left (180,
        /// 140).
        /// </summary>
        public override bool AddChild(ISilverFormComponent child, GlobalPoint location, Point offset)
        {
            UIElement e = child as UIElement;
            if (e == null)
                return false;

            Point topLeft = location.GetPoint(panel);
            return AddChild(child, e, topLeft.X - offset.X, topLeft.Y - offset.Y);
        }

        /// <summary>
        /// Measures the child (DesiredSize when the requested size is NaN), snaps the rectangle
        /// against siblings, and then adds the child. GetSnapZone runs before the child joins the
        /// panel, so the child cannot snap to itself.
        /// </summary>
        internal bool AddChild(ISilverFormComponent child, UIElement childElement, double left, double top)
        {
            double childWidth = child.RequestedWidth;
            if (Double.IsNaN(childWidth))
                childWidth = childElement.DesiredSize.Width;

            double childHeight = child.RequestedHeight;
            if (Double.IsNaN(childHeight))
                childHeight = childElement.DesiredSize.Height;

            Rect snapZone = GetSnapZone(new Rect(left, top, childWidth, childHeight));

            // Clears the hover rectangle, guideline paths and cached sibling zones so the next
            // drag rebuilds them, now including this child.
            HideHoverFeedback();

            SilverCanvasPanel.SetLeft(childElement, snapZone.Left);
            SilverCanvasPanel.SetTop(childElement, snapZone.Top);

            // Each child gets a new GUID name, so names never collide inside the panel; the letter
            // and the hyphen-free form keep it a name WPF accepts.
            childElement.SetValue(FrameworkElement.NameProperty, "c" + Guid.NewGuid().ToString("N"));

            // Added after its Left/Top are set, so the first layout already places it.
            panel.Children.Add(childElement);

            // We have changed our position by resetting Left and Top.
            if (child is ISilverFormPositionAwareComponent)
                ((ISilverFormPositionAwareComponent)child).SetPosition(SilverFormComponentPosition.AbsoluteTopLeft);

            // NOTE:
            // No need to update IsDirty here since our parent is always a forms designer.
            // The responsibility to update IsDirty is on the control which created us.
            return base.AddChild(child, new GlobalPoint(this, new Point(0, 0)), new Point(0, 0));
        }

        /// <summary>
        /// Throws for anything that is not a UIElement owned by this container. The attached
        /// Left/Top values are cleared so a removed element carries no old position elsewhere.
        /// </summary>
        public override void RemoveChild(ISilverFormComponent child)
        {
            UIElement e = child as UIElement;

            if (e == null || child.Container != this)
                throw new InvalidOperationException("Specified component is not a child of this container.");

            if (panel.Children.Contains(e))
            {
                panel.Children.Remove(e);
                e.ClearValue(SilverCanvasPanel.LeftProperty);
                e.ClearValue(SilverCanvasPanel.TopProperty);
            }

            base.RemoveChild(child);
        }

        /// <summary>
        /// Only panel children that are form components; the guideline Path shapes are not, so they
        /// are left out.
        /// </summary>
        [PropertyHidden]
        public override IEnumerable<ISilverFormComponent> Children
        {
            get
            {
                return panel.Children.Where(c => c is ISilverFormComponent).Cast<ISilverFormComponent>();
            }
        }

        #endregion Child Management

        #region Copy/Paste

        [PropertyHidden]
        public override bool CanPaste
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Cascades pastes: starting at (0, 0), it steps by (30, 20) while any child's top-left
        /// lies within 5 units. Example: children at (0, 0) and (30, 20) put the paste at (60, 40).
        /// </summary>
        public override void Paste(ISilverFormComponent component)
        {
            if (component == null)
                return;

            Point location = new Point(0, 0);

            // Look to see if there's anything at this position.
            while (null != Children.OfType<DependencyObject>().FirstOrDefault(obj => location.DistanceToPoint(
                new Point(
                    SilverCanvasPanel.GetLeft(obj),
                    SilverCanvasPanel.GetTop(obj))) < 5))
            {
                location = new Point(location.X + 30, location.Y + 20);
            }

            // The cascaded point still goes through snapping in AddChild.
            AddChild(component, new GlobalPoint(panel, location), new Point(0, 0));
        }

        #endregion Copy/Paste

        #region Drag and Drop

        /// <summary>
        /// Placeholder shown while hovering; created on the first call and kept until
        /// HideHoverFeedback.
        /// </summary>
        private SilverFeedback feedback = null;

        /// <summary>
        /// Sizes the placeholder once from the component's on-screen rectangle, overridden by any
        /// requested size, and on every call moves it to the snapped drop position. Returns false
        /// and clears feedback for non-UIElements.
        /// </summary>
        public override bool ShowHoverFeedback(ISilverFormComponent component, GlobalPoint location, Point offset)
        {
            if (!(component is UIElement))
            {
                HideHoverFeedback();
                return false;
            }

            if (feedback == null)
            {
                feedback = new SilverFeedback();

                // The component's rectangle is converted into panel space to get its current size.
                GlobalRectangle r = new GlobalRectangle((UIElement)component);

                Rect actual = r.GetRect(panel);

                if (!Double.IsNaN(component.RequestedWidth))
                    actual.Width = component.RequestedWidth;

                if (!Double.IsNaN(component.RequestedHeight))
                    actual.Height = component.RequestedHeight;

                feedback.RequestedWidth = actual.Width;
                feedback.RequestedHeight = actual.Height;
                feedback.Container = this;

                panel.Children.Add(feedback);
            }

            Point target = location.GetPoint(panel);
            target.X -= offset.X;
            target.Y -= offset.Y;

            // Snaps using the placeholder's stored size, so only the position changes between
            // calls.
            Rect update = GetSnapZone(new Rect(target, new Size(feedback.RequestedWidth, feedback.RequestedHeight)));

            SilverCanvasPanel.SetLeft(feedback, update.X);
            SilverCanvasPanel.SetTop(feedback, update.Y);
            return true;
        }

        #endregion Drag and Drop

        /// <summary>
        /// Rectangles of the panel's component children, built on the first GetSnapZone call and
        /// reused until HideHoverFeedback sets them back to null.
        /// </summary>
        Rect[] feedbackZones = null;
        /// <summary>
        /// Guideline shapes for the vertical and horizontal snaps; null when not shown.
        /// </summary>
        Path feedbackPathV = null;
        Path feedbackPathH = null;

        /// <summary>
        /// Returns the rectangle moved to the best snap; its size is never changed. Holding Shift
        /// disables snapping. Each axis tests five candidates in order: a gap snap to the neighbour
        /// on one side, then aligning the top/left edges, the bottom/right edges and the centres,
        /// then a gap snap to the neighbour on the other side. A later candidate wins only when it
        /// is closer than the best so far. As a side effect, the guideline paths are added, updated
        /// or removed.
        /// </summary>
        private Rect GetSnapZone(Rect zone)
        {
            Geometry guidelinesV = null;
            Geometry guidelinesH = null;

            // Built lazily so that the siblings have been arranged and their actual sizes are
            // known.
            if (feedbackZones == null)
                // Defer building the feedback zones list until the last moment
                // so that we can make sure they've been sized and positioned.
                feedbackZones = panel.Children.OfType<ISilverFormComponent>().OfType<FrameworkElement>().Select(e => new Rect(
                    SilverCanvasPanel.GetLeft(e),
                    SilverCanvasPanel.GetTop(e),
                    e.ActualWidth,
                    e.ActualHeight)).ToArray();

            Rect snapZone = Rect.Empty;

            // FirstOrDefault on no match returns a Rect with zero size, so the "Width > 0 &&
            // Height > 0" tests below mean a sibling was found.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift && feedbackZones != null && feedbackZones.Length > 0)
            {
                // Control widens the range to 20, Alt narrows it to 5, and otherwise
                // MAX_SNAP_DISTANCE applies.
                double snapDistance = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control ? 20 :
                    (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt ? 5 : MAX_SNAP_DISTANCE;

                snapZone = Rect.Empty;
                // The best distance so far; a candidate has to come in under it to win.
                double snapZoneDistance = snapDistance + double.Epsilon;

                #region Vertical Resize Snap Logic

                #region Snap to Vertical Bottom
                // Sibling whose bottom lies less than snapDistance above the zone's top, nearest
                // first.
                snapZone = (from z
                                in feedbackZones
                            where z.Bottom < zone.Top && z.Bottom > zone.Top - snapDistance
                            orderby Math.Abs(z.Bottom - zone.Top)
                            select z).FirstOrDefault();

                if (snapZone.Height > 0 && snapZone.Width > 0)
                {
                    // Places the zone SNAP_DISTANCE below the sibling. Example: sibling bottom
                    // 100, zone top 105 gives Y = 108. zone.Y has already moved, so the recorded
                    // distance is 8.
                    zone.Y = snapZone.Bottom + SNAP_DISTANCE;
                    snapZoneDistance = Math.Abs(snapZone.Bottom - zone.Top);

                    // Draws a line under the sibling, a line over the zone and a connector through
                    // the zone's horizontal centre.
                    var geom = new GeometryGroup();
                    double l = Math.Min(snapZone.Left, zone.Left), r = Math.Max(snapZone.Right, zone.Right);
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(l, snapZone.Bottom + 2), EndPoint = new Point(r, snapZone.Bottom + 2) });
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(zone.Left, zone.Top - 2), EndPoint = new Point(zone.Right, zone.Top - 2) });
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(zone.Left + (zone.Width / 2), snapZone.Bottom + 2), EndPoint = new Point(zone.Left + (zone.Width / 2), zone.Top - 2) });
                    guidelinesV = geom;
                }
                #endregion Snap to Vertical Bottom

                #region Snap to Vertical Top
                // Only siblings that do not overlap the zone horizontally are aligned with,
                // nearest top first.
                snapZone = (from z
                                in feedbackZones
                            where z.Left > zone.Right || z.Right < zone.Left
                            orderby Math.Abs(z.Top - zone.Top)
                            select z).FirstOrDefault();

                if (snapZone.Height > 0 && snapZone.Width > 0 && Math.Abs(snapZone.Top - zone.Top) < snapZoneDistance)
                {
                    // Aligns the tops, overriding the gap snap when this one is closer.
                    zone.Y = snapZone.Top;
                    snapZoneDistance = Math.Abs(snapZone.Top - zone.Top);

                    var geom = new GeometryGroup();
                    double l = Math.Min(snapZone.Left, zone.Left), r = Math.Max(snapZone.Right, zone.Right);
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(l, snapZone.Top - 2), EndPoint = new Point(r, snapZone.Top - 2) });
                    guidelinesV = geom;
                }
                #endregion Snap to Vertical Top

                #region Snap to Vertical Bottom
                // Aligns bottoms with siblings that do not overlap horizontally.
                snapZone = (from z
                                in feedbackZones
                            where z.Left > zone.Right || z.Right < zone.Left
                            orderby Math.Abs(z.Bottom - zone.Bottom)
                            select z).FirstOrDefault();

                if (snapZone.Height > 0 && snapZone.Width > 0 && Math.Abs(snapZone.Bottom - zone.Bottom) < snapZoneDistance)
                {
                    // Example: sibling bottom 200, zone height 30 gives Y = 170.
                    zone.Y = snapZone.Bottom - zone.Height;
                    snapZoneDistance = Math.Abs(snapZone.Bottom - zone.Bottom);

                    var geom = new GeometryGroup();
                    double l = Math.Min(snapZone.Left, zone.Left), r = Math.Max(snapZone.Right, zone.Right);
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(l, snapZone.Bottom + 2), EndPoint = new Point(r, snapZone.Bottom + 2) });
                    guidelinesV = geom;
                }
                #endregion Snap to Vertical Bottom

                #region Snap to Vertical Center
                // Aligns vertical centres with siblings that do not overlap horizontally.
                snapZone = (from z
                                in feedbackZones
                            where z.Left > zone.Right || z.Right < zone.Left
                            orderby Math.Abs(z.Top + (z.Height / 2) - zone.Top - (zone.Height / 2))
                            select z).FirstOrDefault();

                if (snapZone.Height > 0 && snapZone.Width > 0 && Math.Abs((snapZone.Top + (snapZone.Height / 2) - zone.Top - (zone.Height / 2))) < snapZoneDistance)
                {
                    // Example: sibling top 100 and height 40 (centre 120), zone height 20 gives Y
                    // = 110.
                    zone.Y = (snapZone.Top + (snapZone.Height / 2)) - (zone.Height / 2);
                    snapZoneDistance = Math.Abs(snapZone.Top + (snapZone.Height / 2) - zone.Top - (zone.Height / 2));

                    var geom = new GeometryGroup();
                    double l = Math.Min(snapZone.Left, zone.Left), r = Math.Max(snapZone.Right, zone.Right);
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(l, snapZone.Top + (snapZone.Height / 2)), EndPoint = new Point(r, snapZone.Top + (snapZone.Height / 2)) });
                    guidelinesV = geom;
                }
                #endregion Snap to Vertical Center

                #region Snap to Vertical Top
                // Sibling whose top lies less than snapDistance below the zone's bottom.
                snapZone = (from z
                                in feedbackZones
                            where z.Top > zone.Bottom && z.Top < zone.Bottom + snapDistance
                            orderby Math.Abs(z.Top - zone.Bottom)
                            select z).FirstOrDefault();

                if (snapZone.Width > 0 && snapZone.Height > 0 && Math.Abs(snapZone.Top - zone.Bottom) < snapZoneDistance)
                {
                    // Places the zone's bottom SNAP_DISTANCE above the sibling. Example: sibling
                    // top 200, zone height 30 gives Y = 200 − 8 − 30 = 162.
                    zone.Y = snapZone.Top - SNAP_DISTANCE - zone.Height;
                    snapZoneDistance = Math.Abs(snapZone.Top - zone.Bottom);

                    var geom = new GeometryGroup();
                    double l = Math.Min(snapZone.Left, zone.Left), r = Math.Max(snapZone.Right, zone.Right);
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(l, snapZone.Top - 2), EndPoint = new Point(r, snapZone.Top - 2) });
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(zone.Left, zone.Bottom + 2), EndPoint = new Point(zone.Right, zone.Bottom + 2) });
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(zone.Left + (zone.Width / 2), snapZone.Top - 2), EndPoint = new Point(zone.Left + (zone.Width / 2), zone.Bottom + 2) });
                    guidelinesV = geom;
                }
                #endregion Snap to Vertical Top

                // Resets the threshold so the vertical result does not limit the horizontal pass.
                snapZoneDistance = snapDistance + double.Epsilon;
                #endregion Vertical Resize Snap Logic.

                #region Horizontal Resize Snap Logic

                #region Snap to Horizontal Right
                // Sibling whose right edge lies less than snapDistance to the left of the zone.
                snapZone = (from z
                                in feedbackZones
                            where z.Right < zone.Left && z.Right > zone.Left - snapDistance
                            orderby Math.Abs(z.Right - zone.Left)
                            select z).FirstOrDefault();
                if (snapZone.Width > 0 && snapZone.Height > 0)
                {
                    // Example: sibling right 300 gives X = 308.
                    zone.X = snapZone.Right + SNAP_DISTANCE;
                    snapZoneDistance = Math.Abs(snapZone.Right - zone.Left);

                    var geom = new GeometryGroup();
                    double t = Math.Min(snapZone.Top, zone.Top), b = Math.Max(snapZone.Bottom, zone.Bottom);
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(snapZone.Right + 2, t), EndPoint = new Point(snapZone.Right + 2, b) });
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(zone.Left - 2, zone.Top), EndPoint = new Point(zone.Left - 2, zone.Bottom) });
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(snapZone.Right + 2, zone.Top + (zone.Height / 2)), EndPoint = new Point(zone.Left - 2, zone.Top + (zone.Height / 2)) });
                    guidelinesH = geom;
                }
                #endregion Snap to Horizontal Right

                #region Snap to Horizontal Left
                // Aligns left edges with siblings that do not overlap the zone vertically.
                snapZone = (from z
                                in feedbackZones
                            where z.Top > zone.Bottom || z.Bottom < zone.Top
                            orderby Math.Abs(z.Left - zone.Left)
                            select z).FirstOrDefault();

                if (snapZone.Width > 0 && snapZone.Height > 0 && Math.Abs(snapZone.Left - zone.Left) < snapZoneDistance)
                {
                    zone.X = snapZone.Left;
                    snapZoneDistance = Math.Abs(snapZone.Left - zone.Left);

                    var geom = new GeometryGroup();
                    double t = Math.Min(snapZone.Top, zone.Top), b = Math.Max(snapZone.Bottom, zone.Bottom);
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(snapZone.Left - 2, t), EndPoint = new Point(snapZone.Left - 2, b) });
                    guidelinesH = geom;
                }
                #endregion Snap to Horizontal Left

                #region Snap to Horizontal Right
                // Aligns right edges with siblings that do not overlap vertically.
                snapZone = (from z
                                in feedbackZones
                            where z.Top > zone.Bottom || z.Bottom < zone.Top
                            orderby Math.Abs(z.Right - zone.Right)
                            select z).FirstOrDefault();

                if (snapZone.Width > 0 && snapZone.Height > 0 && Math.Abs(snapZone.Right - zone.Right) < snapZoneDistance)
                {
                    // Example: sibling right 400, zone width 50 gives X = 350.
                    zone.X = snapZone.Right - zone.Width;
                    snapZoneDistance = Math.Abs(snapZone.Right - zone.Right);

                    var geom = new GeometryGroup();
                    double t = Math.Min(snapZone.Top, zone.Top), b = Math.Max(snapZone.Bottom, zone.Bottom);
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(snapZone.Right + 2, t), EndPoint = new Point(snapZone.Right + 2, b) });
                    guidelinesH = geom;
                }
                #endregion Snap to Horizontal Right

                #region Snap to Horizontal Center
                // Aligns horizontal centres with siblings that do not overlap vertically.
                snapZone = (from z
                                in feedbackZones
                            where z.Top > zone.Bottom || z.Bottom < zone.Top
                            orderby Math.Abs(z.Left + (z.Width / 2) - zone.Left - (zone.Width / 2))
                            select z).FirstOrDefault();

                if (snapZone.Width > 0 && snapZone.Height > 0 && Math.Abs((snapZone.Left + (snapZone.Width / 2) - zone.Left - (zone.Width / 2))) < snapZoneDistance)
                {
                    // Example: sibling left 100 and width 60 (centre 130), zone width 40 gives X =
                    // 110.
                    zone.X = (snapZone.Left + (snapZone.Width / 2)) - (zone.Width / 2);
                    snapZoneDistance = Math.Abs(snapZone.Left + (snapZone.Width / 2) - zone.Left - (zone.Width / 2));

                    var geom = new GeometryGroup();
                    double t = Math.Min(snapZone.Top, zone.Top), b = Math.Max(snapZone.Bottom, zone.Bottom);
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(snapZone.Left + (snapZone.Width / 2), t), EndPoint = new Point(snapZone.Left + (snapZone.Width / 2), b) });
                    guidelinesH = geom;
                }
                #endregion Snap to Horizontal Center

                #region Snap to Horizontal Left
                // Sibling whose left edge lies less than snapDistance to the right of the zone.
                snapZone = (from z
                                in feedbackZones
                            where z.Left > zone.Right && z.Left < zone.Right + snapDistance
                            orderby Math.Abs(z.Left - zone.Right)
                            select z).FirstOrDefault();

                if (snapZone.Width > 0 && snapZone.Height > 0 && Math.Abs(snapZone.Left - zone.Right) < snapZoneDistance)
                {
                    // Example: sibling left 400, zone width 50 gives X = 400 − 8 − 50 = 342.
                    zone.X = snapZone.Left - SNAP_DISTANCE - zone.Width;
                    snapZoneDistance = Math.Abs(snapZone.Left - zone.Right);

                    var geom = new GeometryGroup();
                    double t = Math.Min(snapZone.Top, zone.Top), b = Math.Max(snapZone.Bottom, zone.Bottom);
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(snapZone.Left - 2, t), EndPoint = new Point(snapZone.Left - 2, b) });
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(zone.Right + 2, zone.Top), EndPoint = new Point(zone.Right + 2, zone.Bottom) });
                    geom.Children.Add(new LineGeometry() { StartPoint = new Point(snapZone.Left - 2, zone.Top + (zone.Height / 2)), EndPoint = new Point(zone.Right + 2, zone.Top + (zone.Height / 2)) });
                    guidelinesH = geom;
                }
                #endregion Snap to Horizontal Left

                #endregion Horizontal Resize Snap Logic.
            }

            // Reuses the existing path when there is one; otherwise it creates and adds one. The
            // path is sized out to the geometry's right and bottom bounds because its lines are in
            // panel coordinates.
            if (guidelinesV != null)
            {
                if (feedbackPathV != null)
                {
                    feedbackPathV.Data = guidelinesV;
                    feedbackPathV.Width = guidelinesV.Bounds.Right;
                    feedbackPathV.Height = guidelinesV.Bounds.Bottom;
                }
                else
                {
                    feedbackPathV = new Path()
                    {
                        Data = guidelinesV,
                        Width = guidelinesV.Bounds.Right,
                        Height = guidelinesV.Bounds.Bottom
                    };
                    feedbackPathV.Stroke = new SolidColorBrush(Color.FromArgb(150, 100, 150, 255));
                    feedbackPathV.StrokeThickness = 1;
                    feedbackPathV.Fill = null;
                    feedbackPathV.HorizontalAlignment = HorizontalAlignment.Left;
                    feedbackPathV.VerticalAlignment = VerticalAlignment.Top;
                    panel.Children.Add(feedbackPathV);
                }
            }
            else if (feedbackPathV != null)
            {
                // No vertical snap this call, so the previous guideline is removed.
                panel.Children.Remove(feedbackPathV);
                feedbackPathV = null;
            }

            // Same handling for the horizontal guideline.
            if (guidelinesH != null)
            {
                if (feedbackPathH != null)
                {
                    feedbackPathH.Data = guidelinesH;
                    feedbackPathH.Width = guidelinesH.Bounds.Right;
                    feedbackPathH.Height = guidelinesH.Bounds.Bottom;
                }
                else
                {
                    feedbackPathH = new Path()
                    {
                        Data = guidelinesH,
                        Width = guidelinesH.Bounds.Right,
                        Height = guidelinesH.Bounds.Bottom
                    };
                    feedbackPathH.Stroke = new SolidColorBrush(Color.FromArgb(150, 100, 150, 255));
                    feedbackPathH.StrokeThickness = 1;
                    feedbackPathH.Fill = null;
                    feedbackPathH.HorizontalAlignment = HorizontalAlignment.Left;
                    feedbackPathH.VerticalAlignment = VerticalAlignment.Top;
                    panel.Children.Add(feedbackPathH);
                }
            }
            else if (feedbackPathH != null)
            {
                panel.Children.Remove(feedbackPathH);
                feedbackPathH = null;
            }

            return zone;
        }

        /// <summary>
        /// Ends a hover: removes the placeholder, drops the cached sibling zones so the next drag
        /// sees current positions, and removes both guideline paths.
        /// </summary>
        public override void HideHoverFeedback()
        {
            if (feedback != null)
            {
                if (panel.Children.Contains(feedback))
                    panel.Children.Remove(feedback);

                // Detaches the placeholder from this container before the reference is dropped.
                feedback.Container = null;
                feedback = null;
            }

            feedbackZones = null;
            

            if (feedbackPathH != null)
            {
                panel.Children.Remove(feedbackPathH);
                feedbackPathH = null;
            }

            if (feedbackPathV != null)
            {
                panel.Children.Remove(feedbackPathV);
                feedbackPathV = null;
            }
        }

        /// <summary>
        /// Snapshots each child's current Left/Top into ChildrenInfo for writing; children that are
        /// not DependencyObjects are skipped.
        /// </summary>
        public void BeforeWrite()
        {
            ChildrenInfo = Children.Select(c => GetChildInfoForWrite(c)).Where(i => i != null).ToArray();
        }

        /// <summary>
        /// Returns null for children without attached properties, which BeforeWrite filters out.
        /// </summary>
        private SilverCanvasChildInfo GetChildInfoForWrite(ISilverFormComponent child)
        {
            if (child == null || !(child is DependencyObject))
                return null;

            DependencyObject obj = (DependencyObject)child;
            return new SilverCanvasChildInfo(child, SilverCanvasPanel.GetLeft(obj), SilverCanvasPanel.GetTop(obj));
        }

        #region Child-specific context providers

        /// <summary>
        /// This creates a wrapper context provider which adds the "child editor" object,
        /// which is used to add a new category (for Size and Tabs properties).
        /// </summary>
        public IContextProvider OverrideContextProvider(ISilverFormComponent child, IContextProvider original)
        {
            // If there's no child or it's NOT a child of this container, don't customize the provider.
            if (child == null || !(Children ?? new ISilverFormComponent[0]).Contains(child))
                return original;

            // Combines the original provider with one built from the child editor, which supplies
            // Left and Top.
            BlenderContextProvider provider = new BlenderContextProvider();
            provider.AddProvider(original);
            // Pass the "child editor" object to the reflection context.
            provider.AddProvider(new ReflectionContextProvider(new SilverCanvasChildEditor(this, child)));

            return provider;
        }

        /// <summary>
        /// Edits one child's Left/Top attached values from the property grid. Each value is read
        /// once and cached, and setters write through to the panel attached property.
        /// </summary>
        public sealed class SilverCanvasChildEditor
        {
            private SilverCanvas canvas;
            private ISilverFormComponent child;
            private DependencyObject childTarget;

            /// <summary>
            /// Null means not read yet; after the first read the getters return the cached value.
            /// </summary>
            private double? left = null, top = null;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Rejects a null canvas or child, or a child that cannot carry attached properties.
            /// </summary>
            public SilverCanvasChildEditor(SilverCanvas canvas, ISilverFormComponent child)
            {
                if (canvas == null)
                    throw new ArgumentNullException("canvas");

                if (child == null)
                    throw new ArgumentNullException("child");

                this.canvas = canvas;
                this.child = child;
                this.childTarget = this.child as DependencyObject;
                if (this.childTarget == null)
                    throw new ArgumentException("Child must be a dependency object.", "child");
            }

            /// <summary>
            /// Listed in position 5 under the "Size and Tabs" category.
            /// </summary>
            [PropertyClassification(5, "Left", new string[] {"Size and Tabs"})]
            public double Left
            {
                get
                {
                    if (left == null)
                        left = SilverCanvasPanel.GetLeft(childTarget);

                    return left.GetValueOrDefault();
                }

                set
                {
                    // With the cache still null the comparison is false, so the first set always
                    // writes.
                    if (left == value)
                        return;

                    // Updates the cache and the attached value in one step.
                    SilverCanvasPanel.SetLeft(childTarget, (double)(left = value));
                }
            }

            /// <summary>
            /// Listed in position 7 in the same category as Left.
            /// </summary>
            [PropertyClassification(7, "Top", new string[] {"Size and Tabs"})]
            public double Top
            {
                get
                {
                    if (top == null)
                        top = SilverCanvasPanel.GetTop(childTarget);

                    return top.GetValueOrDefault();
                }

                set
                {
                    if (top == value)
                        return;

                    SilverCanvasPanel.SetTop(childTarget, (double)(top = value));
                }
            }

            private void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Child-specific context providers

        /// <summary>
        /// Adds a button for the outcome, offset from the bottom-right corner by twice the button's
        /// requested size. Example: a 600×400 canvas and a 100×30 button give (400, 340), which
        /// then goes through snapping.
        /// </summary>
        public void AddOutcome(string outcomeName)
        {
            Welnotec.Components.SilverButton btn = new Welnotec.Components.SilverButton();
            btn.OutcomePathName = outcomeName;
            AddChild(btn, btn, base.ActualWidth - (btn.RequestedWidth * 2), base.ActualHeight - (btn.RequestedHeight * 2));
        }
    }
}
