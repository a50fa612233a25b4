using NorbeTix.UI.Tree;
using DecisionsFramework;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Folder report node model.
    /// </summary>
    public class FolderReportNodeModel : SilverNodeModelBase<FolderReportTreeModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FolderReportNodeModel"/> class.
        /// </summary>
        public FolderReportNodeModel(ConfigurationData configuration)
            : base(new FolderReportTreeModel())
        {
            // The new folder tree model gets the same configuration as the root, so its loads use
            // the same filters.
            Model.Configuration = configuration;
        }

        /// <summary>
        /// Gets or sets the folder id
        /// </summary>
        public string FolderId
        {
            get
            {
                return Model.FolderId;
            }
            set
            {
                Model.FolderId = value;
            }
        }

        /// <summary>
        /// Gets or sets the folder name
        /// </summary>
        public string FolderName
        {
            get
            {
                return this.Label;
            }
            set
            {
                // The folder name is stored only as the node label; it has no separate field.
                Label = value;
            }
        }

    }
}
