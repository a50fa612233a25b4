/*
 * Shows the current folder's actions as an open, flat menu. After each navigation, and whenever
 * Refresh is called, it looks up the folder's navigation item and action headers, has the
 * controller turn them into menu items, and swaps a new menu into the host. Nothing is shown until
 * a controller is assigned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Troubleshooting;
using DecisionsFramework.ServiceLayer;
using Welnotec.Host.NavigationData;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Host.Views
{
	public partial class PortalActionsView : UserControl
	{
		#region Constructor

		public PortalActionsView()
		{
			this.InitializeComponent();
			// Clearing first leaves this instance with the single navigation listener added next.
			NotificationBusUtils.RemoveListeners(this);
			NotificationBusUtils.AddListener<NavigationCompletedMessage>(
				this,
				KnownNotificationBuses.NavigationNotificationBus,
				this.OnNavigationCompleted,
				MessageThreadOption.CurrentUIThread);
		}

		#endregion // Constructor

		#region Properties

		public IFrontendController Controller { get; set; }

		#endregion // Properties

		#region Public Methods

		/// <summary>
		/// Does nothing without a controller; otherwise rebuilds the menu for the controller's
		/// current folder, doing the lookup on a background thread.
		/// </summary>
		public void Refresh()
		{
			if (this.Controller == null) return;
			SilverDispatcher.StartThread<string>(this.ShowGlobalActions, this.Controller.CurrentFolderId);
		}

		#endregion // Public Methods

		#region Local Event Handlers

		private void OnNavigationCompleted(NavigationCompletedMessage message)
		{
			// A view of a portal left by a restart has no controller and shows nothing.
			if (this.Controller == null)
				return;
			this.ShowGlobalActions(message.FolderId);
		}

		#endregion // Local Event Handlers

		#region Local Methods

		/// <summary>
		/// Can be called on either thread: the lookup runs where it is called and the menu is built
		/// inside SilverDispatcher.Send. An unknown folder, or one with no action headers, returns
		/// early and keeps the menu already shown.
		/// </summary>
		private void ShowGlobalActions(string folderId)
		{
			NavigationItem itemData = NavigationItemStorage.GetNavigationItemById(folderId);
			ActionHeader[] itemActions = null;
			if (itemData != null)
				itemActions = itemData.GetActionHeaders();

            if (itemActions == null)
                return; // if this fails it could throw an error, if the menu is still showing errors

			SilverDispatcher.Send(() =>
				{
					List<ContextMenuItem> menu = this.Controller.GetFrontendActionsMenu(itemData, itemActions);

					ContextMenuView cmenu = new ContextMenuView(menu)
					{
						ContextMenuMaxHeight = double.PositiveInfinity,
						HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
						VerticalAlignment = System.Windows.VerticalAlignment.Top,
						HasTitle = false,
						MenuCorners = NorbeTix.UI.Controls.Corners.None,
						Margin = new System.Windows.Thickness(0),
						HasIcons = false,
						AutoCloseMenu = true,
						Background = null
					};

					// Swaps the menu's scroll bar style entry for the theme's flat tree scroll
					// viewer style; without a styles collection or that key, the default stays.
					StylesCollection styles = (StylesCollection)cmenu.GetValue(ThemeProperties.StylesProperty);
					if (styles != null)
                    {
						StyleInfo si = styles
							.Where(style => style.Key == "ScrollBarStyle")
							.FirstOrDefault();
                        if (si != null)
                        {
                            si.Value = ThemeManager.Instance.GetStyle("FlatTreeScrollViewer");
                        }
                    }
					// Assigning Child drops the previous menu, so only the newest one is hosted.
					this.portalMenuHost.Child = cmenu;
					cmenu.Show();
				});
		}

		#endregion // Local Methods
	}
}
