/*
 * Defines two event-argument types: one carries a SilverMenuItem and the other a
 * SilverMenuItemView. Each can be built empty and filled through its settable property, or given
 * its payload in the constructor.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls.Menu;

namespace NorbeTix.UI.Controls.Menu
{
    public class MenuItemEventArgs : EventArgs
    {
        public MenuItemEventArgs() { }
        public MenuItemEventArgs(SilverMenuItem item)
        {
            this.Item = item;
        }

        public SilverMenuItem Item { get; set; }
    }

    public class MenuItemViewEventArgs : EventArgs
    {
        public MenuItemViewEventArgs() { }
        public MenuItemViewEventArgs(SilverMenuItemView view)
        {
            this.View = view;
        }

        public SilverMenuItemView View { get; set; }
    }
}
