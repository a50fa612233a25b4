/*
 * Builds menu item trees for the navigation menus from the navigation items in
 * NavigationItemStorage and from cached folder view data. FromNavigationItem makes one item that
 * opens its folder when clicked, optionally with one level of child items and portal pages below
 * it. GetRootMenuItem and FromRootNavigationItem wrap the root's top-level children. FromFolderId
 * builds a flat list for one folder: children with a group name go into non-selectable group items
 * placed at the top, and pinned children get their own sub items plus context actions built on the
 * UI dispatcher. BuildPinnedItems turns a folder's cached subfolders into pinned items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Core;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Host.NavigationData
{
    public static class MenuItemsBuilder
    {
        /// <summary>
        /// Same as the three-argument overload with sub items included.
        /// </summary>
        public static MenuItem FromNavigationItem(NavigationItem item, double contentWidth)
        {
            return FromNavigationItem(item, true, contentWidth);
        }
        /// <summary>
        /// Children are built with includeSubItems false, so the menu never goes deeper than one
        /// level below this item. Children must have both ShowInTree and ShowInMenus, and the
        /// folder's width-filtered portal pages are added after them.
        /// </summary>
        public static MenuItem FromNavigationItem(NavigationItem item, bool includeSubItems, double contentWidth)
        {
            MenuItem menuItem = null;
            menuItem = new MenuItem(
                item.FolderId, 
                item.CustomLabel ?? item.Label, 
                (i) => LocalServicesHelper.NavigationService.OpenFolder(item.FolderId));

            if (includeSubItems)
            {
                // GetChildren receives this list, and nothing here reads it afterwards.
                List<FolderMessage> folderMessages = new List<FolderMessage>();
                foreach (NavigationItem child in NavigationItemStorage
                    .GetChildren(item, folderMessages)
                    .Where(i => i.ShowInTree && i.ShowInMenus))
                {
                    if (child.ShowInMenus) menuItem.SubItems.Add(FromNavigationItem(child, false, contentWidth));
                }

                foreach (ViewPageData viewPage in NavigationItemStorage.GetPortalPages(item.FolderId, contentWidth))
                {
                    menuItem.SubItems.Add(FromViewPageData(item.FolderId, viewPage));
                }
            }
            return menuItem;
        }

        public static MenuItem GetRootMenuItem(double contentWidth)
        {
            // The root label is the translated portal slogan, and clicking it opens a null folder
            // with no parameters.
            MenuItem rootMenuItem = new MenuItem("RootMenuItem", LocalServicesHelper.TranslationService.GetTranslation(LocalServicesHelper.PortalSettingsService.PortalSettings.SloganText), (i) => LocalServices.NavigateToFolder.OpenFolder(null, new DataPair[]{}));
            rootMenuItem.SubItems.AddRange(FromRootNavigationItem(false, contentWidth));
            return rootMenuItem;
        }

        /// <summary>
        /// Only direct children of the root are included, each without sub items. When
        /// addItemsSeparator is set, a separator goes before every item but the first, so A, B and
        /// C become A, sep, B, sep, C.
        /// </summary>
        public static List<MenuItem> FromRootNavigationItem(bool addItemsSeparator, double contentWidth)
        {
            List<MenuItem> items = new List<MenuItem>();
            foreach (NavigationItem item in NavigationItemStorage.Root.Children
                .Where(i => i.ShowInMenus && i.ShowInTree))
            {
                MenuItem miItem = FromNavigationItem(item, false, contentWidth);
                if (miItem != null)
                {
                    if (items.Count > 0 & addItemsSeparator) items.Add(MenuItem.MenuItemSeparator);
                    items.Add(miItem);
                }
            }
            return items;
        }

        /// <summary>
        /// Items are added in this order: ungrouped children, then view pages (only when not
        /// pinned), then groups inserted at the front.
        /// </summary>
        public static List<MenuItem> FromFolderId(string folderId, bool addItemsSeparator, double contentWidth, bool isPinned = false, bool includeChildren = true)
        {
            List<MenuItem> items = new List<MenuItem>();
            List<MenuItem> groupItems = new List<MenuItem>();

            // add children items
            NavigationItem item = NavigationItemStorage.GetNavigationItemById(folderId);
            List<FolderMessage> folderMessages = new List<FolderMessage>();
            // Children marked NonNavigable are left out, along with any that are hidden from the
            // tree or from menus.
            foreach (NavigationItem child in NavigationItemStorage
                .GetChildren(item, folderMessages)
                .Where(i => i.ShowInTree && i.ShowInMenus && i.SubMenuBehavior != SubMenuBehavior.NonNavigable))
            {
                // The click handler opens i.Id, which is this item's id, child.FolderId.
                MenuItem childItem = new MenuItem(
                    child.FolderId, 
                    child.CustomLabel ?? child.Label,
                    (i) => LocalServicesHelper.NavigationService.OpenFolder(i.Id, new DataPair[]{}),
                    isPinned);
                // A group name is used only for GroupByName children with a non-blank name; any
                // other child is treated as ungrouped.
                var groupName = child.SubMenuBehavior == SubMenuBehavior.GroupByName && !string.IsNullOrWhiteSpace(child.SubMenuGroupName) ? child.SubMenuGroupName : null;
                if (!string.IsNullOrWhiteSpace(groupName))
                {
                    // add item to group or create group
                    if (includeChildren)
                    {
                        // A group's id is its name, so a second child with the same group name
                        // joins the group that already exists.
                        MenuItem group = groupItems.Where(i => i.Id == groupName).FirstOrDefault();
                        if (group == null)
                        {
                            group = new MenuItem(groupName, groupName, false);
                            group.IsSelectable = false;
                            groupItems.Add(group);
                        }
                        group.SubItems.Add(childItem);
                    }
                }
                else
                {
                    // For pinned items, the recursive call passes isPinned false, so the sub items
                    // include view pages.
                    if (childItem.IsPinned)
                    {
                        childItem.SubItems = FromFolderId(childItem.Id, false, contentWidth, false, true);
                        var actions = child.GetActionHeaders();

                        // The context action items are built on the UI thread through
                        // SilverDispatcher.Send, and WaitOne blocks this thread until the callback
                        // calls Set. This ensures AdditionalSubmenuItems is assigned before the
                        // item is listed.
                        using (ManualResetEvent mre = new ManualResetEvent(false))
                        {
                            DecisionsFramework.SL.SilverDispatcher.Send(() =>
                            {
                                var actionItems = NorbeTix.UI.Actions.ContextMenuItemsBuilder.BuildContextFolderActions(actions, 
                                    child.EntityClassName, 
                                    child.EntityId, 
                                    child.FolderId);
                                // A null result from the builder is treated as empty, and each
                                // action item is marked secondary.
                                foreach (var actionItem in actionItems ?? new ContextMenuItem[0])
                                {
                                    actionItem.IsSecondary = true;
                                }
                                childItem.AdditionalSubmenuItems = actionItems;
                                mre.Set();
                            });
                            mre.WaitOne();
                        }
                    }
                    // Ungrouped children are listed when includeChildren is true, and pinned
                    // children are always listed.
                    if (includeChildren || childItem.IsPinned)
                    {
                        if (items.Count > 0 & addItemsSeparator) items.Add(MenuItem.MenuItemSeparator);
                        items.Add(childItem);
                    }
                }
            }

            // add view pages
            if (!isPinned)
            { 
              // If the cache has no view data for the folder, no pages are added.
              FolderViewData folderViewData = LocalServices.CachingService.Instance.GetFolderViewData(folderId);
              if (folderViewData != null)
              {
                // Pages are sorted by Order, then filtered by content width.
                foreach (ViewPageData viewPageData in folderViewData.Pages.OrderBy(p=>p.Order).FilterByContentSize(contentWidth))
                {
                    if (items.Count > 0 & addItemsSeparator) items.Add(MenuItem.MenuItemSeparator);
                    items.Add(FromViewPageData(folderId, viewPageData));
                }
              }
            }
          
            // insert groups on the top
            foreach (MenuItem group in groupItems)
            {
                // Each group goes to index 0, so groups end up in reverse order. With separators,
                // [A] plus groups G1 and G2 becomes [G1, sep, A] and then [G2, sep, G1, sep, A].
                items.Insert(0, group);
                if (items.Count > 1 & addItemsSeparator) items.Insert(1, MenuItem.MenuItemSeparator);
            }
            return items;
        }

        /// <summary>
        /// Every subfolder in the cached view data becomes a pinned item labelled with its display
        /// name, with no sub items built. The list is empty when the cache has no data.
        /// </summary>
        public static List<MenuItem> BuildPinnedItems(string folderId, bool addItemsSeparator)
        {
            List<MenuItem> items = new List<MenuItem>();

            // add folder children items as pinned items
            FolderViewData folderViewData = LocalServices.CachingService.Instance.GetFolderViewData(folderId);
            if (folderViewData != null)
            {
                foreach (SubFolderViewData subFolderData in folderViewData.SubFolders)
                {
                    MenuItem item = new MenuItem(
                        subFolderData.FolderId, 
                        subFolderData.FolderDisplayName, 
                        (i) => LocalServicesHelper.NavigationService.OpenFolder(i.Id, new DataPair[]{}), 
                        true);
                    if (items.Count > 0 & addItemsSeparator) items.Add(MenuItem.MenuItemSeparator);
                    items.Add(item);
                }
            }
            return items;
        }
        
        /// <summary>
        /// The page name serves as both id and label, and clicking opens the folder at that page.
        /// IsPage marks the item as a page rather than a folder.
        /// </summary>
        private static MenuItem FromViewPageData(string folderId, ViewPageData viewPageData)
        {
            MenuItem viewPageItem = new MenuItem(viewPageData.ViewPageName, viewPageData.ViewPageName, 
                (i) => LocalServicesHelper.NavigationService.OpenFolder(folderId, viewPageData.ViewPageName, new DataPair[]{}));
            viewPageItem.IsPage = true;
            return viewPageItem;
        }
    }
}
