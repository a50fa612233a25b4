using System;
using System.Collections.ObjectModel;
using System.Linq;


using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls.Timber;
using DecisionsFramework.Utilities.Data;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Common.Inspector
{
	/// <summary>
	/// Provides a tree model that contains child nodes for searching the Inspector.
	/// </summary>
	public sealed class InspectorSearchTreeModel : ISilverTreeDynamicModel
	{
		private ObservableCollection<ISilverNodeModel> nodes;

		/// <summary>
		/// Instantiates a new <see cref="InspectorSearchTreeModel"/>.
		/// </summary>
		public InspectorSearchTreeModel(SilverTree tree, String searchString)
		{
			// Both handlers are empty, so the search results are a snapshot taken at construction
			// and do not track later tree changes.
			tree.TreeNodeAdded += OnTreeNodeAdded;
			tree.TreeNodeRemoved += OnTreeNodeRemoved;

			// Matches are cloned rather than reused so the search tree has its own node instances;
			// null clones are dropped and the rest are ordered case-insensitively by label, with a
			// null label sorting as empty.
			this.nodes = new ObservableCollection<ISilverNodeModel>(
				tree.RootNode.ExpandHierarchy(n => n.ChildNodes)
					.Select(n => n.NodeData)
					.OfType<IInspectorSearchableNode>()
					.Where(sn => sn.IsMatch(searchString))
					.Select(sn => sn.Clone())
					.Where(n => n != null)
					.OrderBy(n => (n.Label ?? String.Empty).ToLowerInvariant())
			);
		}

		private void OnTreeNodeAdded(object sender, SilverTreeNodeEventArgs args)
		{

		}

		private void OnTreeNodeRemoved(object sender, SilverTreeNodeEventArgs args)
		{

		}

		#region Events

		/// <summary>
		/// Event that is raised after a node is added to the tree model.
		/// </summary>
		public event SilverTreeModelEventHandler NodeAdded;

		/// <summary>
		/// Event that is raised after a node is removed from the tree model.
		/// </summary>
		public event SilverTreeModelEventHandler NodeRemoved;

		
		private void OnNodeAdded(ISilverNodeModel node, int position)
		{
			if (NodeAdded != null)
				NodeAdded(this, new SilverTreeModelEventArgs(node, position));
		}

		private void OnNodeRemoved(ISilverNodeModel node, int position)
		{
			if (NodeRemoved != null)
				NodeRemoved(this, new SilverTreeModelEventArgs(node, position));
		}

		#endregion


		#region ISilverTreeDynamicModel Members

		/// <summary>
		/// Gets all the <see cref="ISilverNodeModel"/>s in this tree model.
		/// </summary>
		public ISilverNodeModel[] Nodes
		{
			// Returns a copy, so callers cannot change the model's collection through this array.
			get { return nodes.ToArray(); }
		}
		#endregion
	}
}
