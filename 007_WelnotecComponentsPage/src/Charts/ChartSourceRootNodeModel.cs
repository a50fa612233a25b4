using System.Collections.Generic;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Tree;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.Categories;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Report.SubcalcFields;

namespace Welnotec.Components.Page.Charts
{
    // Repeat of ChartSourceNodeModelComparer in ChartSourceRootTreeModel.cs, which compares Id and Label: that copy is built.
#if CHART_SOURCE_COMPARER_BY_LABEL
    /// <summary>
    /// Nodes count as equal by label alone, and a null never equals anything, not even another
    /// null.
    /// </summary>
    public class ChartSourceNodeModelComparer :
        IEqualityComparer<ChartSourceNodeModel>
    {
        public bool Equals(ChartSourceNodeModel x, ChartSourceNodeModel y)
        {
            if (x == null || y == null)
                return false;

            return x.Label == y.Label;
        }

        public int GetHashCode(ChartSourceNodeModel obj)
        {
            // A node with a null label throws here, so labels must be set before the nodes are
            // compared.
            return obj.Label.GetHashCode();
        }
    }
#endif

    public class ChartSourceRootNodeModel :
        SilverNodeModelBase<ChartSourceRootTreeModel>
    {
        public ChartSourceRootNodeModel() : base(new ChartSourceRootTreeModel())
        {
            // The tree model gets a back-reference to this node, presumably so it can read the
            // folder, favorites and mode settings set below when it loads.
            this.Model.NodeModel = this;
        }

        string defaultFolderId;
        public string DefaultFolderId
        {
            get { return this.defaultFolderId; }
            set { this.defaultFolderId = value; }
        }

        string currentFolderId;
        public string CurrentFolderId
        {
            get { return this.currentFolderId; }
            set { this.currentFolderId = value; }
        }

        bool includeFavorites;
        public bool IncludeFavorites
        {
            get { return this.includeFavorites; }
            set { this.includeFavorites = value; }
        }

        string selectedNodeLabel;
        public string SelectedNodeLabel
        {
            get { return this.selectedNodeLabel; }
            set { this.selectedNodeLabel = value; }
        }

        ChartDataSourceMode mode;
        public ChartDataSourceMode Mode
        {
            get { return mode; }
            set { this.mode = value; }
        }
    }
}
