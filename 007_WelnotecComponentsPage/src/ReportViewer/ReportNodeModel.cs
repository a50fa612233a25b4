namespace Welnotec.Components.Page.ReportViewer
{
    #region Usings
    using System.Windows;
    using NorbeTix.UI.Themes;
    using NorbeTix.UI.Tree;
    using DecisionsFramework;
    using DecisionsFramework.Design.Report.Service.Comunication;
    #endregion

    /// <summary>
    /// Report node model.
    /// </summary>
    public class ReportNodeModel : ISilverNodeModel
    {
        #region Private Members

        /// <summary>
        /// Appended to Label; code that matches on Label, such as InternalRemoveChildren and the
        /// comparer, sees these suffixes.
        /// </summary>
        internal const string DefaultNodeSuffix = " [Default]";
        internal const string DefaultUserViewSuffix = " (User View)";
        private string imageUri;
        private bool hasIcons;

        /// <summary>
        /// Children tree.
        /// </summary>
        protected ReportTreeModel children = new ReportTreeModel();

        #endregion

        #region Initialize

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportNodeModel"/> class.
        /// </summary>
        public ReportNodeModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportNodeModel"/> class.
        /// </summary>
        /// <param name="reportForTree">Report for tree.</param>
        /// <param name="hasIcons">Has icons.</param>
        public ReportNodeModel(ReportForTree reportForTree, bool hasIcons)
        {
            Data = reportForTree;
            this.hasIcons = hasIcons;


            // With icons off, or for a node that is none of report, snapshot or favourite,
            // ImageURI stays null. A report flag wins over the snapshot and favourite flags.
            if (this.hasIcons)
            {
                if (reportForTree.IsReport)
                {
                    this.imageUri = ThemeManager.Instance.GetThemedImageByKey("IconDocument");
                }
                else if (reportForTree.IsSnapshot)
                {
                    this.imageUri = ThemeManager.Instance.GetThemedImageByKey("SCItemIcon");
                }
                else if (reportForTree.IsFavorite)
                {
                    this.imageUri = ThemeManager.Instance.GetThemedImageByKey("IconStar");
                }
            }
            // A null Children array is treated as empty. Children are built recursively with the
            // same icon setting.
            foreach (ReportForTree child in reportForTree.Children ?? new ReportForTree[0])
                AddChildren(child);
        }

        #endregion

        /// <summary>
        /// Gets or Sets the data.
        /// </summary>
        public ReportForTree Data { get; private set; }

        #region ISilverNodeModel Members

        /// <summary>
        /// Gets the style.
        /// </summary>
        public Style Style
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the leaf style.
        /// </summary>
        public Style LeafStyle
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the style theme key.
        /// </summary>
        public string StyleThemeKey
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the leaf style theme key.
        /// </summary>
        public string LeafStyleThemeKey
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the image URI.
        /// </summary>
        public string ImageURI
        {
            get
            {
                return this.imageUri;
            }
        }

        /// <summary>
        /// Gets the node icon style key.
        /// </summary>
        public string NodeIconStyleKey
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether ShowCheckBox.
        /// </summary>
        public bool ShowCheckBox
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        public string Id
        {
            get
            {
                return Data == null ? null : Data.Id;
            }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public string Label
        {
            get
            {
                string noteSuffix = null;

                if (Data != null)
                {
                    // Example: Name "Sales", default and user view, gives "Sales [Default] (User
                    // View)". With no Data the label is null.
                    noteSuffix = Data.Name;
                    if (this.Data.IsDefault)
                        noteSuffix += DefaultNodeSuffix;

                    if (this.Data.IsUserView)
                        noteSuffix += DefaultUserViewSuffix;
                }

                return noteSuffix;
            }
        }

        /// <summary>
        /// Gets the report id.
        /// </summary>
        public string ReportId
        {
            get
            {
                // A snapshot must have a ReportNodeModel parent; any other parent throws an
                // InvalidCastException. Data must not be null.
                return Data.IsSnapshot ? ((ReportNodeModel)ParentNode).Data.Id : Data.Id;
            }
        }

        /// <summary>
        /// Gets a value indicating whether UW node.
        /// </summary>
        public bool IsUserView
        {
            get
            {
                return this.Data.IsUserView;
            }
        }

        /// <summary>
        /// Gets or Sets the parent node.
        /// </summary>
        public ISilverNodeModel ParentNode { get; set; }

        /// <summary>
        /// Gets the children.
        /// </summary>
        public ISilverTreeModel Children
        {
            get
            {
                return this.children;
            }
        }
        #endregion

        /// <summary>
        /// Add children.
        /// </summary>
        /// <param name="reportForTree">The report for tree.</param>
        public void AddChildren(ReportForTree reportForTree)
        {
            ReportNodeModel item = new ReportNodeModel(reportForTree, this.hasIcons);
            item.ParentNode = this;
            // AddChildren goes through the public AddNode, while the Internal variants below use
            // InternalAddNode for runtime changes.
            this.children.AddNode(item);
        }

        internal void InternalAddChildren(ReportForTree reportForTree)
        {
            ReportNodeModel item = new ReportNodeModel(reportForTree, this.hasIcons);
            item.ParentNode = this;
            this.children.InternalAddNode(item);
        }

        internal void InternalRemoveChildren(string label)
        {
            int index = -1;
            for (int i = 0; i < this.children.Nodes.Length; i++)
            {
                if (this.children.Nodes[i].Label == label)
                {
                    index = i;
                    break;
                }
            }

            // A label not found leaves the children unchanged.
            if (index == -1)
                return;

            this.children.InternalRemoveNodeAt(index);
        }

        /// <summary>
        /// Gets a value indicating whether IsSelectable.
        /// </summary>
        public bool IsSelectable
        {
            get
            {
                return true;
            }
        }
    }
}
