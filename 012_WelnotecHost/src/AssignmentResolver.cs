/*
 * Shows one entity's name, description and summary in a small child window, with a menu of the
 * actions that can be run on it. The caller sets EntityId, EntityClassName, FolderId and Actions
 * and then calls InitializeAsync. InitializeAsync fetches the entity header and summary through
 * FolderService, then moves to the UI thread to fill the text fields and build the menu. Clicking
 * any menu item closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using static NorbeTix.UI.SilverServices;
using SilverServices = NorbeTix.UI.SilverServices;
using NorbeTix.UI.Workers;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Host
{
    public partial class AssignmentResolver : SilverChildWindow
    {
        public AssignmentResolver()
        {
            // The default size is set before InitializeComponent runs.
            this.DefaultWindowSize = new System.Windows.Size(400, 280);
            InitializeComponent();
        }

        public string EntityId { get; set; }
        public string FolderId { get; set; }
        public string EntityClassName { get; set; }
        public BaseActionType[] Actions { get; set; }

        /// <summary>
        /// Makes blocking service calls, so it is meant to run off the UI thread. EntityId and
        /// EntityClassName must already be set, because both lookups use them.
        /// </summary>
        public void InitializeAsync(IBackgroundWorker worker) {
            EntityHeaderData entityHeaderData = FolderService.GetEntityByID(SilverServices.Context, EntityId);
            string summary = FolderService.GetDescriptionForAnyEntity(SilverServices.Context, EntityClassName, EntityId);

            // The controls may only be touched on the UI thread, so the fetched values are applied
            // inside a Send delegate, and the menu is built there as well.
            SilverDispatcher.Send(delegate {
                RichAreaUtils.SetHtml(txtDescription, entityHeaderData.EntityDescription);
                RichAreaUtils.SetHtml(txtSummary, summary);
                txtName.Text = entityHeaderData.EntityName;
                DisplayContextMenu();
            });
        }

        /// <summary>
        /// Holds the menu built by the last DisplayContextMenu call, or null if none has been
        /// built, so the next call can tear it down.
        /// </summary>
        private ContextMenuView menu = null;
        private void DisplayContextMenu() {
            // Any earlier menu is hidden, removed, disposed and cleared before a new one is built,
            // so repeated calls do not stack menus.
            if (menu != null) {
                menu.Hide();
                LayoutRoot.Children.Remove(menu);
                menu.Dispose();
                menu = null;
            }
            // With null or empty Actions, the old menu is still removed but no new menu appears.
            if (Actions == null || Actions.Length == 0)
                return;
            ContextMenuItem[] menuItems = ContextMenuItemsBuilder.BuildActions(this.Actions, this.EntityClassName, this.EntityId, this.FolderId);
            menu = new ContextMenuView(menuItems);
            menu.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            menu.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            menu.HasTitle = false;
            menu.MenuCorners = Corners.None;
            menu.Highlighted = true;
            menu.Margin = new Thickness(0);
            menu.HasIcons = false;
            menu.AutoCloseMenu = true;
            // Every click ends in OnMenuItemClicked, which closes the window.
            menu.MenuItemClicked += OnMenuItemClicked;
            actionMenuHolder.Child = menu;
            menu.Show();
        }

        private void OnMenuItemClicked(ContextMenuView sender, ContextMenuItem item)
        {
            this.Close();
        }

    }
}
