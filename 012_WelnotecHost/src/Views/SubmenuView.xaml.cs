/*
 * Hosts a folder submenu and a pinned submenu and keeps their contents and selection in line with
 * navigation. UpdateMenuItems builds both item lists from navigation data on the calling thread
 * and goes through the dispatcher twice. The first time it reads the content view's width, which
 * bounds the builders; the second time it assigns the items and applies selection, and each time
 * it blocks until the dispatched work finishes. Bus messages then move the selection when pages
 * are presented and when navigation is cancelled or completed. Both submenus route their items'
 * option requests here, and an overflow indicator's request opens a context menu that lists the
 * hidden items. SubmenuViewContainer places a single child horizontally, optionally aligned to
 * another rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Providers;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Host.LocalServices;
using Welnotec.Host.NavigationData;
using MenuItem = NorbeTix.UI.Controls.MenuItem;

namespace Welnotec.Host.Views
{
    public partial class SubmenuView : UserControl
    {
        private static readonly Log logger = SilverLog.CreateLog("SubmenuView");

        /// <summary>
        /// IDs returned by the three subscriptions, handed back to the bus on unsubscribe.
        /// </summary>
        private string[] listenerIds;
        public SubmenuView()
        {
            this.InitializeComponent();
            this.SubscribeToNotifications();
            // Both submenus pass their item views' option requests to this view: SubmenuItemView
            // calls these through its owner's handlers, showing options when an overflow indicator
            // is released and hiding them when an item is deselected.
            this.pinnedSubmenu.ShowOptionsHandler = this.ShowItemOptions;
            this.pinnedSubmenu.HideOptionsHandler = this.HideItemOptions;
            this.submenu.ShowOptionsHandler = this.ShowItemOptions;
            this.submenu.HideOptionsHandler = this.HideItemOptions;
        }

        #region Notification handling

        public void SubscribeToNotifications()
        {
            // All three arrive dispatched to the UI thread: the navigation's messages are sent from
            // its worker, and the handlers select the submenu's item views.
            this.listenerIds = new string[] 
            {
                NotificationsHelper.Instance.SubscribeToNotificationBus<PagePresentedMessage>(NavigateToFolder.FrontendNotificationBus, OnPagePresented, MessageThreadOption.Dispatched),
                NotificationsHelper.Instance.SubscribeToNotificationBus<NavigationCanceledMessage>(KnownNotificationBuses.NavigationNotificationBus, OnNavigationCanceled, MessageThreadOption.Dispatched),
                NotificationsHelper.Instance.SubscribeToNotificationBus<NavigationCompletedMessage>(KnownNotificationBuses.NavigationNotificationBus, OnNavigationCompleted, MessageThreadOption.Dispatched), 
            };
        }
        public void UnsubscribeFromNotifications()
        {
            NotificationsHelper.Instance.UnsubscribeFromNotificationBus(this.listenerIds);
            // Replaced with an empty array, so a repeated unsubscribe passes no stale IDs.
            this.listenerIds = new string[0];
        }

        #endregion

        #region Menu items generation

        internal void UpdateMenuItems(string folderId)
        {
            string pageName = null;
            List<MenuItem> items = new List<MenuItem>();
            
            NavigationItem item = NavigationItemStorage.GetNavigationItemById(folderId, true);
            // Starts at double.MaxValue; the dispatched read lowers it to the content view's
            // actual width, and a NaN or zero width falls back to double.MaxValue, so the builders
            // never get a zero bound.
            double contentWidth = double.MaxValue;
            // The event holds this method until the dispatcher has run the delegate, so
            // contentWidth is final before the builders read it.
            using (var mre = new System.Threading.ManualResetEvent(false))
            {
                SilverDispatcher.Send(() =>
                {
                    ContentView content = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<ContentView>(this);
                    if (content != null)
                        contentWidth = content.ActualWidth;
                    if (double.IsNaN(contentWidth) || contentWidth == 0)
                        contentWidth = double.MaxValue;
                    mre.Set();
                });
                mre.WaitOne();
            }

            // With no navigation item, or one that is not an entity, the root menu is built and
            // pageName stays null, so no label is selected afterwards.
            if (item == null || !item.IsEntity)
            {
                items = MenuItemsBuilder.FromRootNavigationItem(false, contentWidth);
            }
            else
            {
                pageName = this.GetSelectedPageName();
                bool showFoldersInSubMenu = LocalServicesHelper.PortalSettingsService.PortalSettings.ShowFoldersInSubMenu;
                items = MenuItemsBuilder.FromFolderId(folderId, false, contentWidth, false, showFoldersInSubMenu);
            }

            List<MenuItem> pinnedItems = new List<MenuItem>();
            // An empty pinned folder ID leaves the pinned list empty.
            string pinnedSubmenuId = PortalSettingsServiceHelper.PinnedFolderId;
            if (!string.IsNullOrEmpty(pinnedSubmenuId))
            {
                pinnedItems = MenuItemsBuilder.FromFolderId(pinnedSubmenuId, false, contentWidth, true, true);
            }
            using (var mre = new System.Threading.ManualResetEvent(false))
            {
                SilverDispatcher.Send(() =>
                {
                    // All control updates happen inside this second dispatched delegate, and the
                    // method again waits for them before it returns.
                    this.submenu.Items = items;
                    if (items.Count > 0)
                        this.SelectMenuItem(pageName);

                    if (pinnedItems.Count > 0)
                    {
                        this.pinnedSubmenu.Items = pinnedItems;
                        this.pinnedSubmenu.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    }
                    else
                    {
                        this.pinnedSubmenu.Items = null;
                    }

                    // The pinned indicator is shown only while the pinned submenu reports at least
                    // one item.
                    this.pinnedIndicator.Visibility = this.pinnedSubmenu.Items.Count() == 0 ? Visibility.Collapsed : Visibility.Visible;

                    // Selects the pinned entry whose ID equals the folder ID.
                    this.pinnedSubmenu.SelectItemById(folderId);
                    mre.Set();
                });
                mre.WaitOne();
            }
        }

        #endregion

        #region Event Handlers

        private void OnPagePresented(PagePresentedMessage message)
        {
            // The presented page name picks the submenu item by its label; a null name selects
            // nothing.
            SilverDispatcher.Send<string>(SelectMenuItem, message.PageName);
        }
        private void OnNavigationCanceled(NavigationCanceledMessage message)
        {
            // Selects the submenu item labelled with the page name carried by the message.
            SelectMenuItem(message.PageName);
        }
        private void OnNavigationCompleted(NavigationCompletedMessage message)
        {
            // Linear search of the pinned items for the completed folder's ID; the first match is
            // selected, and with no match the pinned selection is left as it is.
            MenuItem pinned = null;
            foreach (MenuItem item in this.pinnedSubmenu.Items)
            {
                if (item.Id == message.FolderId)
                {
                    pinned = item;
                    break;
                }
            }
            if (pinned != null)
                this.pinnedSubmenu.SelectItem(pinned);
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Select the menu item that is responsible to navigate to the specified page.
        /// </summary>
        /// <param name="pageName">The current's present page ID.</param>
        private void SelectMenuItem(string pageName)
        {
            // A null name means no page is known, so the current selection is kept.
            if (pageName == null) return;
            this.submenu.SelectItemByLabel(pageName);
        }

        /// <summary>
        /// Tries to find the page name that is behind the current main menu selection.
        /// </summary>
        /// <returns>The name of the page, if the selected menu item is valid for navigation.</returns>
        private string GetSelectedPageName()
        {
            return this.submenu.GetSelectedPageName();
        }

        #endregion

        #region Items options

        private void ShowItemOptions(SubmenuItemView view)
        {
            // Only normal and overflow indicator items are handled; a request from a separator
            // does nothing.
            if (view.ViewType == SubmenuItemViewType.Normal)
            {
                this.ShowCommonOptions(view);
            }
            else if (view.ViewType == SubmenuItemViewType.ItemsIndicator)
            {
                this.ShowSelectorViewOptions(view);
            }
        }

        private void HideItemOptions(SubmenuItemView view)
        {
            // Closes the context menu through the static call, whichever item asked.
            ContextMenuView.HideMenu();
        }

        private void ShowCommonOptions(SubmenuItemView view)
        {
        }

        private void ShowSelectorViewOptions(SubmenuItemView view)
        {
            List<ContextMenuItem> items = new List<ContextMenuItem>();
            // Each entry the owning submenu reports as hidden becomes a context item: the
            // separator entry maps to a separator item and the others to labelled items, and Tag
            // keeps the source MenuItem for the click handler.
            foreach (MenuItem menuItem in view.Owner.GetHiddenItems())
            {
                ContextMenuItem contextItem = menuItem == MenuItem.MenuItemSeparator ? 
                    ContextMenuItem.SeparatorItem : 
                    new ContextMenuItem(menuItem.Label);
                contextItem.Tag = menuItem;
                items.Add(contextItem);
            }
            // With no hidden items, no menu is shown.
            if (items.Count > 0)
            {
                ContextMenuView menu = new ContextMenuView(items);
                // Anchored to the indicator view at the given offsets, centered, top-aligned and
                // drawn with a top connector.
                menu.StickTo = GlobalRelativePoint.Create(view, double.NaN, double.NaN, double.NaN, -2);
                menu.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                menu.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                menu.HasTopConnector = true;
                menu.Highlighted = true;
                menu.AutoCloseMenu = true;
                menu.AutoHideMenu = true;
                // A click resolves the tag back to its MenuItem and runs its Clicked action; items
                // without a MenuItem tag are ignored.
                menu.MenuItemClicked += (ContextMenuView sourceMenu, ContextMenuItem item) =>
                    {
                        MenuItem optionItem = item.Tag as MenuItem;
                        if (optionItem != null)
                        {
                            optionItem.Clicked();
                        }
                    };
                menu.Show();
            }
        }

        #endregion
    }

    /// <summary>
    /// Lays out only its first child, taking the full width when measured with a finite width, and
    /// places the child horizontally inside the ContentAlign rectangle when arranging.
    /// </summary>
    public sealed class SubmenuViewContainer : Panel
    {
        private GlobalRectangle align = null;
        /// <summary>
        /// The rectangle used by the last arrange, compared on size changes to skip needless
        /// re-arranges.
        /// </summary>
        private Rect? lastArea = null;

        public SubmenuViewContainer() : base()
        {
            this.SizeChanged += (object s, SizeChangedEventArgs a) =>
            {
                // After a size change the target area is recomputed, and the child is re-arranged
                // only if the area differs from lastArea.
                this.TestArrange();
            };
        }

        public GlobalRectangle ContentAlign
        {
            get { return align; }
            set
            {
                this.align = value;
                // A new alignment changes the child's slot, so both layout passes are invalidated.
                this.InvalidateMeasure();
                this.InvalidateArrange();
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            UIElement content = this.Children.FirstOrDefault();
            if (content == null) return new Size(0, 0);
            content.Measure(availableSize);
            // With an unbounded or NaN width the child's desired size is returned; otherwise the
            // panel claims the full width at the child's height.
            if (double.IsNaN(availableSize.Width) || double.IsInfinity(availableSize.Width)) return content.DesiredSize;
            return new Size(availableSize.Width, content.DesiredSize.Height);
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElement content = this.Children.FirstOrDefault();
            if (content != null)
            {
                this.lastArea = this.GetTargetArea(finalSize);
                content.Arrange(this.lastArea.Value);
            }
            return finalSize;
        }

        private void TestArrange()
        {
            Rect area = this.GetTargetArea(this.RenderSize);
            if (!this.lastArea.HasValue || this.lastArea.Value != area)
                this.InvalidateArrange();
        }

        /// <summary>
        /// Only X and Width come from the alignment; Y and Height always span finalSize, and the
        /// right edge is clamped to stay inside finalSize.
        /// </summary>
        private Rect GetTargetArea(Size finalSize)
        {
            // default to full area
            Rect area = new Rect(0, 0, finalSize.Width, finalSize.Height);
            // apply alignment rect when we get it
            if (this.align != null)
            {
                Rect alignRect = this.align.GetRect(this);
                area.X = alignRect.Left;
                area.Width = alignRect.Width;
            }
            // make sure we do not grow beyond the available area
            if (area.Right > finalSize.Width)
                area.Width = finalSize.Width - area.Left;

            // see if the content does not fit into the available space
            UIElement content = this.Children.FirstOrDefault();
            if (content != null)
            {
                // Example: width 300 and alignment left 100, width 250 give 100 to 350, clamped to
                // width 200; a child wanting 280 gives remainder 20, so the area becomes X 20,
                // width 280, with its right edge kept at 300.
                if (area.Width < content.DesiredSize.Width)
                {
                    double remainder = Math.Max(0, area.Right - content.DesiredSize.Width);
                    area.Width = area.Right - remainder;
                    area.X = remainder;
                }
            }
            return area;
        }
    }
}
