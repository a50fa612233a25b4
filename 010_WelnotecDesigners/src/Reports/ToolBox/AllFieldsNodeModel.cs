/*
 * Holds the flat list of field nodes that an IToolboxLoader supplies and reports changes to it
 * through NodeAdded and NodeRemoved. Initialize runs the first Refresh on a thread started through
 * SilverDispatcher. It then uses SilverDispatcher.Send to set IsInitialized and raise Initialized,
 * or raises InitializeError if the refresh throws. Refresh can also be called on its own, and each
 * call replaces all nodes with the loader's current fields.
 */
using DecisionsFramework.ServiceLayer;
using NorbeTix.UI.Tree;
using DecisionsFramework.SL;
using System.Collections.Generic;
using System;
using DecisionsFramework.Design.Properties;
using System.Linq;
using Welnotec.Designers.Reports.Controls;

namespace Welnotec.Designers.Reports.ToolBox
{
    /// <summary>
    /// Node model which represents all of the fields in a flow.
    /// </summary>
    public class AllFieldsNodeModel : ISilverTreeAsyncModel, ISilverTreeDynamicModel, IRefreshable
    {
        private IToolboxLoader toolbarLoader;
        private readonly List<ISilverNodeModel> nodes;

        /// <summary>
        /// Initializes a new instance of the <see cref="AllFieldsNodeModel"/> class.
        /// </summary>
        public AllFieldsNodeModel(IToolboxLoader toolbarLoader)
        {
            this.toolbarLoader = toolbarLoader;
            this.nodes = new List<ISilverNodeModel>();
        }

        /// <summary>
        /// Gets the nodes contained within this model.
        /// </summary>
        public ISilverNodeModel[] Nodes
        {
            // Returns a copy, so callers get a snapshot and cannot change the internal list.
            get { return this.nodes.ToArray(); }
        }

        /// <summary>
        /// Initializes this model and then fires an Initialized event when complete.
        /// </summary>
        public void Initialize()
        {
            SilverDispatcher.StartThread(this.InitAsync);
        }

        /// <summary>
        /// Called after initialization is called, usually after the UI is fully created.
        /// </summary>
        private void InitAsync()
        {
            // Once an earlier initialization has finished, further calls return without refreshing
            // again.
            if (this.IsInitialized)
                return;

            try
            {
                this.Refresh();

                // The flag is set and Initialized is raised through SilverDispatcher.Send rather
                // than on the worker thread, and only after Refresh has filled the list.
                SilverDispatcher.Send(delegate
                {
                    this.IsInitialized = true;
                    this.InvokeInitialized(EventArgs.Empty);
                });
            }
            catch (Exception exception)
            {
                // Exceptions from Refresh are reported on the worker thread, and IsInitialized
                // stays false.
                this.InvokeInitializeError(new SilverTreeAsyncModelErrorArgs(exception));
            }
        }

        /// <summary>
        /// Refreshes the tree.
        /// </summary>
        public void Refresh()
        {
            this.RefreshFields();
        }

        #region Refresh activities

        /// <summary>
        /// Refreshes the fields.
        /// </summary>
        private void RefreshFields()
        {
            List<ISilverNodeModel> existingModels = new List<ISilverNodeModel>();
            // A copy is iterated because removing items from the list being enumerated would
            // throw.
            foreach (ISilverNodeModel item in this.nodes)
            {
                existingModels.Add(item);
            }

            // First remove any existing nodes.
            foreach (ISilverNodeModel node in existingModels)
            {
                // The reported index is taken before the removal. Since nodes are removed from the
                // front, three nodes give NodeRemoved with index 0 each time.
                this.InvokeNodeRemoved(new SilverTreeModelEventArgs(node, this.nodes.IndexOf(node)));
                this.nodes.Remove(node);
            }

            // With no loader, the list is simply left empty after the removals.
            if (this.toolbarLoader != null)
            {
                // The foreach casts each field to ReportColumnToolboxNode, so any other type
                // throws InvalidCastException, which InitAsync reports through InitializeError.
                foreach (ReportColumnToolboxNode item in this.toolbarLoader.GetAllFields())
                {
                    this.nodes.Add(item);
                    // Each added node's index is its new position, counting 0, 1, 2 and so on.
                    this.InvokeNodeAdded(new SilverTreeModelEventArgs(item, this.nodes.Count - 1));
                }
            }
        }

        #endregion

        #region Events

        public event EventHandler Initialized;
        private void InvokeInitialized(EventArgs e)
        {
            if (this.Initialized != null)
                this.Initialized(this, e);
        }

        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;
        private void InvokeInitializeError(SilverTreeAsyncModelErrorArgs e)
        {
            if (this.InitializeError != null)
                this.InitializeError(this, e);
        }

        public event SilverTreeModelEventHandler NodeAdded;
        private void InvokeNodeAdded(SilverTreeModelEventArgs args)
        {
            if (this.NodeAdded != null)
                this.NodeAdded(this, args);
        }

        public event SilverTreeModelEventHandler NodeRemoved;
        private void InvokeNodeRemoved(SilverTreeModelEventArgs args)
        {
            if (this.NodeRemoved != null)
                this.NodeRemoved(this, args);
        }

        public bool IsInitialized { get; private set; }
        #endregion
    }
}
