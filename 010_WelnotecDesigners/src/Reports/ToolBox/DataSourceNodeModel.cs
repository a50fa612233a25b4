#region using directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Welnotec.Designers.Reports.Controls;

using NorbeTix.UI.Tree;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI;

using DecisionsFramework.SL;

#endregion

namespace Welnotec.Designers.Reports.ToolBox
{
    /// <summary>
    /// Tree model for one data source's fields. A non-expandable source starts with no children and
    /// reports itself initialized at construction, while an expandable one loads its fields on a
    /// background thread once Initialize is called.
    /// </summary>
    public class DataSourceNodeModel : NorbeTix.UI.Tree.ISilverTreeAsyncModel, IRefreshable
    {
        #region Member Variables

        private IToolboxLoader toolbarLoader = null;
        private readonly List<ISilverNodeModel> nodes = null;
        private string registrationId = null;
        private bool isExpandable = false;

        #endregion



        #region Constructors

        public DataSourceNodeModel(IToolboxLoader toolbarLoader, string registrationId, bool isExpandable)
        {
            this.toolbarLoader = toolbarLoader;
            this.registrationId = registrationId;
            this.nodes = new List<ISilverNodeModel>();
            this.isExpandable = isExpandable;

            // If this isn't expandable, then we already have all the children!
            if (!this.isExpandable)
            {
                // Initialized is raised through the dispatcher, so listeners that attach right
                // after construction still see it, and it fires on the UI thread.
                SilverDispatcher.Send(() =>
                {
                    this.IsInitialized = true;
                    this.InvokeInitialized(EventArgs.Empty);
                });
            }
        }

        #endregion



        #region Public Properties

        public ISilverNodeModel[] Nodes
        {
            // Returns a copy, so callers can enumerate it while RefreshFields changes the list
            // underneath.
            get { return this.nodes.ToArray(); }
        }

        #endregion



        #region Public Methods


        public void Initialize()
        {
            // Start up a thread to initialize the data asynchronously.
            if (this.isExpandable)
            {
                SilverDispatcher.StartThread(this.InitAsync);
            }
        }


        /// <summary>
        /// Runs off the UI thread. The IsInitialized check keeps a second Initialize call from
        /// loading the fields twice once the first load has finished.
        /// </summary>
        private void InitAsync()
        {
            // If we're already done loading, then don't load the same data twice.
            if (this.IsInitialized)
            {
                return;
            }

            try
            {


                // The normal "don't have the same logic in code a bunch of times" doesn't apply if I know that this won't
                // be updated often enough for this to be a problem.
                if (isExpandable)
                    lock (this.nodes)
                        RefreshFields();

                // IsInitialized is only set after the fields have loaded, so a failed load leaves
                // the node uninitialized and Refresh stays a no-op.
                SilverDispatcher.Send(() =>
                {
                    this.IsInitialized = true;
                    this.InvokeInitialized(EventArgs.Empty);
                });
            }
            catch (Exception exc)
            {
                // The error event fires on the background thread, not through the dispatcher, so
                // handlers must marshal any UI work themselves.
                this.InvokeInitializeError(new SilverTreeAsyncModelErrorArgs(exc));
            }
        }


        /// <summary>
        /// Refreshes the data.  If the data is not expandable, this will do nothing.
        /// </summary>
        public void Refresh()
        {
            // If this is the first time we've called refresh, we can just ignore it.  We can wait for the
            // initialization thread to start up, and get the lastest data then.
            if (!this.IsInitialized)
            {
                return;
            }

            // If this is an expandable node, we'll refresh its fields.
            if (this.isExpandable)
                lock (this.nodes)
                    RefreshFields();
        }

        /// <summary>
        /// Clears every child and then reloads from the loader. Each removal is reported with the
        /// index the node had before it was taken out.
        /// </summary>
        private void RefreshFields()
        {
            // Create a new list of all the nodes that we want to remove.
            List<ISilverNodeModel> fieldsToRemove = new List<ISilverNodeModel>();
            // The removals work from a snapshot, because removing from the list while enumerating
            // it would throw.
            foreach (ISilverNodeModel node in nodes)
            {
                fieldsToRemove.Add(node);
            }

            // Remove all the fields from the node list.
            foreach (ISilverNodeModel fieldToRemove in fieldsToRemove)
            {
                // The index is read before Remove. After Remove it would be -1.
                this.InvokeNodeRemoved(new SilverTreeModelEventArgs(fieldToRemove, this.nodes.IndexOf(fieldToRemove)));
                this.nodes.Remove(fieldToRemove);
            }


            // With no loader, refreshing leaves the node with no children at all.
            if (this.toolbarLoader != null)
            {
                // Get a new list of fields, and add it.
                foreach (ReportColumnToolboxNode toolboxNode in this.toolbarLoader.GetDataSourceFields(this.registrationId))
                {
                    this.nodes.Add(toolboxNode);
                    // The index is Count - 1 after the Add, so the third field is reported at
                    // index 2.
                    this.InvokeNodeAdded(new SilverTreeModelEventArgs(toolboxNode, this.nodes.Count - 1));
                }
            }
        }
        #endregion



        #region Events

        public event EventHandler Initialized;
        [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        public event SilverTreeModelEventHandler NodeAdded;
        public event SilverTreeModelEventHandler NodeRemoved;

        #endregion

        #region Invoke Methods

        private void InvokeInitialized(EventArgs e)
        {
            if (this.Initialized != null)
                this.Initialized(this, e);
        }

        private void InvokeInitializeError(SilverTreeAsyncModelErrorArgs e)
        {
            if (this.InitializeError != null)
                this.InitializeError(this, e);
        }

        private void InvokeNodeAdded(SilverTreeModelEventArgs args)
        {
            if (this.NodeAdded != null)
                this.NodeAdded(this, args);
        }

        private void InvokeNodeRemoved(SilverTreeModelEventArgs args)
        {
            if (this.NodeRemoved != null)
                this.NodeRemoved(this, args);
        }

        #endregion



        #region SilverTreeAsyncModelBaseRewrite Implementation

        private bool isInitialized;
        public bool IsInitialized
        {
            get { return this.isInitialized; }
            private set { this.isInitialized = value; }
        }

        #endregion


    }
}
