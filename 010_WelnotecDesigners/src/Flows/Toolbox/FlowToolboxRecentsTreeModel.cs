/*
 * Supplies a flat toolbox tree of the flow steps the current user recently picked, loaded off the
 * calling thread. Initialize starts a single load, and InitializeAsync fetches recent element
 * registrations, sorts them by name and appends one step node per new step id to an observable
 * collection under a lock. Every Add or Remove on that collection is relayed to tree listeners
 * through NodeAdded and NodeRemoved, and removed nodes are disposed. Refresh reruns the same load
 * once a load has succeeded, adding only steps not already listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services;
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Flow.CoreSteps.Link;
using DecisionsFramework.ServiceLayer.Actions.Folder;
using NorbeTix.UI.Logging;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.SearchFilters;

namespace Welnotec.Designers.Flows.Toolbox
{

    /// <summary>
    /// Tree model for generic tool box tree control.
    /// </summary>
    public sealed class FlowToolboxRecentsTreeModel : ISilverTreeAsyncModel, ISilverTreeDynamicModel
    {

        private string flowSessionId;

        public FlowToolboxRecentsTreeModel(string flowSessionId)
        {
            this.flowSessionId = flowSessionId;

            // Subscribing here means every later change to nodes, including the first load,
            // reaches NodeAdded and NodeRemoved.
            nodes.CollectionChanged += this.OnNodesCollectionChanged;
        }

        /// <summary>
        /// Only Add and Remove are handled; any other change, such as Replace, Move or Reset,
        /// throws InvalidOperationException.
        /// </summary>
        void OnNodesCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems != null && this.NodeAdded != null)
                {
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        // Indices follow the collection's starting index: adding two items at
                        // NewStartingIndex 3 raises NodeAdded for positions 3 and 4, reading each
                        // node back from nodes rather than from NewItems.
                        int index = e.NewStartingIndex + i;
                        NodeAdded(this, new SilverTreeModelEventArgs(nodes[index], index));
                    }
                }
                return;
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null && this.NodeRemoved != null)
                {
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        ISilverNodeModel removeThisNode = e.OldItems[i] as ISilverNodeModel;
                        // Removed items that are not ISilverNodeModel are skipped, yet their
                        // position still counts toward the index of later items.
                        if (removeThisNode == null)
                        {
                            continue;
                        }
                        int index = e.OldStartingIndex + i;
                        NodeRemoved(this, new SilverTreeModelEventArgs(removeThisNode, index));
                        // Disposal happens after listeners have been told of the removal, and any
                        // exception from Dispose is swallowed so the remaining removals are still
                        // reported.
                        if (removeThisNode is IDisposable)
                        {
                            try
                            {
                                ((IDisposable)removeThisNode).Dispose();
                            }
                            catch
                            {
                                /* malformed dispose */
                            }
                        }
                    }
                }
                return;
            }
            throw new InvalidOperationException("Collection had an unsupported change.");
        }

        public event SilverTreeModelEventHandler NodeAdded;
        public event SilverTreeModelEventHandler NodeRemoved;

        public ISilverNodeModel[] Nodes
        {
            // Returns a copy, so callers do not enumerate the live collection that the loader
            // keeps adding to.
            get { return nodes.ToArray(); }
        }

        /// <summary>
        /// Start async initialization. This is a no-op if initialization has already been started.
        /// </summary>
        public void Initialize()
        {
            // initialized has three states: null means no load was started, false means a load
            // started but has not succeeded, and true means a load succeeded.
            if (this.initialized.HasValue)
            {
                return; /* already initialized or is in the process of initializing */
            }
            this.initialized = false;
            DecisionsFramework.SL.SilverDispatcher.StartThread(this.InitializeAsync);
        }

        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        /// <summary>
        /// Was this control initialized? This value is false until async initialization
        /// has completed.
        /// </summary>
        public bool IsInitialized
        {
            get { return this.initialized.GetValueOrDefault(); }
        }

        private void InitializeAsync()
        {
            try
            {
                // Asks the recent-picked service for ElementRegistration entities passing
                // FlowStepElementTypeFilter; a null reply becomes an empty list.
                List<EntityHeaderData> recentElements = new List<EntityHeaderData>(NorbeTix.UI.SilverServices.RecentPickedEntityService.GetMyRecentPickedEntities(
                    NorbeTix.UI.SilverServices.Context,
                    new[] { new EntityTypeInfo() { EntityTypeName = typeof(DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementRegistration).FullName } },
                    new[] { typeof(DecisionsFramework.ServiceLayer.Services.SearchFilters.FlowStepElementTypeFilter).FullName }
                ) ?? new DecisionsFramework.Data.ORMapper.EntityHeaderData[]{});

                if (recentElements.Count > 0)
                {
                    // Sorting covers only the current load, so on Refresh new steps are appended
                    // after existing nodes: with Beta listed, a later load of Alpha and Gamma adds
                    // them in that order at the end.
                    recentElements.Sort((a, b) => a.EntityName.CompareTo(b.EntityName));
                    for (int i = 0; i < recentElements.Count; i++)
                    {
                        var toolbox = new FlowStepToolboxInformation();
                        toolbox.StepId = recentElements[i].Id;
                        toolbox.Label = recentElements[i].EntityName;
                        toolbox.StepNode = new string[0];

                        // The lock keeps the duplicate check and the Add together, so overlapping
                        // loads from Initialize and Refresh cannot both add the same StepId.
                        lock (this.nodesLock)
                        {
                            if(this.nodes.Any(n => n is FlowToolboxStepNodeModel && ((FlowToolboxStepNodeModel)n).Information.StepId == toolbox.StepId))
                            {
                                continue; /* this toolbox item is already listed, so skip it */
                            }

                            this.nodes.Add(new FlowToolboxStepNodeModel(toolbox));
                        }
                    }
                }

                // Initialized fires only for the first successful load; a Refresh finds
                // initialized already true and raises nothing.
                if (this.initialized == null || this.initialized == false)
                {
                    this.initialized = true;
                    if (this.Initialized != null)
                    {
                        this.Initialized(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged and reported through InitializeError, and initialized keeps
                // its value, so a failed first load leaves IsInitialized false.
                e.LogWarning();
                if (this.InitializeError != null)
                {
                    this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(e));
                }
            }
        }

        private System.Nullable<bool> initialized = null;
        private readonly ObservableCollection<ISilverNodeModel> nodes = new ObservableCollection<ISilverNodeModel>();
        private readonly object nodesLock = new object();

        #region Refresh

        /// <summary>
        /// Does nothing until a load has succeeded; afterwards it starts another InitializeAsync
        /// through SilverDispatcher.StartThread without clearing existing nodes.
        /// </summary>
        internal void Refresh()
        {
            /* Pull in data again and show it. */
            if (this.initialized == true)
					DecisionsFramework.SL.SilverDispatcher.StartThread(this.InitializeAsync);
        }        

        #endregion

    }
}
