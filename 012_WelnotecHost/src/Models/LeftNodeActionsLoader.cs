/*
 * Gathers the context-menu actions for one navigation item on a worker thread and returns the
 * built menu on the UI thread. LoadAsync restarts itself on a worker thread when called from the
 * UI. It then combines the application's global actions with the item's own action headers and
 * sends that list to the UI thread to be turned into menu items. Callers learn the outcome only
 * through the ItemsLoaded or ErrorLoadingItems events, both raised from code sent to the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using Welnotec.Host.NavigationData;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Host.Models
{
    public class LeftNodeActionsLoader : IContextMenuItemsLoader
    {
        private NavigationItem item;

        public LeftNodeActionsLoader(NavigationItem item)
        {
            this.item = item;
        }

        public void LoadAsync()
        {
            // Reading action headers may block, so a call made on the UI thread is handed to a
            // worker thread and this call returns at once.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(LoadAsync);
                return;
            }

            try
            {
                List<ActionHeader> actions = new List<ActionHeader>();
                
                IFrontendController controller = (Application.Current as App).FrontendController;
                if (controller != null)
                    actions.AddRange(controller.GlobalActions);

                // Global actions come first and the item's actions follow; duplicates are not
                // removed here.
                actions.AddRange(item.GetActionHeaders());
                
                //now build and fire on the ui thread
                SilverDispatcher.Send<List<ActionHeader>>((x) =>
                    {
                        // The lambda's parameter is the same list captured as actions.
                        var menuItems = ContextMenuItemsBuilder.BuildFolderActions(actions, item.EntityClassName, item.EntityId, item.ParentId);
                        
                        if (menuItems == null || menuItems.Length == 0)
                        {
                            // An empty result still raises ItemsLoaded, with one disabled "No
                            // Actions" entry, so the menu is never shown blank.
                            menuItems = new[] { new ContextMenuItem("No Actions") { Disabled = true } };
                        }

                        if (this.ItemsLoaded != null)
                            ItemsLoaded(this, menuItems);
                    }, actions);
            }
            catch (Exception ex)
            {
                // Failures while gathering actions are also sent to the UI thread, so handlers of
                // both events run in the same thread context.
                SilverDispatcher.Send<Exception>((x) =>
                    {
                        if (this.ErrorLoadingItems != null)
                            ErrorLoadingItems(this, x);
                    }, ex);
            }
        }

        public event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;
        public event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;
    }
}
