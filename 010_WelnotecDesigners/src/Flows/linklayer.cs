/*
 * Panel that hosts the flow's link controls and turns mouse input on them into waypoint drags,
 * hover handles and context menus. Left-button input and waypoint-selector drags both go through
 * HandleMouseDown, HandleMouseMove and HandleMouseUp, which share currentSelectedLink as the link
 * being dragged. While nothing is dragged, moves show or remove a waypoint selector on the hovered
 * link. Right-button presses record a link and a point so that the release can open that link's
 * menu. Initialize must supply the designer content and the temporary link layer first.
 */
namespace Welnotec.Designers.Flows;

using System.Windows;
using System.Windows.Input;

using NorbeTix.UI;
using NorbeTix.UI.Controls;

using Welnotec.Designers.Flows.Adorners;

using System.Linq;
using System;

public sealed class LinkLayer : System.Windows.Controls.Panel
{
	private FlowDesignerContent designer;
	private TempLinkLayer tempLinkLayer;
	private FlowComponentLink currentSelectedLink;
	/// <summary>
	/// Hover handle on a link segment; at most one exists, and it is replaced or removed on each
	/// move while nothing is dragged.
	/// </summary>
	private LinkWaypointSelector waypointSelector = null;
	private GlobalPoint mouseRightButtonLocation = null; // set in OnMouseRightButtonDown
	private FlowComponentLink mouseRightButtonLink = null; // set in OnMouseRightButtonDown
	/// <summary>
	/// True between a selector's DragStart and DragEnd, so DragEnd knows whether the press must be
	/// replayed.
	/// </summary>
	private bool dragStarted = false;

	#region Initialization

	#region 'structors

	#region constructors

	public LinkLayer()
	{
		this.MouseLeftButtonDown += OnMouseLeftButtonDown;
		this.MouseLeftButtonUp += OnMouseLeftButtonUp;
		this.MouseMove += OnMouseMove;
		this.MouseRightButtonDown += OnMouseRightButtonDown;
		this.MouseRightButtonUp += OnMouseRightButtonUp;
	}

	private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
	{
		var localPoint = e.GetPosition(this);

		// The adorned link is tried first so it wins over other links at the same point; otherwise
		// the first child that reports a hit is used.
		var link = designer.AdornedComponent as FlowComponentLink;
		if (link == null || !link.HitTest(localPoint))
		{
			link = null;
			foreach (var child in this.Children)
			{
				var hitLink = child as FlowComponentLink;
				if (hitLink == null) continue;
				if (hitLink.HitTest(localPoint))
				{
					link = hitLink;
					break;
				}
			}
		}

		if (link != null)
		{
			// Stored in root-visual terms so it can be mapped back into this panel's coordinates
			// on release.
			mouseRightButtonLocation = ((GlobalPoint)e).GetRootVisualPoint();
			mouseRightButtonLink = link;
			e.Handled = true;
		}
	}

	private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
	{
		if (mouseRightButtonLocation == null) return;

		var initialPoint = mouseRightButtonLocation.GetPoint(this);
		var localPoint = e.GetPosition(this);

		// The menu opens only if the release is at exactly the press point; a press at (10,20)
		// released at (10,21) shows nothing.
		if (initialPoint.X == localPoint.X && initialPoint.Y == localPoint.Y
				&& mouseRightButtonLink != null)
		{
			mouseRightButtonLink.ShowContextMenu();
		}

		mouseRightButtonLocation = null;
		mouseRightButtonLink = null;
	}

	#endregion

	internal void Initialize(FlowDesignerContent designer, TempLinkLayer tempLinkLayer)
	{
		this.designer = designer;
		this.tempLinkLayer = tempLinkLayer;
	}

	#endregion

	void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		e.Handled = false;
		if (HandleMouseDown(e))
		{
			((UIElement)e.OriginalSource).CaptureMouse();
			e.Handled = true;
		}
	}

	void OnMouseMove(object sender, MouseEventArgs e)
	{
		HandleMouseMove(e);
	}

	void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		if (HandleMouseUp(e))
		{
			e.Handled = true;
		}
		((UIElement)e.OriginalSource).ReleaseMouseCapture();
	}

	void OnWaypointSelectorDragStart(object sender, DragHandleEventArgs args)
	{
		HandleMouseDown(args.CurrentLocation);
		dragStarted = true;
	}

	void OnWaypointSelectorDragMove(object sender, DragHandleEventArgs args)
	{
		HandleMouseMove(args.CurrentLocation);
	}

	void OnWaypointSelectorDragEnd(object sender, DragHandleEventArgs args)
	{
		// A click on the selector with no DragStart replays the press first, so the release still
		// ends a drag and adorns the link.
		if (!dragStarted) HandleMouseDown(args.CurrentLocation);
		dragStarted = false;
		HandleMouseUp(args.CurrentLocation);
	}

	void RemoveWaypointSelector()
	{
		if (waypointSelector == null) return;
		waypointSelector.DragStart -= OnWaypointSelectorDragStart;
		waypointSelector.DragMove -= OnWaypointSelectorDragMove;
		waypointSelector.DragEnd -= OnWaypointSelectorDragEnd;
		designer.adornerLayer.RemoveAdorner(waypointSelector);
		waypointSelector = null;
	}

	private bool HandleMouseDown(GlobalPoint point)
	{
		if (designer == null) return false;
		var localPoint = point.GetPoint(this);

		var link = designer.AdornedComponent as FlowComponentLink;
		if (link == null || !link.HitTest(localPoint))
		{
			link = null;
			foreach (var child in this.Children)
			{
				var hitLink = child as FlowComponentLink;
				if (hitLink == null) continue;
				if (hitLink.HitTest(localPoint))
				{
					link = hitLink;
					break;
				}
			}
		}

		if (link != null)
		{
			currentSelectedLink = link;
			currentSelectedLink.WaypointDragStart(point);
			return true;
		}
		else return false;
	}

	private void HandleMouseMove(GlobalPoint point)
	{
		if (designer == null) return;
		var localPoint = point.GetPoint(this);

		if (currentSelectedLink == null)
		{
			FlowComponentLink link = null;
			foreach (var child in this.Children)
			{
				var hitLink = child as FlowComponentLink;
				if (hitLink == null) continue;
				if (hitLink.HitTest(localPoint))
				{
					link = hitLink;
					break;
				}
			}

			bool waypointSelectorCreated = false;

			// The adorned link gets no hover selector; SelectPoint gives a segment index only when
			// the point maps to a segment.
			if (link != null && designer.AdornedComponent != link)
			{
				var fsegIndex = link.SelectPoint(point);
				if (fsegIndex.HasValue)
				{
					RemoveWaypointSelector();
					waypointSelector = new LinkWaypointSelector(link, fsegIndex.Value) { IsHitTestVisible = true };
					waypointSelector.ForceDragEnd = true;
					waypointSelector.DragStart += OnWaypointSelectorDragStart;
					waypointSelector.DragMove += OnWaypointSelectorDragMove;
					waypointSelector.DragEnd += OnWaypointSelectorDragEnd;
					waypointSelector.RightClick += OnWaypointSelectorRightClick;
					designer.adornerLayer.EnsureAdorner(this, waypointSelector, 0, 0);
					waypointSelectorCreated = true;
				}
			}

			if (!waypointSelectorCreated)
			{
				RemoveWaypointSelector();
			}
		}
		else
		{
			currentSelectedLink.WaypointDrag(point);
		}
	}

	private void OnWaypointSelectorRightClick(LinkWaypointSelector selector, GlobalPoint location)
	{
		if (selector == waypointSelector) selector.Link.ShowContextMenu(selector.WaypointIndex);
	}

	private bool HandleMouseUp(GlobalPoint point)
	{
		// Returning false leaves the release unhandled when no drag is in progress.
		if (designer == null || currentSelectedLink == null) return false;

		if (currentSelectedLink != null)
		{
			currentSelectedLink.WaypointDragEnd(point);
			// The dragged link becomes the designer's adorned component, anchored at the release
			// point in root-visual terms.
			designer.SetAdornedComponent(currentSelectedLink, point.GetRootVisualPoint());
		}
		tempLinkLayer.Clear();
		currentSelectedLink = null;

		return true;
	}

	/// <summary>
	/// Returns the largest width and largest height among visible children, rounded up: children of
	/// 100.2×50 and 80×60.5 give 101×61.
	/// </summary>
	protected override Size MeasureOverride(Size availableSize)
	{
		Size size = new Size(0, 0);
		foreach (UIElement child in this.Children)
		{
			if (child.Visibility == Visibility.Collapsed) continue;
			child.Measure(availableSize);
			size = new Size(Math.Max(size.Width, child.DesiredSize.Width), Math.Max(size.Height, child.DesiredSize.Height));
		}
		size = new Size(Math.Ceiling(size.Width), Math.Ceiling(size.Height));
		return size;
	}

	protected override Size ArrangeOverride(Size finalSize)
	{
		Rect size = new Rect(0, 0, finalSize.Width, finalSize.Height);
		foreach (UIElement child in this.Children)
		{
			if (child.Visibility == Visibility.Collapsed) continue;
			// Each visible child is arranged over the full panel, so all links share this panel's
			// coordinate space.
			child.Arrange(size);
		}
		return finalSize;
	}

	#endregion

	#region Services for FlowDesigner

	internal void AddLink(FlowComponentLink link)
	{
		if (link == null) return;
		this.Children.Add(link);
	}

	internal void RemoveLink(FlowComponentLink link)
	{
		if (link != null && this.Children.Contains(link)) this.Children.Remove(link);
	}

	internal FlowComponentLink HitTest(GlobalPoint target, out GlobalPoint hit)
	{
		var localTarget = target.GetPoint(this);
		var localHit = default(GlobalPoint);
		// FirstOrDefault stops at the first link that reports a hit; hit gets the out point of the
		// last link tested, which is the match when one exists.
		var result = this.Children.OfType<FlowComponentLink>().FirstOrDefault(c => c.HitTest(localTarget, out localHit));
		hit = localHit;
		return result;
	}

	#endregion
}
