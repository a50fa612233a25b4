/*
 * Shows the user's favorite folders as a list, keeps it in step with navigation and with favorite
 * changes, and opens a folder when the user picks one. The constructor loads the list and
 * subscribes to navigation messages. Favorite-added and favorite-removed messages are subscribed
 * only if a favorites node exists at that moment, and either one reloads the whole list. A load
 * reads the favorites node on a background thread and then, on the UI thread, replaces the items,
 * reselects the current folder and decides whether the add button shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Host.LocalServices;
using Welnotec.Host.NavigationData;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Actions;
using DecisionsFramework.Utilities.Extensions;
using FavoriteEntityType = DecisionsFramework.ServiceLayer.Services.FavoriteReferenceType;

namespace Welnotec.Host.Views
{
	public partial class PinnedFoldersView : UserControl
	{
		public PinnedFoldersView()
		{
			this.InitializeComponent();
			// The list is filled asynchronously, so the handler attached next can already be in
			// place when the first selection is set; it ignores the current folder, so that
			// selection opens nothing.
			this.InitializeFavorites();
			this.pinnedList.SelectionChanged += this.OnPinnedListSelectionChanged;
			NotificationBusUtils.AddListener<NavigationCompletedMessage>(
				this,
				KnownNotificationBuses.NavigationNotificationBus,
				this.OnNavigationCompleted,
				MessageThreadOption.CurrentThread);
			// Favorites is checked only here: if it is null now, no favorite-change listeners are
			// added, and those messages never reload the list, even if favorites exist later.
			if (NavigationItemStorage.Favorites != null)
			{
				NotificationBusUtils.AddListener<FavoriteEntityAdded>(
					this,
					KnownNotificationBuses.FavoritesNotificationBus,
					this.OnFolderAddedToFavorites,
					MessageThreadOption.CurrentThread);
				NotificationBusUtils.AddListener<FavoriteEntityRemoved>(
					this,
					KnownNotificationBuses.FavoritesNotificationBus,
					this.OnFolderRemovedFromFavorites,
					MessageThreadOption.CurrentThread);
			}
			// Each getter builds a new command, so these two assignments are the instances the
			// list keeps for its add and show-more buttons.
			this.pinnedList.AddItemCommand = this.AddToFavoriteCommand;
			this.pinnedList.ShowMoreItemsCommand = this.ShowAllPinnedFoldersCommand;
		}

		#region Properties

		public Action ShowAllPinnedFoldersAction { get; set; }

		#endregion // Properties

		#region Public Methods

		/// <summary>
		/// Sets the show-more button's checked state to the given value; the selection in the list
		/// is left unchanged.
		/// </summary>
		public void ToggleMoreItemsSelection(bool selected)
		{
			if (selected)
			{
				this.pinnedList.IsMoreItemsButtonChecked = true;
			}
			else
			{
				this.pinnedList.IsMoreItemsButtonChecked = false;
			}
		}

		#endregion // Public Methods

		#region Local Event Handlers

		/// <summary>
		/// After each navigation, decides again whether the add button shows for the new folder,
		/// and selects that folder if it is pinned; otherwise FirstOrDefault yields null and the
		/// selection is cleared. The cast matches the List that InitializeFavorites assigns; before
		/// the first load ItemsSource is null and nothing is selected.
		/// </summary>
		private void OnNavigationCompleted(NavigationCompletedMessage message)
		{
			this.RefreshAddActionIndicator();
			List<NavigationItem> list = this.pinnedList.ItemsSource as List<NavigationItem>;
			if (list != null)
				this.pinnedList.SelectedItem = list.FirstOrDefault(
					item => item.FolderId == NavigateToFolder.CurrentFolderId);
		}

		/// <summary>
		/// A message with no entity, or for a favorite that is not a folder, leaves the list as it
		/// is; a folder favorite reloads the full list rather than inserting one item.
		/// </summary>
		private void OnFolderAddedToFavorites(FavoriteEntityAdded message)
		{
			if (message.Entity == null) return;
			if (message.Entity.TypeOfFavorite != FavoriteEntityType.Folder) return;
			this.InitializeFavorites();
		}

		/// <summary>
		/// Mirrors the added handler: a removed folder favorite reloads the whole list.
		/// </summary>
		private void OnFolderRemovedFromFavorites(FavoriteEntityRemoved message)
		{
			if (message.Entity == null) return;
			if (message.Entity.TypeOfFavorite != FavoriteEntityType.Folder) return;
			this.InitializeFavorites();
		}

		#endregion // Local Event Handlers

		#region Local Methods

		/// <summary>
		/// The add button shows only when the current folder's cached view data offers the
		/// AddToFavorites action, matched by its type's full name, and the folder is not yet a
		/// favorite. Example: the action is present and IsFavorite is false, so it shows; once
		/// IsFavorite is true it hides. Missing view data or no matching action also hides it.
		/// </summary>
		private void RefreshAddActionIndicator()
		{
			FolderViewData folderViewData = CachingService.Instance.GetFolderViewData(NavigateToFolder.CurrentFolderId);
			if (folderViewData != null)
			{
				ActionHeader addAction = (folderViewData.ActionHeaders ?? new ActionHeader[] { })
					.FirstOrDefault(action => action.Tp == typeof(AddToFavorites).FullName);
				if (addAction == null)
				{
					this.pinnedList.ShowAddItemButton = false;
				}
				else
				{
					this.pinnedList.ShowAddItemButton = !folderViewData.IsFavorite;
				}
			}
			else
			{
				this.pinnedList.ShowAddItemButton = false;
			}
		}

		/// <summary>
		/// Checks the same conditions as RefreshAddActionIndicator again when clicked, so a click
		/// after the folder became a favorite or lost the action does nothing.
		/// </summary>
		private ICommand AddToFavoriteCommand
		{
			get
			{
				return new DelegateCommand((obj) =>
				{
					FolderViewData folderViewData = CachingService.Instance.GetFolderViewData(NavigateToFolder.CurrentFolderId);
					if (folderViewData != null)
					{
						// Like RefreshAddActionIndicator, a null ActionHeaders is read as no actions.
						ActionHeader addAction = (folderViewData.ActionHeaders ?? new ActionHeader[] { })
							.FirstOrDefault(action => action.Tp == typeof(AddToFavorites).FullName);
						if (addAction != null && !folderViewData.IsFavorite)
							ActionHelper.ExecuteCommand(
								addAction,
								SilverServices.Context,
								typeof(Folder).FullName,
								NavigateToFolder.CurrentFolderId,
								NavigateToFolder.CurrentFolderId);
					}
				});
			}
		}

		/// <summary>
		/// Calls ShowAllPinnedFoldersAction, which the owner sets; if it is unset, a click does
		/// nothing.
		/// </summary>
		private ICommand ShowAllPinnedFoldersCommand
		{
			get
			{
				return new DelegateCommand((obj) =>
				{
					if (this.ShowAllPinnedFoldersAction != null)
						this.ShowAllPinnedFoldersAction();
				});
			}
		}

		/// <summary>
		/// Reads favorites off the UI thread and applies the result through SilverDispatcher.Send,
		/// so the list control is only touched on the UI thread.
		/// </summary>
		private void InitializeFavorites()
		{
			SilverDispatcher.StartThread(() =>
				{
					NavigationItem favorites = NavigationItemStorage.Favorites;
					if (favorites == null)
						return;
                    // Reset favorites to pick up changes made by other controls
                    favorites.IsInitialized = false;
					// Children are taken in reverse order and copied into a List, which lets
					// OnNavigationCompleted's cast to List succeed.
					List<NavigationItem> items = favorites.Children.Reverse().ToList();

					// Announces a change of the favorites folder on the folder bus, so its other
					// listeners refresh it as well.
					NotificationBusRepository.GetBus(KnownNotificationBuses.FolderNotificationBus)
						.Send(new FolderChangedMessage(NavigationItemStorage.Favorites.FolderId));
					SilverDispatcher.Send(() =>
						{
							this.pinnedList.ItemsSource = items;
							// Setting SelectedItem raises SelectionChanged; it is matched to the
							// folder already current, which the handler does not open again.
							this.pinnedList.SelectedItem = items
								.FirstOrDefault(item => item.FolderId == NavigateToFolder.CurrentFolderId);
							// Runs after the new items are in place, so the button reflects the
							// current folder's favorite state as of this reload.
							this.RefreshAddActionIndicator();
						});
				});
		}


		#endregion // Local Methods

		#region UI Event Handlers

		private void OnPinnedListSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A null selection, for example after ItemsSource is replaced, opens nothing; nor does
			// the current folder, selected here after navigating to it.
			NavigationItem item = this.pinnedList.SelectedItem as NavigationItem;
			if (item != null && item.FolderId != NavigateToFolder.CurrentFolderId)
				NavigateToFolder.OpenFolder(item.FolderId);
		}

		#endregion // UI Event Handlers
	}
}
