using System;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Flows.Adorners
{
	/// <summary>
	/// Common part of the adorner managers of the flow designer: keeps the selected object, the
	/// layer and the designer it was initialized with, and the context provider of the selection,
	/// and passes a request for the next manager on by its id.
	/// </summary>
	public abstract class AdornerManagerBase : IAdornerManager
	{
		protected ISelectableObject selectable;
		protected IAdornerLayer adornerLayer;
		protected FlowDesignerContent designer;
		protected IContextProvider contextProvider;

		public event EventHandler<AdornerManagerEventArgs> NextManagerRequired;

		public virtual void SetContextProvider(IContextProvider iContextProvider)
		{
			this.contextProvider = iContextProvider;
		}

		public virtual void Initialize(ISelectableObject selectable, IAdornerLayer layer, FlowDesignerContent designer, GlobalPoint selectionPoint)
		{
			this.selectable = selectable;
			this.adornerLayer = layer;
			this.designer = designer;
		}

		public virtual void CleanUp()
		{
			this.contextProvider = null;
		}

		public abstract void RefreshAdorners();

		/// <summary>Asks for the manager that follows this one; each manager names its successor.</summary>
		protected abstract void RequestNextManager(GlobalPoint selectionPoint);

		protected void RequestNextManager(string nextManagerId, GlobalPoint selectionPoint)
		{
			if (this.NextManagerRequired != null)
				this.NextManagerRequired(this, new AdornerManagerEventArgs(nextManagerId, selectionPoint));
		}
	}

	/// <summary>
	/// An adorner manager that opens a context menu for its selection; the menu goes away with it.
	/// </summary>
	public abstract class MenuAdornerManagerBase : AdornerManagerBase
	{
		public override void CleanUp()
		{
			base.CleanUp();
			ContextMenuView.HideMenu();
		}
	}

	/// <summary>Manager of a selected link: its waypoint selectors.</summary>
	public sealed class LinkAdornerManagerFactory : IAdornerManagerFactory
	{
		public const string SELECT_ID = "Select";

		public IAdornerManager GetDefault()
		{
			return GetById(SELECT_ID);
		}

		public IAdornerManager GetById(string adornerid)
		{
			if (adornerid == SELECT_ID)
				return new SelectLinkAdorner();
			throw new InvalidOperationException("Unknown adorner manager id.");
		}
	}

	/// <summary>
	/// Managers of a selected step: "Connect" (its paths and the connection menu) first, and
	/// "Resize", which its resize handle hands back to "Connect".
	/// </summary>
	public sealed class FlowComponentAdornerManagerFactory : IAdornerManagerFactory
	{
		public const string CONNECT_ID = "Connect";
		public const string RESIZE_ID = "Resize";

		public IAdornerManager GetDefault()
		{
			return GetById(CONNECT_ID);
		}

		public IAdornerManager GetById(string adornerid)
		{
			if (adornerid == CONNECT_ID)
				return new ConnectAdorner();
			if (adornerid == RESIZE_ID)
				return new ResizeAdorner();
			throw new InvalidOperationException("Unknown adorner manager id.");
		}
	}
}
