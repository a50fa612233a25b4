/*
 * Builds the toolbox root nodes from an IToolboxLoader, choosing which kinds by categoryType, and
 * publishes every change through NodeAdded and NodeRemoved. Building runs off the UI thread, and
 * the node list is swapped through SilverDispatcher.Send. Initialize loads once until Reset clears
 * the flag. FieldAdded, FieldRemoved and SourceNameChanged update the nodes already built instead
 * of rebuilding them.
 */
namespace Welnotec.Designers.Reports.ToolBox
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DecisionsFramework.Design.Report.Service.Comunication;
    using DecisionsFramework.SL;

    using NorbeTix.UI;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Tree;
    using Welnotec.Designers.Reports.Controls;

    /// <summary>
    /// Tree model of the report toolbox's root: the report's data sources (with their fields), the
    /// elements of the designer tree for filters, and the calculated column types. With a category
    /// only that category's nodes are built; with none, all of them.
    /// </summary>
    public class ToolboxCategoryModel : ISilverTreeAsyncModel, ISilverTreeDynamicModel, IRefreshable
    {
        /// <summary>
        /// Null means all root kinds, not just one category.
        /// </summary>
        private readonly ReportingCategoryType? categoryType;
        private readonly string folderId;
        private readonly IToolboxLoader toolboxLoader;
        /// <summary>
        /// Passed to each new data source node built by the loader.
        /// </summary>
        private readonly bool expandDataSources;
        /// <summary>
        /// Changed only by ReplaceNodes, so every change to the list raises the matching node
        /// event.
        /// </summary>
        private readonly List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();
        /// <summary>
        /// Serializes rebuilds: a second RefreshRootNodes waits until the first has built its nodes
        /// and handed them to SilverDispatcher.Send.
        /// </summary>
        private readonly object refreshLock = new object();

        public ToolboxCategoryModel(ReportingCategoryType? categoryType, string folderId, IToolboxLoader toolboxLoader, bool expandDataSources)
        {
            this.categoryType = categoryType;
            this.folderId = folderId;
            this.toolboxLoader = toolboxLoader;
            this.expandDataSources = expandDataSources;
        }

        public ISilverNodeModel[] Nodes
        {
            // A new array each time, so callers cannot change the internal list.
            get { return this.nodes.ToArray(); }
        }

        public bool IsInitialized { get; private set; }

        public void Initialize()
        {
            // InitAsync runs on a separate thread, which leaves the caller free.
            SilverDispatcher.StartThread(this.InitAsync);
        }

        private void InitAsync()
        {
            if (this.IsInitialized)
                return;

            try
            {
                this.RefreshRootNodes();
                // The flag is set and Initialized is raised only after the nodes have been
                // swapped.
                SilverDispatcher.Send(() =>
                {
                    this.IsInitialized = true;
                    this.InvokeInitialized(EventArgs.Empty);
                });
            }
            catch (Exception e)
            {
                // Left uninitialized, so a later Initialize tries again.
                this.InvokeInitializeError(new SilverTreeAsyncModelErrorArgs(e));
            }
        }

        /// <summary>
        /// Rebuilds the root nodes from the loader (called off the UI thread); the nodes are
        /// swapped on the UI thread.
        /// </summary>
        public void RefreshRootNodes()
        {
            lock (this.refreshLock)
            {
                // The loader is queried outside Send. Only the swap itself goes through the
                // dispatcher.
                List<ISilverNodeModel> newNodes = this.BuildRootNodes();
                SilverDispatcher.Send(() => this.ReplaceNodes(newNodes));
            }
        }

        /// <summary>Rebuilds the root nodes; the new data source nodes load their fields when expanded.</summary>
        public void Refresh()
        {
            this.RefreshRootNodes();
        }

        public void ExpandTopLevels()
        {
            // Only nodes implementing IExpandable are expanded. Any other node is skipped.
            foreach (IExpandable node in this.nodes.OfType<IExpandable>())
                node.Expand();
        }

        /// <summary>
        /// Drops the loaded nodes and marks the model uninitialized, so the tree loads it again
        /// the next time it initializes it (after a data source was added or removed).
        /// </summary>
        public void Reset()
        {
            SilverDispatcher.Send(() =>
            {
                // Every current node is removed through ReplaceNodes, so NodeRemoved fires for
                // each one before the flag is cleared and InitAsync can load again.
                this.ReplaceNodes(new List<ISilverNodeModel>());
                this.IsInitialized = false;
            });
        }

        /// <summary>Reloads the data sources after one was added to or removed from the report.</summary>
        public void ResetDataSources()
        {
            // Runs on the reporting thread pool. An error is shown in a popup, and success needs
            // no further handling because RefreshRootNodes has already swapped the nodes.
            NorbeTix.UI.LocalServices.LocalServicesHelper.ReportingThreadPool.RunAsync(this.RefreshRootNodes, args =>
            {
                if (args.Error != null)
                    NorbeTix.UI.Controls.SilverErrorPopup.ShowErrorPopup(args.Error);
            });
        }

        public void FieldAdded(string dataSource, string fieldName)
        {
            this.ToggleField(dataSource, fieldName, true);
        }

        public void FieldRemoved(string dataSource, string fieldName)
        {
            this.ToggleField(dataSource, fieldName, false);
        }

        public void SourceNameChanged(string oldName, string newName)
        {
            // Labels are compared exactly, and every data source node carrying the old label is
            // renamed.
            foreach (DataSourceNode node in this.nodes.OfType<DataSourceNode>().Where(n => n.Label == oldName))
                node.SetLabel(newName);
        }

        private void ToggleField(string dataSource, string fieldName, bool isActive)
        {
            // Data source nodes are matched by label, but every calculated column root gets the
            // toggle whatever the data source.
            foreach (DataSourceNode node in this.nodes.OfType<DataSourceNode>().Where(n => n.Label == dataSource))
                node.ToggleFieldIsActive(fieldName, isActive);
            foreach (CalculatedColumnToolboxRootNode node in this.nodes.OfType<CalculatedColumnToolboxRootNode>())
                node.ToggleFieldIsActive(fieldName, isActive);
        }

        private List<ISilverNodeModel> BuildRootNodes()
        {
            var result = new List<ISilverNodeModel>();
            // Without a loader the toolbox stays empty.
            if (this.toolboxLoader == null)
                return result;

            // For example, with a null category the result is the data sources, then the filter
            // elements, then one CalculatedColumnToolboxRootNode. With DataSource only the first
            // group is built. A category value not tested below gives an empty list.
            if (this.categoryType == null || this.categoryType == ReportingCategoryType.DataSource)
            {
                // A null result from GetDataSources yields no nodes. element.IsUsed is passed
                // through to the node.
                foreach (ReportElementInfo element in this.toolboxLoader.GetDataSources() ?? new ReportElementInfo[0])
                    result.Add(this.toolboxLoader.BuildDataSourceNode(element, element.IsUsed, this.expandDataSources));
            }

            if (this.categoryType == null || this.categoryType == ReportingCategoryType.ReportFilter)
            {
                ReportDesignerFolderInfo tree = this.toolboxLoader.GetDesignerTree(this.folderId, ReportingCategoryType.ReportFilter);
                // A missing tree, or a tree without elements, adds no filter nodes.
                if (tree != null && tree.Elements != null)
                {
                    foreach (ReportElementInfo element in tree.Elements)
                        result.Add(this.toolboxLoader.BuildReportElementNode(element));
                }
            }

            // Without a category the calculated columns sit under one root node. With the
            // CalculatedColumn category the loader's nodes are added flat at the top level.
            if (this.categoryType == null)
                result.Add(new CalculatedColumnToolboxRootNode(this.toolboxLoader));
            else if (this.categoryType == ReportingCategoryType.CalculatedColumn)
                result.AddRange(this.toolboxLoader.GetCalculatedColumns());

            return result;
        }

        private void ReplaceNodes(List<ISilverNodeModel> newNodes)
        {
            // Removal runs from the end, so each reported index is the node's position at removal:
            // with three nodes, indices 2, 1 and 0 are reported in that order.
            for (int i = this.nodes.Count - 1; i >= 0; i--)
            {
                ISilverNodeModel node = this.nodes[i];
                this.nodes.RemoveAt(i);
                this.InvokeNodeRemoved(new SilverTreeModelEventArgs(node, i));
            }

            foreach (ISilverNodeModel node in newNodes)
            {
                this.nodes.Add(node);
                // Each added node is reported at its appended position, Count - 1.
                this.InvokeNodeAdded(new SilverTreeModelEventArgs(node, this.nodes.Count - 1));
            }
        }

        public event EventHandler Initialized;

        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        public event SilverTreeModelEventHandler NodeAdded;

        public event SilverTreeModelEventHandler NodeRemoved;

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
    }
}
