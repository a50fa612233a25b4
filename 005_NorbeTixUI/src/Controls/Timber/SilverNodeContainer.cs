/*
 * Builds the child views of one tree node from its model, and only when the node first opens.
 * Initialize binds a model and its owner view, Expanded asks for the views, and Realize makes one
 * SilverNode per non-null model node. A model that is asynchronous and not yet initialized is
 * initialized first, and realizing waits for its Initialized callback. Add and remove events from
 * a dynamic model are moved to the UI thread. Once the views exist, these events change them in
 * place; before that, they only raise a Nodes change. Detach and Dispose remove the model
 * handlers, so a replaced or dropped model no longer changes these views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.SL;
using NorbeTix.UI.Tree;

namespace NorbeTix.UI.Controls.Timber
{
	/// <summary>
	/// Holds the child node views of a node. The children are made the first time the node opens;
	/// an asynchronous model is initialized first (the node shows IsExpanding meanwhile), and a
	/// dynamic model keeps the views in step with its added and removed nodes.
	/// </summary>
	public class SilverNodeContainer : StackPanel, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// The model whose child nodes are shown. It is null until Initialize and after Dispose,
		/// and Expanded treats null as not ready yet.
		/// </summary>
		private ISilverTreeModel model;
		private SilverNode owner;
		/// <summary>
		/// Set once the child views exist for the current model; Initialize resets it so a new
		/// model is built afresh.
		/// </summary>
		private bool realized;

		public SilverNodeContainer()
		{
			this.Orientation = Orientation.Vertical;
		}

		/// <summary>
		/// The child node views, in model order.
		/// </summary>
		public IEnumerable<SilverNode> Nodes
		{
			get { return this.Children.OfType<SilverNode>(); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		internal void Initialize(ISilverTreeModel model, SilverNode owner)
		{
			// The previous model is unhooked first, so its events can no longer add or remove
			// views of the new one.
			this.Detach();
			this.model = model;
			this.owner = owner;
			this.realized = false;
			this.Children.Clear();
			if (this.model is ISilverTreeDynamicModel)
			{
				((ISilverTreeDynamicModel)this.model).NodeAdded += this.OnModelNodeAdded;
				((ISilverTreeDynamicModel)this.model).NodeRemoved += this.OnModelNodeRemoved;
			}
			// An Expanded call that came while no model was bound is replayed now.
			if (this.expandedBeforeInitialize)
				this.Expanded();
		}

		private bool expandedBeforeInitialize;

		/// <summary>
		/// The owner opened: make the child views if not done yet.
		/// </summary>
		internal void Expanded()
		{
			if (this.model == null)
			{
				this.expandedBeforeInitialize = true;
				return;
			}
			if (this.realized)
				return;
			ISilverTreeAsyncModel asyncModel = this.model as ISilverTreeAsyncModel;
			if (asyncModel != null && !asyncModel.IsInitialized)
			{
				// The owner shows as busy until EndInitialize clears it, whether initialization
				// succeeds or fails.
				this.owner.IsExpanding = true;
				asyncModel.Initialized += this.OnModelInitialized;
				asyncModel.InitializeError += this.OnModelInitializeError;
				asyncModel.Initialize();
				return;
			}
			this.Realize();
		}

		private void OnModelInitialized(object sender, EventArgs e)
		{
			// Only the model that is still bound gets its views made; a model replaced by
			// Initialize or dropped by Dispose just has its handlers removed.
			SilverDispatcher.Send(() => this.EndInitialize((ISilverTreeAsyncModel)sender, sender == this.model));
		}

		private void OnModelInitializeError(object sender, SilverTreeAsyncModelErrorArgs e)
		{
			SilverDispatcher.Send(() => this.EndInitialize((ISilverTreeAsyncModel)sender, false));
		}

		private void EndInitialize(ISilverTreeAsyncModel asyncModel, bool realize)
		{
			asyncModel.Initialized -= this.OnModelInitialized;
			asyncModel.InitializeError -= this.OnModelInitializeError;
			if (this.owner != null)
				this.owner.IsExpanding = false;
			if (realize)
				this.Realize();
		}

		private void Realize()
		{
			// Set before building, so a later Expanded on this container returns at once.
			this.realized = true;
			this.Children.Clear();
			// A null node list gives no children, and null entries are skipped below.
			ISilverNodeModel[] nodes = this.model.Nodes ?? new ISilverNodeModel[0];
			SilverTree tree = this.owner == null ? null : this.owner.Tree;
			foreach (ISilverNodeModel node in nodes)
			{
				if (node == null)
					continue;
				SilverNode view = new SilverNode(node, this.owner);
				this.Children.Add(view);
				// A model may say that its node starts open or selected.
				if (node is ISilverNodeExpandedModel && ((ISilverNodeExpandedModel)node).IsExpanded)
					view.Expanded = true;
				if (tree != null && node is ISilverNodeSelectedModel && ((ISilverNodeSelectedModel)node).IsSelected)
					tree.SelectNode(view);
			}
			this.OnPropertyChanged("Nodes");
		}

		private void OnModelNodeAdded(ISilverTreeModel sender, SilverTreeModelEventArgs args)
		{
			// Model events may come from any thread, so the handler runs itself again on the UI
			// thread before it touches Children.
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(this.OnModelNodeAdded, sender, args);
				return;
			}
			// Not opened yet: no views to change, but the owner's leaf look may.
			if (!this.realized)
			{
				this.OnPropertyChanged("Nodes");
				return;
			}
			if (args.Node == null)
				return;
			// Clamps the model's index to the current range: with three views, an index of 7
			// inserts at 3 and an index of -1 inserts at 0.
			int index = Math.Max(0, Math.Min(args.Index, this.Children.Count));
			this.Children.Insert(index, new SilverNode(args.Node, this.owner));
			this.OnPropertyChanged("Nodes");
			SilverTree tree = this.owner == null ? null : this.owner.Tree;
			if (tree != null)
				tree.OnTreeNodeAdded((SilverNode)this.Children[index]);
		}

		private void OnModelNodeRemoved(ISilverTreeModel sender, SilverTreeModelEventArgs args)
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(this.OnModelNodeRemoved, sender, args);
				return;
			}
			if (!this.realized)
			{
				this.OnPropertyChanged("Nodes");
				return;
			}
			// Matches the view made for the removed model node; a node with no view is ignored.
			SilverNode view = this.Nodes.FirstOrDefault(n => n.NodeData == args.Node);
			if (view == null)
				return;
			SilverTree tree = this.owner == null ? null : this.owner.Tree;
			// The selection is dropped before the view leaves the panel, and the view is disposed
			// last, after the tree has reported the removal.
			if (tree != null && view.Selected)
				tree.UnselectNode(view);
			this.Children.Remove(view);
			this.OnPropertyChanged("Nodes");
			if (tree != null)
				tree.OnTreeNodeRemoved(view);
			view.Dispose();
		}

		private void Detach()
		{
			if (this.model is ISilverTreeDynamicModel)
			{
				((ISilverTreeDynamicModel)this.model).NodeAdded -= this.OnModelNodeAdded;
				((ISilverTreeDynamicModel)this.model).NodeRemoved -= this.OnModelNodeRemoved;
			}
			if (this.model is ISilverTreeAsyncModel)
			{
				((ISilverTreeAsyncModel)this.model).Initialized -= this.OnModelInitialized;
				((ISilverTreeAsyncModel)this.model).InitializeError -= this.OnModelInitializeError;
			}
		}

		public void Dispose()
		{
			this.Detach();
			// With the model and owner nulled, a late async callback only unhooks itself: it makes
			// no views and leaves IsExpanding alone.
			this.model = null;
			this.owner = null;
			// Children are copied out before the panel is cleared, then each view is disposed.
			SilverNode[] nodes = this.Children.OfType<SilverNode>().ToArray();
			this.Children.Clear();
			foreach (SilverNode node in nodes)
				node.Dispose();
		}

		private void OnPropertyChanged(string propertyName)
		{
			// The handler is read once into a local, so an unsubscribe between the check and the
			// call cannot make it null.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
