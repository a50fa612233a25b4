/*
 * Hosts the chart-source tree inside the lookup's drop-down. It builds the root model from the
 * owning ChartSourceLookup's folder, mode and favorites settings. Each valid tree selection writes
 * the report id, name and series into the dialog and into the owner, and a click on such a node or
 * Escape closes the owner. After the tree loads, the node for the owner's current report is
 * selected and scrolled into view. ChartSourceTreeModel is the plain list of nodes used at every
 * level of the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Report.SubcalcFields;

namespace Welnotec.Components.Page.Charts
{
    public class ChartSourceSelectionDialog :
        ContentControl
    {
        ChartSourceLookup owner;
        public ChartSourceLookup Owner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }

        string selectedReportId;
        public string SelectedReportId
        {
            get { return this.selectedReportId; }
            protected set { this.selectedReportId = value; }
        }

        string selectedReportName;
        public string SelectedReportName
        {
            get { return this.selectedReportName; }
            protected set { this.selectedReportName = value; }
        }

        SubCalcFieldDefinition[] series;
        public SubCalcFieldDefinition[] Series
        {
            get { return this.series; }
            protected set { this.series = value; }
        }

        SilverTree tree;
        ChartSourceRootNodeModel rootNodeModel;

        internal ChartSourceRootNodeModel RootNodeModel
        {
            get { return this.rootNodeModel; }
            private set { this.rootNodeModel = value; }
        }

        /// <summary>
        /// Detaches handlers from the previous tree part before wiring the new one.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (this.tree != null)
                ResetTree();
            
            this.tree = (SilverTree)this.GetTemplateChild("PART_Tree");
            
            if (this.tree != null)
                InitializeTree();
        }


        /// <summary>
        /// The initial selection must wait until both the data and the visual tree are ready. When
        /// the data is already loaded, it waits only for Loaded. Otherwise it waits for Initialized
        /// first and then for Loaded.
        /// </summary>
        void InitializeTree()
        {
            EnsureModel();

            if (RootNodeModel.Model.IsInitialized)
                this.tree.Loaded += OnTreeLoaded;
            else
                RootNodeModel.Model.Initialized += OnRootTreeModelInitialized;

            this.tree.RootModelNode = RootNodeModel;

            this.tree.SelectedNodeChanged += OnTreeSelectionChanged;
            this.tree.DoubleClicked += OnTreeDoubleClick;
            this.tree.NodeClicked += OnTreeNodeClicked;
            this.tree.KeyUp += OnTreeKeyUp;

            this.tree.ExpandAll();
        }

        /// <summary>
        /// Needs Owner to be set. Settings are copied only once, so later changes on the owner
        /// apply only after the owner's Reset drops this dialog.
        /// </summary>
        internal void EnsureModel()
        {
            if (this.RootNodeModel == null)
            {
                this.RootNodeModel = new ChartSourceRootNodeModel
                {
                    DefaultFolderId = this.Owner.DefaultFolderId,
                    CurrentFolderId = this.Owner.FolderId,
                    IncludeFavorites = this.Owner.ShowFavorites,
                    Mode = this.Owner.Mode
                };
            }
        }
        void OnRootTreeModelInitialized(object sender, EventArgs e)
        {
            this.tree.Loaded += OnTreeLoaded;
        }

        /// <summary>
        /// One-shot handler: it unsubscribes first, then selects and reveals the current report's
        /// node if one is found.
        /// </summary>
        void OnTreeLoaded(object sender, RoutedEventArgs e)
        {
            this.tree.Loaded -= OnTreeLoaded;
            this.tree.SelectedNode = this.tree.FindNode(IsCurrentNode);
            if (this.tree.SelectedNode != null)
                this.tree.ScrollNodeIntoView(this.tree.SelectedNode);
        }

        /// <summary>
        /// Reselects the current report on reopen. It does nothing without a name, a root model, a
        /// loaded model or a tree.
        /// </summary>
        internal void EnsureSelection()
        {
            if (string.IsNullOrWhiteSpace(this.Owner.SelectedReportName))
                return;
            if (this.RootNodeModel == null)
                return;
            if (!this.RootNodeModel.Model.IsInitialized)
                return;
            if (this.tree == null)
                return;

            this.tree.SelectedNode = this.tree.FindNode(IsCurrentNode);
        }

        /// <summary>
        /// Matches by the owner's SelectedReportId. Children of a node labelled "Favorites" are
        /// never matched, so the selection lands on the entry in the regular folder.
        /// </summary>
        bool IsCurrentNode(ISilverNodeModel node)
        {
            if (node.ParentNode != null && node.ParentNode.Label == "Favorites")
                return false;

            ChartSourceNodeModel model = node as ChartSourceNodeModel;

            if (model != null)
                return model.ReportId == this.Owner.SelectedReportId;

            return false;
        }

        internal void ResetTree()
        {
            this.tree.DoubleClicked -= OnTreeDoubleClick;
            this.tree.NodeClicked -= OnTreeNodeClicked;
            this.tree.KeyUp -= OnTreeKeyUp;
            this.tree.SelectedNodeChanged -= OnTreeSelectionChanged;
            this.tree.RootModelNode = null;
        }

        /// <summary>
        /// Only selections accepted by IsAValidNodeSelected are recorded. Writing the owner's name
        /// goes through its setter, so the text box shows the name without starting a search.
        /// </summary>
        void OnTreeSelectionChanged(object sender, SilverTreeNodeEventArgs args)
        {
            if (!IsAValidNodeSelected(this.tree))
                return;

            if (args.NodeModel == null)
                return;

            ChartSourceNodeModel model = (ChartSourceNodeModel)args.NodeModel;
            this.SelectedReportId = model.ReportId;
            this.Owner.Series = this.Series = model.Data.Series;
            this.Owner.SelectedReportName = this.SelectedReportName = model.Label;
        }

        void OnTreeKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Handled)
                return;

            if (e.Key == Key.Escape)
            {
                IClosable closable = this.Owner;
                if (closable != null)
                    closable.Close();
            }
        }

        /// <summary>
        /// A double-click on a node that cannot be chosen toggles its expansion.
        /// </summary>
        void OnTreeDoubleClick(object sender, EventArgs e)
        {
            if (!IsAValidNodeSelected(this.tree))
            {
                if (this.tree.SelectedNode != null)
                    this.tree.SelectedNode.Expanded = !this.tree.SelectedNode.Expanded;
                return;
            }
        }

        void OnTreeNodeClicked(object sender, SilverTreeNodeEventArgs args)
        {
            if (!IsAValidNodeSelected(this.tree))
                return;

            IClosable closable = this.Owner;
            if (closable != null)
                closable.Close();
        }

        /// <summary>
        /// A node is valid only when it is a chart source node, its child model (if async) has
        /// loaded, and its series array is non-empty. For example, a report node with Series null
        /// or of length 0 is only a folder for its subtotals.
        /// </summary>
        bool IsAValidNodeSelected(SilverTree tree)
        {
            if (tree.SelectedNode == null)
                return false;

            if (tree.SelectedNode.NodeData == null)
                return false;

            ISilverNodeModel node = (ISilverNodeModel)tree.SelectedNode.NodeData;

            if (node == null)
                return false;

            if (!(node is ChartSourceNodeModel))
                return false;

            ChartSourceNodeModel model = (ChartSourceNodeModel)node;

            if (model.Children != null)
            {
                ISilverTreeAsyncModel async = model.Children as ISilverTreeAsyncModel;
                if (async != null && !async.IsInitialized)
                    return false;
            }

            if (model.Data == null)
                return false;

            return model.Data.Series != null && model.Data.Series.Length > 0;
        }
    }

    public class ChartSourceTreeModel :
        ISilverTreeModel
    {
        /// <summary>
        /// Returns a copy, so callers cannot change the list. Nodes are added only through AddNode
        /// or by subclasses that use the protected list.
        /// </summary>
        public ISilverNodeModel[] Nodes
        {
            get { return nodes.ToArray(); }
        }

        public void AddNode(ISilverNodeModel node)
        {
            this.nodes.Add(node);
        }

        protected List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();
    }
}
