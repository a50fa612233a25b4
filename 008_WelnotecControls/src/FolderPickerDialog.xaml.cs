/*
 * Hosts a folder picker in a child window. The constructor builds or takes a FolderPickerModel,
 * sets size and title, and subscribes to action messages. It then fills the visibility combo,
 * initialises the picker control, and only afterwards marks the dialog initialised. OK accepts
 * only a picked folder and records it as recent. The Add button gathers add actions on a
 * background thread and shows them as a context menu back on the dispatcher. Changing the
 * visibility combo writes into the model's settings and refreshes the picker.
 */
using DecisionsFramework;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Welnotec.Controls
{
	public partial class FolderPickerDialog : SilverChildWindow, IEntityPickerDialog, IPersistPopupSize
	{
		private FolderPickerModel model;
		private bool isInitialized;

		public FolderPickerDialog(EntityTypeInfo[] types, string[] filters, EntityPickerSettings customSettings, bool respectDefaultSettings = true, bool manageVisibility = true)
			: this(new FolderPickerModel(types, filters, respectDefaultSettings ? EntityPickerSettingsRegistry.MergeWithDefault(types, customSettings) : customSettings), manageVisibility)
		{
		}

		public FolderPickerDialog(FolderPickerModel folderModel, bool manageVisibility = true)
		{
			if(folderModel == null)
				throw new ArgumentNullException("folderModel");

			this.InitializeComponent();

			this.model = folderModel;

			DefaultWindowSize = new Size(400, 600);

			WindowTitle = !String.IsNullOrEmpty(folderModel.Settings.Title) ? folderModel.Settings.Title : "Pick " + "Folder";

			// Any action reported against the currently picked folder triggers a picker refresh.
			NotificationBusUtils.AddListener<ActionMessage>(this, KnownNotificationBuses.ActionsNotificationBus, this.OnActionFired);

			// With manageVisibility false the combo is hidden, and the FolderVisibility in the
			// settings stays as supplied.
			if(!manageVisibility)
				cbVisibility.Visibility = Visibility.Collapsed;
			else
			{
				cbVisibility.ItemsSource = EnumUtility.GetNames(typeof(PickerFolderVisibility));
				cbVisibility.SelectedItem = EnumUtility.GetName(typeof(PickerFolderVisibility), model.Settings.FolderVisibility);
			}

			picker.Initialize(folderModel);

			// Set last so that selection changes raised while the combo is being filled are
			// ignored by cbVisibility_SelectionChanged.
			isInitialized = true;
		}

		private void OnActionFired(ActionMessage message)
		{
			if (message.FolderID == GetPickedEntityId())
			{
				// The refresh is marshalled through SilverDispatcher.SafeSend rather than run
				// directly in the listener.
				SilverDispatcher.SafeSend(() => picker.Refresh());
			}
		}

		private void OnOkButtonClick(object sender, EventArgs e)
		{
			if (PickedItem == null)
			{
				MessageDialog.Warn("Folder is not picked.");
			}
			else
			{
				// The pick is recorded as recent before DialogResult closes the window.
				picker.AddPickedEntityToRecent();

				DialogResult = true;
			}
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			DialogResult = false;
		}

		public string GetPickedEntityId()
		{
			return picker.GetPickedEntityId();
		}
		public string GetPickedEntityName()
		{
			return picker.GetPickedEntityName();
		}
		public EntityPickerItem PickedItem
		{
			get { return picker.PickedItem; }
		}
		public string WindowId
		{
			get { return typeof(FolderPickerDialog).Name; }
		}

		#region Folders

		private void AddButtonClick(object sender, RoutedEventArgs e)
		{
			// The picked id is read on the UI thread and handed to the worker; it is null when
			// nothing is picked.
			SilverDispatcher.StartThread(BuildActions, GetPickedEntityId());
		}

		private void BuildActions(string folderId)
		{
			List<ActionHeader> allActions = new List<ActionHeader>();

			ActionHeader[] globalActions = SilverServices.CommonActionService.GetGlobalActionHeaders(SilverServices.Context, EntityActionType.Add);

			ActionHeader[] itemActions = new ActionHeader[0];
			// With no folder picked, only global add actions are fetched.
			if(folderId != null)
				itemActions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, EntityActionType.Add, typeof(Folder).FullName, folderId);

			allActions.AddRange(globalActions);
			allActions.AddRange(itemActions);

			// The two groups are sent back to the UI thread separately so the menu can keep global
			// and folder-specific actions apart.
			SilverDispatcher.Send(ShowAddActions, globalActions, itemActions, folderId);
		}

		private void ShowAddActions(ActionHeader[] globalActions, ActionHeader[] itemActions, string folderId)
		{
			List<ContextMenuItem> items = new List<ContextMenuItem>();

            if (globalActions.Length > 0)
            {
                items.AddRange(this.BuildMenuItemsForFolder(globalActions, null));
            }

            if (itemActions.Length > 0)
            {
                // A separator is added only when both groups contribute items.
                if (items.Count > 0)
                {
                    items.Add(ContextMenuItem.SeparatorItem);
                }

                items.AddRange(this.BuildMenuItemsForFolder(itemActions, folderId));
            }

			if(items.Count > 0)
			{
                var menu = new ContextMenuView(items)
                {
                    StickTo = GlobalRelativePoint.Create(AddButton, double.NaN, 23, 0, double.NaN),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    AutoCloseMenu = true,
                    AutoHideMenu = true
                };

                menu.Show();
            }
			else
			{
                // Reached when no add action passes the filter in BuildMenuItemsForFolder, for
                // example when no folder is picked and no global root-folder action is allowed.
                SilverErrorPopup.ShowException(null, null, new BusinessRuleException("You don't have permissions to Add a New Root Folder. Please select a Parent Folder to Add a Sub Folder"));
			}
		}

        private ContextMenuItem[] BuildMenuItemsForFolder( ActionHeader[] actions, string folderId )
		{
			if (null == actions)
				return null;

			// Actions are sorted by Order, then Name. Only those that add a root or sub folder and
			// are not in the "Other" category are kept. Each item runs its action with folderId as
			// both ids, which is null for global actions.
			var items = actions
				.OrderBy( a => a.Order )
				.ThenBy( a => a.Name )
				.Where(a => ( a.IsAddRootFolderWithBehavior || a.IsAddSubFolderWithBehavior )
					&& a.Category != "Other")
				.Select( a => new ContextMenuItem(
					a.Name, 
					ThemeManager.Instance.GetThemedImageByKey("ActionRun"), 
					( item ) =>
					{
						ActionHelper.ExecuteCommand(a, SilverServices.Context, typeof(Folder).FullName, folderId, folderId);
					},
					false ) );

			return items.ToArray();
		}

		#endregion

		private void cbVisibility_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Skips events fired during construction, before the picker has been initialised.
			if(!isInitialized)
				return;

			string selectedString = cbVisibility.SelectedItem as string;
			if(selectedString != null)
			{
				// Changes the settings object that the model shares with the picker, so the
				// refresh that follows applies the new visibility.
				model.Settings.FolderVisibility = EnumUtility.GetValue<PickerFolderVisibility>(selectedString);
				picker.Refresh();
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			if(!e.Handled)
			{
				// Escape closes the dialog only if the base handler left the key unhandled.
				if(e.Key == System.Windows.Input.Key.Escape)
				{
					this.Close();
				}
			}

			// Every key-up is then marked handled, so none reaches parent elements.
			e.Handled = true;
		}
	}
}
