/*
 * Builds a lazily loaded tree of page toolbox categories. Each ToolboxFilterRootNode holds a path
 * of category names and a ToolboxFilterRootTree. On the first Initialize, that tree asks
 * FormEditServiceClient on a background thread for the categories under the path. Each returned
 * category becomes a child node whose path is one name longer.
 */
using System;
using System.Linq;
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Form;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public class ToolboxFilterRootNode : SilverNodeModelBase<ToolboxFilterRootTree>
	{
		public ToolboxFilterRootNode(params string[] filterPath)
			: base(new ToolboxFilterRootTree(filterPath))
		{
			// The label is the last path segment, so the path A, B shows B; a null or empty path
			// gives an empty label.
			this.Label = (filterPath != null && filterPath.Length > 0) ? filterPath[filterPath.Length - 1] : "";
		}
	}

	public class ToolboxFilterRootTree : ISilverTreeAsyncModel
	{
		#region Globals

		private string[] filter;

		#region ISilverTreeModel Members

		/// <summary>
		/// Null means never started, false means loading or failed, and true means loaded, so
		/// Initialize starts loading at most once.
		/// </summary>
		private bool? initialized = null;
		private ISilverNodeModel[] nodes = null;

		#endregion

		#endregion

		#region Constructor

		public ToolboxFilterRootTree(
			string[] filter)
		{
			this.filter = filter;
		}

		#endregion

		#region ISilverTreeStringModel Members

		public void Initialize()
		{
			if (this.initialized != null) return;
			this.initialized = false;

			SilverDispatcher.StartThread(this.InitializeAsync);
		}

		#endregion

		#region ISilverTreeModel Members

		public event EventHandler Initialized;

		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		public bool IsInitialized
		{
			get { return this.initialized ?? false; }
		}


		public ISilverNodeModel[] Nodes
		{
			get { return this.IsInitialized ? this.nodes : null; }
		}

		#endregion

		#region Private Methods

		private void InitializeAsync()
		{
			try
			{
				var client = new FormEditServiceClient();
				var categories = client.GetToolboxCategories(
					SilverServices.Context,
					this.filter,
					null,
					ElementType.Page);

				// Each child path is the parent filter plus the category, so filter {A} with
				// category B gives {A, B}; a null result gives no children.
				this.nodes = (categories ?? new string[0])
					.Select(c => new ToolboxFilterRootNode(this.filter.Concat(new[] {c}).ToArray()))
					.ToArray();

				this.initialized = true;

				if (this.Initialized != null)
					SilverDispatcher.Send(() => this.Initialized(this, EventArgs.Empty));
			}
			catch (Exception ex)
			{
				if (this.InitializeError != null)
					SilverDispatcher.Send(x => this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(x)), ex);
			}
		}


		#endregion
	}
}
