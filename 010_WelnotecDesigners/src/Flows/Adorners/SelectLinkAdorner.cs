/*
 * Shows one draggable selector for each point of a selected link's arrow. It also forwards drags
 * and right-clicks on those selectors to the link. The link's PropertyChanged events keep the
 * selectors in step: each change to "Waypoints" reruns RefreshAdorners. That method adds selectors
 * for point indices that have none and removes selectors whose index no longer exists. CleanUp
 * unsubscribes from the link and detaches every selector's handlers and adorner. Where designer
 * settings enable it, the link's context menu opens on selection, after each drag and on a
 * right-click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;

namespace Welnotec.Designers.Flows.Adorners
{
	public sealed class SelectLinkAdorner : MenuAdornerManagerBase
	{
	    private FlowComponentLink adornedLink;
		/// <summary>
		/// Holds the live selectors and is created lazily by RefreshAdorners. Each entry's
		/// WaypointIndex is unique, because indices that already have a selector are skipped.
		/// </summary>
		private List<LinkWaypointSelector> selectorAdorners = null;
		private int? selectedWapoint = null;

		public SelectLinkAdorner()
		{
		}
		
		public override void Initialize(ISelectableObject selectable, IAdornerLayer layer, FlowDesignerContent designer, GlobalPoint selectionPoint)
		{
			FlowComponentLink component = selectable as FlowComponentLink;
			
			if (component == null) 
				throw new ArgumentException("Invalid component used for this adorner manager.","selectable");

			this.adornedLink = component;
			
			// This subscription is removed again in CleanUp.
			adornedLink.PropertyChanged += OnAdornedLinkPropertyChanged;
			
			selectedWapoint = selectionPoint == null ? (int?)null : adornedLink.SelectPoint(selectionPoint);
			base.Initialize(selectable, layer, designer, selectionPoint);
			
			var designerSettings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
			if (designerSettings != null && designerSettings.AutoShowRightClickMenu)
			    adornedLink.ShowContextMenu();
			
			// Selectors are created straight away rather than waiting for the first Waypoints
			// change.
			RefreshAdorners();
		}

		void OnAdornedLinkPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Waypoints")
			{
				RefreshAdorners();
			}
		}
		
		public override void CleanUp()
		{
			base.CleanUp();
			adornedLink.PropertyChanged -= OnAdornedLinkPropertyChanged;
			CleanUpSelectors();
		}

		private void CleanUpSelectors()
		{
			// The guard makes CleanUp harmless when no selectors were ever created or no layer was
			// attached.
			if (selectorAdorners != null && selectorAdorners.Count > 0 && adornerLayer != null)
			{
				foreach (var selector in selectorAdorners)
				{
					RemoveSelector(selector);
				}
			}
		}

		void RemoveSelector(LinkWaypointSelector selector)
		{
			selector.DragMove -= OnSelectorDragMove;
			selector.DragEnd -= OnSelectorDragEnd;
			selector.DragStart -= OnSelectorDragStart;
			selector.RightClick -= OnSelectorRightClick;
			adornerLayer.RemoveAdorner(selector);
		}
		
		public override void RefreshAdorners()
		{
			// Selectors can only be placed once a layer is present, so this is a no-op until then.
			if (adornerLayer == null)
			    return;
			
		    if (this.selectorAdorners == null)
				this.selectorAdorners = new List<LinkWaypointSelector>();

			// Ensure selectors at every endpoint.
			int min = 0;
			// The valid indices run from 0 to Points.Count - 1. With three points that is 0 to 2,
			// and with zero points max is -1, so the loop adds nothing.
			int max = adornedLink.Arrow.Points.Count - 1;
			for (var index = min; index <= max; index++)
			{
				// Only missing indices get a new selector. If the arrow grows from 3 to 5 points,
				// selectors 3 and 4 are added and 0 to 2 are kept.
				if (this.selectorAdorners.FirstOrDefault(lws => lws.WaypointIndex == index) != null)
					continue;
				
				var selector = new LinkWaypointSelector(adornedLink, index);
				
				adornerLayer.AddAdorner(adornedLink, selector, 0.0, 0.0);
				selector.ForceDragEnd = true;
				selector.DragStart += OnSelectorDragStart;
				selector.DragMove += OnSelectorDragMove;
				selector.DragEnd += OnSelectorDragEnd;
				selector.RightClick += OnSelectorRightClick;

				this.selectorAdorners.Add(selector);
			}

			// Now, clean up any old selectors.
			var extraSelectors = this.selectorAdorners.Where(lws => lws.WaypointIndex < min || lws.WaypointIndex > max).ToList();
			// The loop runs over a ToList snapshot, so removing entries from selectorAdorners
			// cannot break the enumeration. If the arrow shrinks from 5 to 2 points, selectors 2,
			// 3 and 4 are removed here.
			foreach (var selector in extraSelectors)
			{
				RemoveSelector(selector);
				this.selectorAdorners.Remove(selector);
			}
		}
	    
		/// <summary>
		/// The empty override keeps the selection on this manager.
		/// </summary>
		protected override void RequestNextManager(NorbeTix.UI.GlobalPoint selectionPoint)
		{
			// No other adorners to cycle to.
		}

		private void OnSelectorDragStart(object sender, DragHandleEventArgs args)
		{
			LinkWaypointSelector selector = sender as LinkWaypointSelector;
			
			if (selector == null) return;
			
			adornedLink.WaypointDragStart(args.CurrentLocation);
		}
		
		private void OnSelectorDragMove(object sender, DragHandleEventArgs args)
		{
			LinkWaypointSelector selector = sender as LinkWaypointSelector;
			
			if (selector == null) return;
			
			adornedLink.WaypointDrag(args.CurrentLocation);
		}
		
		private void OnSelectorDragEnd(object sender, DragHandleEventArgs args)
		{
			LinkWaypointSelector selector = sender as LinkWaypointSelector;
			
			if (selector == null) return;
			
		    // The final pointer location commits the drag, after WaypointDragStart and
		    // WaypointDrag have received the earlier positions.
		    adornedLink.WaypointDragEnd(args.CurrentLocation);

            // Show the menu after each drag, so the user can easily alter the arrow still.
		    var designerSettings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
            if (designerSettings != null && designerSettings.AutoShowRightClickMenu)
                adornedLink.ShowContextMenu(selector.WaypointIndex);
		}
		
		void OnSelectorRightClick(LinkWaypointSelector selector, GlobalPoint location)
		{
		    var designerSettings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
            if (designerSettings != null && designerSettings.AutoShowRightClickMenu)
                selector.Link.ShowContextMenu(selector.WaypointIndex); 
		}
	}
}
