using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.LocalServices;
using Welnotec.Host.LocalServices;
using Welnotec.Host.Models;
using Welnotec.Host.NavigationData;

namespace Welnotec.Host.Views
{
    /// <summary>
    /// A folder tree of the left panel (all folders, recent or favorite ones), rooted at a
    /// navigation item. Clicking a folder opens it; the folder the portal moves to is selected.
    /// </summary>
    public class LeftTreeView : UserControl
    {
        private readonly SilverTree tree = new SilverTree();
        private NavigationItem rootItem;
        private LeftNodeModel rootNodeModel;

        public LeftTreeView()
        {
            this.Content = this.tree;
            this.tree.NodeClicked += this.OnNodeClicked;
            NotificationBusUtils.AddListener<NavigationCompletedMessage>(this, KnownNotificationBuses.NavigationNotificationBus,
                this.OnNavigationCompleted, MessageThreadOption.MainDispatcher);
        }

        public IFrontendController Controller { get; set; }

        /// <summary>
        /// The item whose children are the tree's top nodes; the tree loads them off the UI
        /// thread.
        /// </summary>
        public NavigationItem TreeRootNavigationItem
        {
            get { return this.rootItem; }
            set
            {
                this.rootItem = value;
                this.rootNodeModel = value == null ? null : new LeftNodeModel(value);
                this.tree.RootModelNode = this.rootNodeModel;
                if (this.rootNodeModel != null)
                    this.rootNodeModel.Model.Initialize();
            }
        }

        /// <summary>
        /// True when the folder's node has been loaded into this tree.
        /// </summary>
        public bool IsFolderNodeModelLoaded(string folderId)
        {
            return this.rootNodeModel != null && this.rootNodeModel.FindNode(n => n.NavigationItem.FolderId == folderId) != null;
        }

        /// <summary>
        /// Loads the top nodes again (recent folders change with every move) and selects the
        /// current folder.
        /// </summary>
        public void ReloadAndSelect()
        {
            if (this.rootNodeModel == null)
                return;
            this.rootItem.IsInitialized = false;
            SilverDispatcher.StartThread(() =>
            {
                this.rootNodeModel.Model.RefreshNodes(true);
                SilverDispatcher.Send(() => this.SelectFolder(NavigateToFolder.CurrentFolderId));
            });
        }

        private void OnNavigationCompleted(NavigationCompletedMessage message)
        {
            if (!message.ShowInWindow)
                this.SelectFolder(message.FolderId);
        }

        private void SelectFolder(string folderId)
        {
            if (string.IsNullOrEmpty(folderId))
                return;
            SilverNode node = this.tree.FindNode(model => model is LeftNodeModel && ((LeftNodeModel)model).NavigationItem.FolderId == folderId);
            if (node != null && node != this.tree.SelectedNode)
            {
                this.tree.SelectedNode = node;
                this.tree.ScrollNodeIntoView(node);
            }
        }

        private void OnNodeClicked(object sender, SilverTreeNodeEventArgs e)
        {
            LeftNodeModel nodeModel = e.NodeModel as LeftNodeModel;
            if (nodeModel == null)
                return;
            NavigationItem item = nodeModel.NavigationItem;
            if (item.CustomNavigation && this.Controller != null)
                this.Controller.CustomNavigateTo(item);
            else if (item.IsEntity)
                NavigateToFolder.OpenFolder(item.FolderId, new DataPair[0]);
        }
    }
}
