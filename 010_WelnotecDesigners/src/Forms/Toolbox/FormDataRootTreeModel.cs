/*
 * Keeps a live, label-sorted list of nodes, one per form input data item of the surface, and turns
 * changes to that list into NodeAdded and NodeRemoved events for the tree. The constructor
 * subscribes to the surface's PropertyChanged and triggers a first sync. Each "InputData" change
 * runs UpdateNodes on a background thread, which diffs the current nodes against the input data by
 * Name and type name, then hands removals and additions to the UI thread. Dispose detaches from
 * the surface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Browser;

using NorbeTix.UI;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Core.FormDesignerModel;

using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Utilities.Data;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Design.Flow;

namespace Welnotec.Designers.Forms.Toolbox
{
    public sealed class FormDataRootTreeModel : ISilverTreeDynamicModel, IDisposable
    {
        #region Member Vars
        private SilverFormSurfaceBase surface;
        private Func<ISilverNodeModel, bool> filter;
        #endregion



        #region Constructor
        public FormDataRootTreeModel(SilverFormSurfaceBase surface, Func<ISilverNodeModel, bool> filter)
        {
            if (surface == null) throw new ArgumentNullException("surface");
            this.surface = surface;
            // The surface holds this handler until Dispose, so an undisposed model keeps receiving
            // updates.
            this.surface.PropertyChanged += OnSurfacePropertyChanged;

            this.filter = filter;

            // Hooked before the first sync so the initial nodes are also reported through
            // NodeAdded.
            this.nodes.CollectionChanged += OnNodesCollectionChanged;
            // Simulates an InputData change to populate the nodes from the surface's current input
            // data.
            this.OnSurfacePropertyChanged(this.surface, new System.ComponentModel.PropertyChangedEventArgs("InputData"));
        }
        #endregion



        #region Methods
        private void OnSurfacePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "InputData")
            {
                // Only "InputData" changes trigger work, and the diff runs off the UI thread.
                SilverDispatcher.StartSafeThread<FormInputDataDescription[]>(UpdateNodes, surface.InputData);
            }
        }

        private void UpdateNodes(FormInputDataDescription[] inputData)
        {
            List<FormDataNodeModel> removeNodes = new List<FormDataNodeModel>();
            List<FormDataNodeModel> addNodes = new List<FormDataNodeModel>();

            foreach (FormInputDataDescription data in (surface.InputData ?? new FormInputDataDescription[0]))
            {
                // Items with a blank TypeId get no new or replacement node.
                if (string.IsNullOrWhiteSpace(data.TypeId)) continue;

                bool add = false;
                DataDescription newDataDescription = null;

                // Existing nodes are matched by Name only; the first match wins.
                FormDataNodeModel affectedNode = this.nodes.FirstOrDefault(n => n != null && n.Data != null && n.Data.Name == data.Name);
                if (affectedNode != null)
                {
                    newDataDescription = data.GetDataDescription();
                    // Every description built here is flagged as having readable sub-elements
                    // before it is compared or wrapped in a node.
                    newDataDescription.HasReadableSubElements = true;

                    // A node is replaced when either type is missing or the type names differ,
                    // e.g. "Amount" going from Int32 to String; with the same type name the old
                    // node is kept as is.
                    if (affectedNode.Data.Type == null || newDataDescription.Type == null || affectedNode.Data.Type.Name != newDataDescription.Type.Name)
                    {
                        removeNodes.Add(affectedNode);
                        add = true;
                    }
                }
                else
                    add = true;

                if (add)
                {
                    if (newDataDescription == null)
                    {
                        newDataDescription = data.GetDataDescription();
                        newDataDescription.HasReadableSubElements = true;
                    }

                    // Root-level items use their Name as the data path.
                    addNodes.Add(new FormDataNodeModel(this.surface, newDataDescription.Name, newDataDescription, this.filter));
                }
            }

            // Find nodes that no longer exist in the surface.InputData, and remove them from display
            foreach (FormDataNodeModel dataNode in this.nodes)
            {
                // Nodes whose Data is null or whose Name no longer appears in InputData are
                // dropped, including items skipped above only for a blank TypeId if they have no
                // matching name.
                if (dataNode.Data == null || !(surface.InputData ?? new FormInputDataDescription[0]).Any(d => d != null && d.Name == dataNode.Data.Name))
                    removeNodes.Add(dataNode);
            }

            // Removals run first, so a replaced node's old entry is gone before its successor is
            // inserted in sorted position.
            this.RemoveNodes(removeNodes);
            this.AddNodes(addNodes);
        }

        /// <summary>
        /// Sorts before adding, only add using this method during UpdateNodes
        /// </summary>
        private void AddNodes(IEnumerable<FormDataNodeModel> toAdd)
        {
            if (toAdd == null || toAdd.Count() == 0) return;
            // Collection changes raise tree events, so work off the UI thread is re-sent to the UI
            // thread through SilverDispatcher.Send.
            if (!SilverDispatcher.IsOnUIThread) { SilverDispatcher.Send<IEnumerable<FormDataNodeModel>>(this.AddNodes, toAdd); return; }

            foreach (FormDataNodeModel node in toAdd)
            {
                bool added = false;
                // Inserts before the first node whose label is greater, case-insensitive; with
                // "alpha" and "Gamma", "beta" lands at index 1, and equal labels go after existing
                // ones.
                for (int i = 0; i < this.nodes.Count; i++)
                {
                    if (string.Compare(this.nodes[i].Label, node.Label, StringComparison.InvariantCultureIgnoreCase) > 0)
                    {
                        this.nodes.Insert(i, node);
                        added = true;
                        break;
                    }
                }

                if (!added) this.nodes.Add(node);
            }
        }

        private void RemoveNodes(IEnumerable<FormDataNodeModel> toRemove)
        {
            if (toRemove == null || toRemove.Count() == 0) return;
            if (!SilverDispatcher.IsOnUIThread) { SilverDispatcher.Send<IEnumerable<FormDataNodeModel>>(this.RemoveNodes, toRemove); return; }

            foreach (FormDataNodeModel node in toRemove)
            {
                // The Contains check skips nodes already gone from the list.
                if (this.nodes.Contains(node)) this.nodes.Remove(node);
            }
        }

        #endregion



        #region ISilverAsyncTreeModel
        private ObservableCollection<FormDataNodeModel> nodes = new ObservableCollection<FormDataNodeModel>();
        private bool isInitialized = false;

        private void OnNodesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && this.NodeAdded != null)
            {
                // Each added item is reported at NewStartingIndex plus its offset in NewItems.
                for (int i = 0; i < e.NewItems.Count; i++)
                    this.NodeAdded(this, new SilverTreeModelEventArgs(e.NewItems[i] as ISilverNodeModel, i + e.NewStartingIndex));
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && this.NodeRemoved != null)
            {
                // Removals are reported from the highest index down, e.g. start 2 with three items
                // reports indices 4, 3, 2 with OldItems[2], [1], [0].
                for (int i = e.OldStartingIndex + e.OldItems.Count - 1; i >= e.OldStartingIndex; i--)
                    this.NodeRemoved(this, new SilverTreeModelEventArgs(e.OldItems[i - e.OldStartingIndex] as ISilverNodeModel, i));
            }
            else if (this.NodeAdded != null && this.NodeRemoved != null)
            {
                // Any other action is reported as removing every current node from the end and
                // re-adding them all; this happens only when both handlers are attached.
                for (int i = this.nodes.Count - 1; i >= 0; i--)
                    this.NodeRemoved(this, new SilverTreeModelEventArgs(this.nodes[i], i));

                for (int i = 0; i < this.nodes.Count; i++)
                    this.NodeAdded(this, new SilverTreeModelEventArgs(this.nodes[i], i));
            }
        }

        public event SilverTreeModelEventHandler NodeAdded;
        public event SilverTreeModelEventHandler NodeRemoved;
        
        public ISilverNodeModel[] Nodes
        {
            get
            {
                // Returns a snapshot copy, so callers do not see later changes.
                return this.nodes.ToArray();
            }
        }

        public ISilverNodeModel ParentNode { get; set; }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            // Only the surface subscription is detached; the handler on the collection stays.
            if (this.surface != null) this.surface.PropertyChanged -= OnSurfacePropertyChanged;
        }
        #endregion
    }
}
