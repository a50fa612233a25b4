/*
 * Shows a preview of a service catalog item together with a context menu of its user actions.
 * SetCatalogRow starts a background thread that fetches the action headers, then moves to the UI
 * thread to bind the item, pick a tooltip style and rebuild the menu. Each load tears down the
 * previous menu before building a new one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer.Services.ServiceCatalog;
using NorbeTix.UI;
using Welnotec.Core.Helpers;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Actions;

namespace Welnotec.Controls.ReportDesigner
{
    public partial class ServiceCatalogPreview : ContentControl
    {
        private ActionHeader[] actions;

        /// <summary>
        /// Written on the worker thread before the UI callback reads it.
        /// </summary>
        public ActionHeader[] Actions
        {
            get { return this.actions; }
            set { this.actions = value; }
        }

        ContextMenuView menu = null;

        public ServiceCatalogPreview()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns at once; all loading runs on a thread started through SilverDispatcher.
        /// </summary>
        public void SetCatalogRow(string folderId, ServiceCatalogItem item )
        {
            SilverDispatcher.StartThread<string, ServiceCatalogItem>(this.LoadEntityInformation, folderId, item);
        }

        private void LoadEntityInformation(string folderId, ServiceCatalogItem item)
        {
            // The service call runs off the UI thread. Only the control updates are marshalled
            // through SafeExecuteUI.
            this.Actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[] { EntityActionType.UserActionPage }, item.GetType().FullName, item.ServiceCatalogId);
            SilverInvoker.SafeExecuteUI(delegate()
            {
                this.info.DataContext = item;

                // A description with no image uses TooltipWithoutIcon, and a description with an
                // image uses TooltipWithIcon. An empty description leaves the current style
                // unchanged.
                if (!String.IsNullOrEmpty(item.EntityDescription) && item.ImageInfo == null)
                {
                    this.info.Style = Resources["TooltipWithoutIcon"] as Style;
                }
                else if (!String.IsNullOrEmpty(item.EntityDescription) && item.ImageInfo != null)
                {
                    this.info.Style = Resources["TooltipWithIcon"] as Style;
                }
                
                this.DisplayContextMenu(this.Actions, item);
            });
        }

        private void DisplayContextMenu(ActionHeader[] actions, ServiceCatalogItem item )
        {
            // The old menu is hidden, removed and disposed, so repeated loads do not pile up
            // menus.
            if (menu != null)
            {
                menu.Hide();
                LayoutRoot.Children.Remove(menu);
                menu.Dispose();
                menu = null;
            }

            // No actions, no menu.
            if (actions == null || actions.Length == 0)
                return;

            // The items are tied to the catalog item's type name, its id and its folder id, which
            // the actions are run against.
            NorbeTix.UI.Controls.ContextMenuItem[] menuItems =
                ContextMenuItemsBuilder.BuildActions(actions, typeof(ServiceCatalogItem).FullName, item.ServiceCatalogId, item.EntityFolderID);

            this.menu = new ContextMenuView(menuItems );
            this.menu.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            this.menu.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            this.menu.HasTitle = false;
            this.menu.MenuCorners = Corners.None;
            this.menu.Highlighted = true;
            this.menu.Margin = new Thickness(1);
            this.menu.HasIcons = false;
            this.menu.AutoCloseMenu = true;
            this.menu.AutoHideMenu = true;

            this.actionMenuHolder.Child = this.menu;

            // The menu is shown only after it has been placed in actionMenuHolder.
            this.menu.Show();
        }
    }
}
