using NorbeTix.UI;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Children of a folder node of the report tree: the reports of FolderId, or of all folders
    /// when FolderId is null. Loaded when the node is expanded, with the root's configuration.
    /// </summary>
    public class FolderReportTreeModel : ReportRootTreeModel
    {
        public string FolderId { get; set; }

        protected override void Load()
        {
            IsBusy = true;
            this.treeModel = SilverServices.ReportViewService.GetReportsForTree(SilverServices.Context,
                                                                 this.Configuration.DefaultReportId,
                                                                 this.Configuration.DefaultFolderId,
                                                                 this.Configuration.CurrentFolderId,
                                                                 false,
                                                                 false,
                                                                 this.Configuration.IncludeSnapshots,
                                                                 this.Configuration.From, this.Configuration.To, FolderId);
        }

        /// <summary>
        /// Only the reports are added; a folder node holds no further "all folders" node.
        /// </summary>
        protected override void FillTree()
        {
            foreach (ReportForTree reportForTree in this.treeModel ?? new ReportForTree[0])
                AddNode(new ReportNodeModel(reportForTree, Configuration.ShowIcons));

            this.IsInitialized = true;
        }
    }
}
