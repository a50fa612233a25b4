/*
 * Gives a selected arrow annotation two drag handles, one for its start point and one for its end
 * point. Initialize checks the type, opens the arrow's context menu and stores the arrow and the
 * layer. RefreshAdorners creates the handles lazily and places them on the arrow's view. Dragging
 * a handle converts the pointer position into coordinates relative to the arrow's provided Panel,
 * or the arrow itself when none is provided. It then writes them into the annotation's start or
 * end values. CleanUp removes and unsubscribes both handles, so a later refresh builds new ones.
 */
namespace Welnotec.Designers.Flows.AnnotationViews
{
	using System;
	
	using DecisionsFramework.Design.Properties; 
	using Welnotec.Designers.Flows; 
	using Welnotec.Designers.Flows.Adorners;
    using NorbeTix.UI.Adorners;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Providers; 
    using NorbeTix.UI.LocalServices;
    using System.Windows.Controls;
    using NorbeTix.UI;
    using System.Windows; 
    
    public sealed class ArrowAdornerManager : IAdornerManager
    {
    	private ArrowAnnotationView selectable;
    	private IAdornerLayer adornerLayer;

    	public void Initialize(ISelectableObject selectable, IAdornerLayer layer, FlowDesignerContent designer, GlobalPoint selectionPoint)
		{
    		ArrowAnnotationView arrow = selectable as ArrowAnnotationView;
			if (arrow == null)
				throw new ArgumentException("Invalid selected object type", "selectable");

            arrow.ShowContextMenu();

    		this.selectable = arrow;
			this.adornerLayer = layer;
		}

    	public void CleanUp()
		{
    		// Each handle is null-checked, so CleanUp can run before or after a refresh, or twice.
    		if (endSelector != null)
			{
    			if (this.adornerLayer != null)
					this.adornerLayer.RemoveAdorner(endSelector);
    			endSelector.DragMove -= OnEndSelectorDragMove;
    			endSelector = null;
    		}
    		if (startSelector != null)
			{
    			if (this.adornerLayer != null)
					this.adornerLayer.RemoveAdorner(startSelector);
    			startSelector.DragMove -= OnStartSelectorDragMove;
    			startSelector = null;
    		}
		}
		
    	/// <summary>
    	/// Index 1 is used for the end handle and index 0 for the start handle, against the arrow's
    	/// points.
    	/// </summary>
    	LinkWaypointSelector endSelector = null; 
    	LinkWaypointSelector startSelector = null;
    	
    	public void RefreshAdorners()
		{
    		// Nothing is placed until Initialize has stored both the arrow and the layer.
    		if (this.adornerLayer == null || selectable == null) return;
    		
    		if (endSelector == null)
			{
    			// Reuse that link one since the positioning is the same.
    			endSelector = new LinkWaypointSelector(selectable.Arrow, 1);
    			endSelector.DragMove += OnEndSelectorDragMove;
    		}

    		if (startSelector == null)
			{
    			// Reuse that link one since the positioning is the same.
    			startSelector = new LinkWaypointSelector(selectable.Arrow, 0);
    			startSelector.DragMove += OnStartSelectorDragMove;
    		}

    		adornerLayer.EnsureAdorner(selectable.View, endSelector, 0.0, 0.0);
			adornerLayer.EnsureAdorner(selectable.View, startSelector, 0.0, 0.0);
		}
		
    	void OnStartSelectorDragMove(object sender, DragHandleEventArgs args)
		{
    		// A provided Panel, when there is one, becomes the frame for the coordinates written
    		// back to the annotation.
    		var providedParent = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<Panel>(selectable);
    		
    		var loc = args.RootedCurrentLocation;
    		
    		// Without a provided Panel the point is taken relative to the arrow view itself.
    		Point point = loc.GetPoint(((UIElement) providedParent) ?? selectable);
    		
    		selectable.Annotation.StartX = point.X;
    		// Only the drag-move event is handled, so the annotation updates live while dragging.
    		selectable.Annotation.StartY = point.Y;
		}

    	void OnEndSelectorDragMove(object sender, DragHandleEventArgs args)
		{
    		var providedParent = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<Panel>(selectable);
    		
    		var loc = args.RootedCurrentLocation;
    		
    		Point point = loc.GetPoint(((UIElement) providedParent) ?? selectable);
    		
    		selectable.Annotation.EndX = point.X;
    		selectable.Annotation.EndY = point.Y;
		}

    	/// <summary>
    	/// The add and remove accessors discard handlers, so this manager never signals a move to
    	/// another manager.
    	/// </summary>
    	public event EventHandler<AdornerManagerEventArgs> NextManagerRequired
    	{
    		add { }
    		remove { }
    	}

    	/// <summary>
    	/// The context provider is ignored.
    	/// </summary>
    	public void SetContextProvider(IContextProvider context)
    	{ }
    }
}
