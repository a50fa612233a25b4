/*
 * Builds the breadcrumb trail for a folder and shows it in the breadcrumbs control.
 * UpdateMenuItems walks from the given item up through its parents and turns each one into a menu
 * item sized to the content view's width. It then puts the root menu item in front and assigns the
 * list through SilverDispatcher.Send. Choosing a breadcrumb calls Clicked on its navigation item.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Providers;
using Welnotec.Host.NavigationData;
using NorbeTix.UI.Controls;
namespace Welnotec.Host.Views
{
	public partial class BreadcrumbsView : UserControl
	{
        static DecisionsFramework.Log logger = NorbeTix.UI.Logging.SilverLog.CreateLog("BreadcrumbsView");
        
        public BreadcrumbsView()
		{
			InitializeComponent();
            breadcrumbs.SelectedItemChanged += OnBreadcrumbsSelectedItemChanged;
		}

        private void OnBreadcrumbsSelectedItemChanged(MenuItemView obj)
        {
            if(obj.Item!=null)
                obj.Item.Clicked();
        }

        internal void UpdateMenuItems(string folderId)
        {
            List<NorbeTix.UI.Controls.MenuItem> items = new List<NorbeTix.UI.Controls.MenuItem>();

            NavigationItem itemOnNav = NavigationItemStorage.GetNavigationItemById(folderId, true);
            double contentWidth=Double.MaxValue;
            DecisionsFramework.SL.SilverDispatcher.Send(()=>{
                var content = this.GetProvidedStuff<ContentView>();
                if (content != null)
                    contentWidth = content.ActualWidth;
                // A width of NaN or 0 becomes Double.MaxValue, the same value used when no
                // ContentView is found.
                if (Double.IsNaN(contentWidth) || contentWidth == 0)
                    contentWidth = Double.MaxValue;
            });


            // Only entity items get the parent walk. For anything else the trail is just the root
            // entry.
            if (itemOnNav != null && itemOnNav.IsEntity)
            {
                
                while (itemOnNav != null && itemOnNav.ParentId!=null)
                {
                    NorbeTix.UI.Controls.MenuItem toInsert = null;
                    try
                    {
                        toInsert = MenuItemsBuilder.FromNavigationItem(itemOnNav, contentWidth);
                    }
                    catch (Exception ex)
                    {
                        // A level that fails to build is logged and left out, and the walk goes on
                        // to its parent.
                        NorbeTix.UI.Logging.Extenders.LogFatal(ex);
                    }
                    if (toInsert != null)
                    {
                        // A level with no children gets the current first entry, normally the
                        // level below it, as a sub-item.
                        if (!toInsert.HasChildren && items.Count > 0)
                        {
                            toInsert.SubItems.Add(items[0]);
                        }
                        items.Insert(0, toInsert);
                    }
                    itemOnNav = NavigationItemStorage.GetNavigationItemById(itemOnNav.ParentId);
                }

            }
            var newItem = MenuItemsBuilder.GetRootMenuItem(contentWidth);

            items.Insert(0, newItem);

            DecisionsFramework.SL.SilverDispatcher.Send(() =>
                        breadcrumbs.Items = items);
        }
	}
}
