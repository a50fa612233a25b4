/*
 * Manages the resize handle for a selected flow component. Initialize checks the component type,
 * creates one Resizer for it and subscribes to the resizer's Click. RefreshAdorners places that
 * resizer on the adorner layer, and CleanUp unsubscribes and removes it. A click on the resizer
 * hands selection on to the manager with the id "Connect". Initialize must run before
 * RefreshAdorners or CleanUp, because both use the resizer it creates.
 */
using System;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Providers;
using Welnotec.Designers.Common;

namespace Welnotec.Designers.Flows.Adorners
{
	public sealed class ResizeAdorner: AdornerManagerBase
	{
		private FlowComponent adornedComponent;
		private Resizer resizer;
		
		public ResizeAdorner()
		{
		}
		
		public override void Initialize(ISelectableObject selectable, IAdornerLayer layer, FlowDesignerContent designer,
				NorbeTix.UI.GlobalPoint selectionPoint)
		{
			FlowComponent comp = selectable as FlowComponent;
			
			// The type is checked before base.Initialize, so a wrong object throws before any base
			// state is set.
			if (comp == null) 
				throw new ArgumentException("Invalid component used for this adorner manager.","selectable");
			
			base.Initialize(selectable, layer, designer, selectionPoint);

			adornedComponent = comp;
			resizer = new Resizer(adornedComponent);
			resizer.Click += OnResizerClick;
		}
		
		public override void CleanUp()
		{
			base.CleanUp();
			resizer.Click -= OnResizerClick;
			this.adornerLayer.RemoveAdorner(resizer);
		}
		
		private void OnResizerClick(object sender, EventArgs e)
		{
			// RequestNextManager, overridden below, forwards this null point together with the
			// "Connect" id.
			RequestNextManager((NorbeTix.UI.GlobalPoint) null);
		}
		
		public override void RefreshAdorners()
		{
			adornerLayer.EnsureAdorner(adornedComponent, resizer, 0.0, 0.0); 
			
			adornerLayer.SetAdornerOffsets(resizer, -9.0, -9.0, 17.0, 17.0); 
		}

		
		protected override void RequestNextManager(NorbeTix.UI.GlobalPoint selectionPoint)
		{
			RequestNextManager("Connect", selectionPoint);
		}
	}
}
