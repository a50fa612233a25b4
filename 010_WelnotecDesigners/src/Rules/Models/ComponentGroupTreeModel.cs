/*
 * Presents the children of one rule group as tree node models and keeps them in step with the
 * group's ItemAdded and ItemRemoved events. Each added item becomes a group node or a step node in
 * an internal observable list. Items that are validation sources are also registered with the
 * shared watcher. Changes to that list are then re-raised as NodeAdded and NodeRemoved, each
 * carrying the node's index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using NorbeTix.UI.Tree;
using Welnotec.Designers.Common.Validation;

namespace Welnotec.Designers.Rules.Models
{
	public class ComponentGroupTreeModel : ISilverTreeDynamicModel
		{
			#region Fields
			ValidationWatcher validationWatcher;
			ObservableCollection<ISilverNodeModel> nodes = null;
			private IRuleGroup group = null;
			#endregion Fields
			public ComponentGroupTreeModel(ValidationWatcher validationWatcher, IRuleGroup group)
			{
				if (group == null) throw new ArgumentNullException("group");

				group.ItemAdded += OnGroupItemAdded;
				group.ItemRemoved += OnGroupItemRemoved;
				this.group = group;
				this.validationWatcher = validationWatcher;
				nodes = new ObservableCollection<ISilverNodeModel>();
				foreach (var item in this.group.Children ?? new IRuleItem[0]) {
					OnGroupItemAdded(this.group, item);
				}
				// Hooked only after the existing children are loaded, so the initial nodes raise
				// no NodeAdded events.
				nodes.CollectionChanged += OnNodesCollectionChanged;
			}

			private void OnGroupItemAdded(IRuleCollection group, IRuleItem item)
			{ 
				if (group != this.group) return;
				ISilverNodeModel node = null;
				if ((item is IRuleGroup)) node = new ComponentGroupNodeModel(validationWatcher, (IRuleGroup) item);
				else if ((item is IRuleStep)) node = new ComponentNodeModel((IRuleStep) item);
				if (validationWatcher != null && item is IValidationWatcherSource) {
					validationWatcher.AddSource((IValidationWatcherSource) item);
				}
				// Items that are neither groups nor steps get no node but can still be registered
				// as validation sources.
				if (node != null) nodes.Add(node);
			}
			private void OnGroupItemRemoved(IRuleCollection group, IRuleItem item)
			{ // item from parent group is removed
				if (group != this.group) return;
				if (validationWatcher != null && item is IValidationWatcherSource) {
					validationWatcher.RemoveSource((IValidationWatcherSource) item);
				}
				// Nodes are matched by the rule item they wrap, so a node not implementing
				// IComponentNode is never removed here.
				var nodesToDelete = nodes.OfType<IComponentNode>().Where(n => n != null && n.Item == item).ToArray();
				foreach (var n in nodesToDelete) nodes.Remove(n);
			}

			public ISilverNodeModel[] Nodes {
				get {
					return nodes.ToArray();
				}
			}

			public event SilverTreeModelEventHandler NodeAdded;
			public event SilverTreeModelEventHandler NodeRemoved;


			private void OnNodesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
				{
					for (var i = e.NewStartingIndex; i < e.NewStartingIndex + e.NewItems.Count; i++)
					{
						var node = e.NewItems[i - e.NewStartingIndex] as ISilverNodeModel;
						// With no subscriber the loop stops and nothing is raised.
						if (node == null || NodeAdded == null) break;
						NodeAdded(this, new SilverTreeModelEventArgs(node, i));
					}
				}
				else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
				{
					// Reports removed items from the highest index down; for example, removing two
					// items at index 3 reports index 4 and then index 3.
					for (var i = e.OldStartingIndex + e.OldItems.Count - 1; i >= e.OldStartingIndex; i--)
					{
						var node = e.OldItems[i - e.OldStartingIndex] as ISilverNodeModel;
						if (node == null || NodeRemoved == null) break;
						NodeRemoved(this, new SilverTreeModelEventArgs(node, i));
					}
				}
			}



		}
}
