using System;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Timber;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Controls.General.Browser
{
    /// <summary>
    /// Folder tree for the pickers: a SilverTree whose root is a FolderNode, so the folders below
    /// are loaded by FolderModel as nodes open. The selected node gives SelectedNode and
    /// SelectedFolder; a new selection raises SelectionChanged and FolderChanged.
    /// </summary>
    public class FolderBrowser : UserControl
    {
        private readonly SilverTree tree;

        public FolderBrowser()
        {
            this.tree = new SilverTree();
            this.tree.SelectedNodeChanged += this.OnTreeSelectedNodeChanged;
            this.Content = this.tree;
        }

        #region Properties

        /// <summary>
        /// Session the folder queries run as; null uses the ambient context.
        /// </summary>
        public string SessionID { get; set; }

        /// <summary>
        /// Read by the next DisplayFolders call; the folder models drop hidden folders unless set.
        /// </summary>
        public bool ShowHidden { get; set; }

        /// <summary>
        /// Opens every folder node as soon as it is made.
        /// </summary>
        public bool AutoExpandNodes
        {
            get { return this.tree.AutoExpandNewNodes; }
            set { this.tree.AutoExpandNewNodes = value; }
        }

        /// <summary>
        /// The selected folder node; null when nothing or an element node is selected.
        /// </summary>
        public FolderNode SelectedNode
        {
            get { return this.tree.SelectedNode == null ? null : this.tree.SelectedNode.NodeData as FolderNode; }
        }

        /// <summary>
        /// The folder of the selected node, built from the node's id, label and path.
        /// </summary>
        public Folder SelectedFolder
        {
            get
            {
                FolderNode node = this.SelectedNode;
                if (node == null)
                    return null;
                return new Folder { FolderID = node.Model.FolderID, EntityName = node.Label, FullPath = node.FullPath };
            }
        }

        public event EventHandler SelectionChanged;
        public event EventHandler FolderChanged;

        #endregion

        #region DisplayFolders

        /// <summary>
        /// Shows the folders under rootFolderID (the root folders when null).
        /// </summary>
        public void DisplayFolders(string rootFolderID)
        {
            this.DisplayFolders(rootFolderID, false, false, false);
        }

        public void DisplayFolders(string rootFolderID, bool showCurrentFolderNode, bool showParentFolderNode, bool showRootFolderNode)
        {
            this.Show(new FolderNode(rootFolderID, null, (ElementType[])null, true, this.SessionID), showCurrentFolderNode, showParentFolderNode, showRootFolderNode);
        }

        /// <summary>
        /// Shows only the folders that hold configurations of the given element types.
        /// </summary>
        public void DisplayFolders(string rootFolderID, ElementType[] elementTypes, bool showCurrentFolderNode, bool showParentFolderNode, bool showRootFolderNode)
        {
            this.Show(new FolderNode(rootFolderID, null, elementTypes, true, this.SessionID), showCurrentFolderNode, showParentFolderNode, showRootFolderNode);
        }

        /// <summary>
        /// With allConfigurations the folder nodes also list the configurations they hold.
        /// </summary>
        public void DisplayFolders(string rootFolderID, bool allConfigurations, bool showCurrentFolderNode, bool showParentFolderNode, bool showRootFolderNode)
        {
            this.Show(new FolderNode(rootFolderID, null, allConfigurations, true, this.SessionID), showCurrentFolderNode, showParentFolderNode, showRootFolderNode);
        }

        /// <summary>
        /// Shows the given system folder and the folders under it.
        /// </summary>
        public void DisplayFolders(SystemFolder rootFolder)
        {
            this.Show(new FolderNode(rootFolder, null, null, true), false, false, false);
        }

        private void Show(FolderNode root, bool showCurrentFolderNode, bool showParentFolderNode, bool showRootFolderNode)
        {
            root.Model.ShowCurrentFolderNode = showCurrentFolderNode;
            root.Model.ShowParentFolderNode = showParentFolderNode;
            root.Model.ShowRootFolderNode = showRootFolderNode;
            root.Model.ShowHidden = this.ShowHidden;
            this.tree.RootModelNode = root;
        }

        #endregion

        private void OnTreeSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            if (this.SelectionChanged != null)
                this.SelectionChanged(this, EventArgs.Empty);
            if (this.FolderChanged != null)
                this.FolderChanged(this, EventArgs.Empty);
        }
    }
}
