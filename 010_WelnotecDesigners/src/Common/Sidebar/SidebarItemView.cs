/*
 * Shows a sidebar item as a themed tab whose header tracks the item's Name through PropertyChanged
 * and whose content is the item's view.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using NorbeTix.UI.Themes;

namespace Welnotec.Designers.Common.Sidebar
{
    public sealed class SidebarItemView : TabItem
    {
        public SidebarItem Item { get; private set; }

        public SidebarItemView( SidebarItem item )
        {
            if ( item == null )
                throw new ArgumentNullException( "item" );

            Item = item;
            ThemeManager.SetStyleKey( this, "DesignerNew.SidebarTabItem" );

            Header = Item.Name;
            Item.PropertyChanged += OnSidebarItemPropertyChanged;
            Content = item.GetView();
        }

        private void OnSidebarItemPropertyChanged( object sender, PropertyChangedEventArgs args )
        {
            // Other property changes are ignored, and the header is reread from the item rather
            // than from the event.
            if ( args.PropertyName == "Name" )
                Header = Item.Name;
        }
    }
}
