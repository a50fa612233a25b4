using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using Welnotec.Host.LocalServices;
using Welnotec.Host.Models;
using Welnotec.Host.NavigationData;
using Welnotec.Core;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Utilities.Messaging;

namespace Welnotec.Host.Views
{
	/// <summary>
	/// Welnotec control that lists recently viewed folders.
	/// </summary>
	public partial class RecentFoldersView : UserControl
	{
		private IFrontendController controller = null;
		private LeftNodeModel rootNodeModel = null;

		/// <summary>
		/// Parameterless constructor.
		/// </summary>
		public RecentFoldersView()
		{
			InitializeComponent();
			recentFoldersTree.NodeClicked += OnFolderNodeClicked;
			NotificationBusUtils.AddListener<NavigationCompletedMessage>(this, KnownNotificationBuses.NavigationNotificationBus,
				OnNavigationCompleted, MessageThreadOption.MainDispatcher);
		}

		/// <summary>
		/// The controller that is driving the actions/heirarchy of this control.
		/// </summary>
		public IFrontendController Controller
		{
			get { return controller; }
			set { controller = value; }
		}

		#region Public Methods

		/// <summary>
		/// Refreshes the list of recent folders in a background thread.
		/// </summary>
		public void Refresh()
		{
			if (Controller == null) return; // This control is not supposed to be viewable without a controller

			// Clearing the selection first means the next click on any entry only selects it
			// rather than navigating.
			recentFoldersTree.SelectedNode = null;
			SilverDispatcher.StartThread(ShowRecentFolders);
		}

		#endregion

		#region UI Events

		private void OnFolderNodeClicked(object sender, NorbeTix.UI.Controls.Timber.SilverTreeNodeEventArgs e)
		{
			// Only a click on the entry that is already selected acts; the first click just
			// selects it, so navigation never starts from a plain selection change.
			if (e.Node == recentFoldersTree.SelectedNode)
			{
				LeftNodeModel nodeModel = e.NodeModel as LeftNodeModel;
				if (nodeModel != null)
					SelectNodeByModel(nodeModel);
			}
		}

		#endregion

		#region Private Methods

		private void SelectNodeByModel(LeftNodeModel nodeModel)
		{
			NavigationItem navigationItem = nodeModel.NavigationItem;

            // Custom navigation takes precedence over opening the item as a folder.
            if (navigationItem.CustomNavigation)
                ((App)SilverApplication.Current).FrontendController.CustomNavigateTo(navigationItem);
			else if (navigationItem.IsEntity)
			{
				nodeModel.Refresh();
                NavigateToFolder.OpenFolder(navigationItem.FolderId, new DataPair[0]);
			}
			// When no item, just send the user back to their home folder
			else
			{
				// With no home folder stored, the user is sent to the root folder instead.
				string id = NavigationItemStorage.HomeFolderId;
				if (id != null)
                    NavigateToFolder.OpenFolder(id, new DataPair[0]);
				else
                    NavigateToFolder.OpenFolder(NavigationItemStorage.Root.FolderId, new DataPair[0]);	// Send to root
			}
		}

		private void ShowRecentFolders()
		{
			// The first call builds the root model once and hands it to the tree on the
			// dispatcher, since this method runs on a background thread; later calls reuse that
			// same root.
			if (rootNodeModel == null)
			{
				rootNodeModel = new LeftNodeModel(new NavigationItem("RecentRoot", NavigationItemStorage.LoadRecent, "recentRoot")
				{
					DoNotSortChildren = true
				});

				rootNodeModel.Model.Initialize();
				SilverDispatcher.Send(delegate
				{
					recentFoldersTree.RootModelNode = rootNodeModel;
				});
			}
			// Have to update & reload the tree
			else
			{
				// Clearing IsInitialized before RefreshNodes(true) makes the root fetch its
				// children again through LoadRecent instead of reusing the list it already loaded.
				rootNodeModel.NavigationItem.IsInitialized = false;
				rootNodeModel.Model.RefreshNodes(true);
			}
		}

		private void OnNavigationCompleted(NavigationCompletedMessage message)
		{
			// A collapsed panel skips the reload after navigation; Refresh still reloads it on
			// request.
			if (Visibility == Visibility.Collapsed) return;

			SilverDispatcher.StartThread(ShowRecentFolders);
		}

		#endregion
	}
}
