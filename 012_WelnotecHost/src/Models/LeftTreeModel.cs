/*
 * Holds and loads the child nodes of one navigation item for the left tree. Initialize loads the
 * children once, on a worker thread when called from the UI. RefreshNodes later compares the
 * stored children with the item's current ones and inserts or removes nodes in place. Every change
 * to the backing collection is raised again as NodeAdded or NodeRemoved with its position. The
 * isBusy flag makes a load or refresh that starts while another runs return at once, and the
 * three-state initialized field separates not started, loading and loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Tree;
using DecisionsFramework;
using DecisionsFramework.SL;
using Welnotec.Host.NavigationData;
using DecisionsFramework.Utilities;

namespace Welnotec.Host.Models
{
    public sealed class LeftTreeModel : ISilverTreeAsyncModel, ISilverTreeModel, ISilverTreeDynamicModel
    {
        private static Log logger = SilverLog.CreateLog("LeftTreeModel");

        private NavigationItem item;

        private ObservableCollection<LeftNodeModel> nodes;
        /// <summary>
        /// null means Initialize has not run, false means loading started but did not finish, and
        /// true means the children are loaded. IsInitialized reports both null and false as false.
        /// </summary>
        private bool? initialized = null;

        /// <summary>
        /// Set while InitializeAsync or RefreshNodes runs; a second call made in the meantime
        /// returns without doing anything.
        /// </summary>
        private bool isBusy = false;

        public LeftTreeModel(NavigationItem item)
        {
            this.item = item;

            this.nodes = new ObservableCollection<LeftNodeModel>();
            // Routes every insert and removal, including those from Clear and RefreshNodes, to the
            // NodeAdded and NodeRemoved events.
            this.nodes.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnNodesCollectionChanged);
        }

        private void OnNodesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && this.NodeAdded != null)
            {
                // Each added item gets its own event with its absolute position: adding two items
                // at index 3 raises events for indexes 3 and 4.
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    this.NodeAdded(this, new SilverTreeModelEventArgs((LeftNodeModel)e.NewItems[i], e.NewStartingIndex + i));
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove && this.NodeRemoved != null)
            {
                // Removals are reported last to first, so each index is still valid when handlers
                // drop rows one by one: removing two items from index 3 reports 4, then 3.
                for (int i = e.OldItems.Count - 1; i >= 0; i--)
                {
                    this.NodeRemoved(this, new SilverTreeModelEventArgs((LeftNodeModel)e.OldItems[i], e.OldStartingIndex + i));
                }
            }
        }

        #region ISilverTreeAsyncModel Members

        public event EventHandler Initialized;

        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        public void Initialize()
        {
            // Any non-null value, including false while loading, means initialization has already
            // started, so later calls do nothing.
            if (this.initialized.HasValue) // Already initialized
            {
                return;
            }

            this.initialized = false;

            // Loading children can block, so a call from the UI thread starts it on a worker
            // thread; otherwise it runs on the calling thread.
            if (!SilverDispatcher.IsOnUIThread)
            {
                this.InitializeAsync();
            }
            else
            {
                SilverDispatcher.StartThread(this.InitializeAsync);
            }
        }

        internal void InitializeAsync()
        {
            if (isBusy)
                return;

            isBusy = true;

            try
            {
                // Children of the Favorites folder are created with useAlias set, so their alias
                // becomes their label.
                bool installRecentHack = this.item.FolderId == NavigationItemStorage.Favorites.FolderId;

                foreach (var childItem in this.item.Children.Where(item => item.ShowInTree))
                {
                    LeftNodeModel newNode = new LeftNodeModel(childItem, installRecentHack);
                    this.InternalAddNode(newNode);
                }

                // Setting the property, not the field, also raises Initialized.
                this.IsInitialized = true;
            }
            catch (Exception ex)
            {
                // After a failure initialized stays false, so later Initialize calls do not retry,
                // and nodes added before the failure remain.
                InitializeError.RaiseEvent(this, new SilverTreeAsyncModelErrorArgs(ex));
            }
            finally
            {
                isBusy = false;
            }
        }

        public bool IsInitialized
        {
            get { return this.initialized ?? false; }
            internal set
            {
                this.initialized = value;
                this.Initialized.RaiseEvent(this, EventArgs.Empty);
            }
        }

        public ISilverNodeModel[] Nodes
        {
            get
            {
                // Returns a snapshot array that stays fixed while the collection changes.
                return this.nodes.ToArray<LeftNodeModel>();
            }
        }

        #endregion

        #region ISilverTreeDynamicModel Members

        public event SilverTreeModelEventHandler NodeAdded;

        public event SilverTreeModelEventHandler NodeRemoved;

        #endregion

        /// <summary>
        /// Removes from the front one node at a time, so each removal raises NodeRemoved.
        /// </summary>
        internal void Clear()
        {
            while (this.nodes.Count > 0)
            {
                this.InternalRemoveNode(nodes[0]);
            }
        }

        
        internal void RefreshNodes()
        {
            RefreshNodes(false);
        }

        internal void RefreshNodes(bool forceInitialize)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(this.RefreshNodes);
                return;
            }

            // Without forceInitialize, only an initialized tree is refreshed, so branches that
            // were never loaded do not load their children here.
            if (!this.IsInitialized && !forceInitialize)
                return;

            if (item == null)
                return;

            if (isBusy)
                return;

            isBusy = true;
            
            try
            {
                // The current children's items, in display order, form the first list of the
                // comparison.
                List<NavigationItem> oldItems = new List<NavigationItem>();
                foreach (var node in nodes.ToArray())
                {
                    oldItems.Add(node.NavigationItem);
                }

                var newItems = item.Children.Where(item => item.ShowInTree);
                bool installRecentHack = this.item.FolderId == NavigationItemStorage.Favorites.FolderId;
                // Items are matched with IsSameEntity. A FirstOnly entry inserts a node for
                // diff.Second at diff.SecondIndex, a SecondOnly entry removes the node at
                // diff.FirstIndex, and a Difference entry replaces the node at diff.SecondIndex.
                foreach (var diff in oldItems.GetDifferences(newItems, (a, b) => a.IsSameEntity(b), (a,b) => !a.IsSameEntity(b)))
                {
                    if (diff.Type == DifferenceType.FirstOnly)
                    {
                        this.InternalInsertNode(diff.SecondIndex, new LeftNodeModel(diff.Second, installRecentHack));
                    }
                    else if (diff.Type == DifferenceType.SecondOnly)
                    {
                        this.InternalRemoveNode(diff.FirstIndex);
                    }
                    else if (diff.Type == DifferenceType.Difference)
                    {
                        this.InternalRemoveNode(diff.SecondIndex);
                        this.InternalInsertNode(diff.SecondIndex, new LeftNodeModel(diff.Second, installRecentHack));
                    }
                }

                // A forced refresh of a tree that was never initialized marks it initialized,
                // which raises Initialized.
                if (!this.IsInitialized)
                    this.IsInitialized = true;
               
            }
            finally
            {
                isBusy = false;
            }
        }


        private void InternalAddNode(LeftNodeModel nodeModel)
        {
            this.InternalInsertNode(this.nodes.Count, nodeModel);
        }

        private void InternalInsertNode(int index, LeftNodeModel nodeModel)
        {
            if (nodeModel == null)
                return;

            // A node whose label is null or empty is dropped without being added.
            if (String.IsNullOrEmpty(nodeModel.Label))
                return;

            // Leaf nodes are marked loaded through the field, without raising Initialized, so
            // expanding them starts no load.
            if (!nodeModel.NavigationItem.HasChildren && !nodeModel.Model.IsInitialized)
                nodeModel.Model.initialized = true;
            
            this.nodes.Insert(index, nodeModel);
        }

        private void InternalRemoveNode(int index)
        {
            // Out-of-range indexes are ignored instead of throwing.
            if (index < 0 || index >= this.nodes.Count)
                return;
            
            this.nodes.RemoveAt(index);
        }

        private void InternalRemoveNode(LeftNodeModel nodeModel)
        {
            if (nodeModel == null)
                return;

            this.nodes.Remove(nodeModel);
        }

        private static bool AreSame(LeftNodeModel a, LeftNodeModel b)
        {
            if (a == null || a.NavigationItem == null)
                return false;

            return a.NavigationItem.Equals(b);
        }

        private static bool IsChanged(LeftNodeModel a, LeftNodeModel b)
        {
            return !AreSame(a, b);
        }

        public bool IsBusy
        {
            get { return this.isBusy; }
        }


    }
}
