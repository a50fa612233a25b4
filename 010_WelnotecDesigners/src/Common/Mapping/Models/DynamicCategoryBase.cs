using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Common.Mapping.Models
{
	/// <summary>
	/// Base for tree models whose child list can change after creation; every add or remove on the
	/// nodes collection is raised as NodeAdded or NodeRemoved with its position.
	/// </summary>
	public abstract class DynamicCategoryBase : ISilverTreeDynamicModel
	{
		protected readonly ObservableCollection<ISilverNodeModel> nodes;

		/// <summary>
		/// Ctor.
		/// </summary>
		public DynamicCategoryBase()
		{
			this.nodes = new ObservableCollection<ISilverNodeModel>();
			// Hooked here so inserts made through AddNode and removals by subclasses both reach
			// the tree; any other collection change, such as Replace, Move or Reset, throws.
			this.nodes.CollectionChanged += this.OnNodesCollectionChanged;
		}

		/// <summary>
		/// Add a node to this model.
		/// </summary>
		/// <param name="node">The node to add.</param>
		protected void AddNode(ISilverNodeModel node)
		{
			// Nodes that are not IServerNode go to the end and are skipped when ordering server
			// nodes.
			if (!(node is IServerNode))
			{
				this.nodes.Add(node);
			}
			else
			{
				var serverNode = (IServerNode)node;

				var idx = 0;
				// Finds the first server node that sorts after the new one, by ServerIndex then
				// Label; equal keys go after existing ones. With indexes 1, 3, 5 a new index 3
				// lands before 5.
				while (idx < this.nodes.Count)
				{
					if (!(this.nodes[idx] is IServerNode))
					{
						idx++;
						continue;
					}

					var cmp = serverNode.ServerIndex.CompareTo(((IServerNode)this.nodes[idx]).ServerIndex);
					if (cmp == 0)
						cmp = node.Label.CompareTo(this.nodes[idx].Label);
					if (cmp < 0)
						break;

					idx++;
				}

				this.nodes.Insert(idx, node);
			}
		}

		/// <summary>
		/// Gets all nodes for this model.
		/// </summary>
		public ISilverNodeModel[] Nodes { get { return this.nodes.ToArray(); } }

        #region Notifications

        /// <summary>
        /// Called when a node has been added to this tree.
        /// </summary>
        /// <param name="node">The node that was added.</param>
        /// <param name="position">The position the node was added at.</param>
        private void OnNodeAdded(ISilverNodeModel node, int position)
        {
            var nodeAdded = this.NodeAdded;
            if (nodeAdded != null)
                nodeAdded.Invoke(this, new SilverTreeModelEventArgs(node, position));
        }

        /// <summary>
        /// Called when a node has been removed from this tree.
        /// </summary>
        /// <param name="node">The node that was removed.</param>
        /// <param name="position">The position the node was removed from.</param>
        private void OnNodeRemoved(ISilverNodeModel node, int position)
        {
            var nodeRemoved = this.NodeRemoved;
            if (nodeRemoved != null)
                nodeRemoved.Invoke(this, new SilverTreeModelEventArgs(node, position));
        }

        /// <summary>
        /// Called when the content of the nodes collection has been changed.
        /// </summary>
        /// <param name="sender">The collection.</param>
        /// <param name="e">The arguments.</param>
        private void OnNodesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Positions are NewStartingIndex plus offset, so each added item is read back from the
            // collection at the index it now holds.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                for (var i = 0; i < e.NewItems.Count; i++)
                {
                    var position = e.NewStartingIndex + i;
                    this.OnNodeAdded(this.nodes[position], position);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                for (var i = 0; i < e.OldItems.Count; i++)
                {
                    var data = e.OldItems[i] as ISilverNodeModel;
                    if (data == null)
                        continue;

                    var position = e.OldStartingIndex + i;
                    this.OnNodeRemoved(data, position);

                    // Removed nodes are disposed here, so a node must not be removed while still
                    // in use; errors from Dispose are swallowed so the rest of the removal still
                    // raises its events.
                    if (data is IDisposable)
                    {
                        try
                        {
                            ((IDisposable)data).Dispose();
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
                throw new InvalidOperationException("Collection had an unsupported change.");
        }

        #endregion

        #region Events

        /// <summary>
		/// Fired when a node is added.
		/// </summary>
		public event SilverTreeModelEventHandler NodeAdded;

		/// <summary>
		/// Fired when a node is removed.
		/// </summary>
		public event SilverTreeModelEventHandler NodeRemoved;

		#endregion
	}
}
