/*
 * Hosts a menu made by a supplied factory next to a content view. The constructor calls the
 * factory once and attaches the menu to actionMenuHolder only if the menu has no parent, but shows
 * it either way. With a null factory no menu is made. View wraps the container's content and skips
 * the assignment when the new value is equal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Rules.Containers
{
    public partial class PopupMenuContainer : ContentControl
    {
        public PopupMenuContainer(Func<ContextMenuView> menuCreator)
        {
            InitializeComponent();

            // Check that they gave us a valid callback...
            if (menuCreator != null)
            {
                ContextMenuView menu = menuCreator();

                // Only attach the menu when it is not hosted elsewhere...
                if (menu.Parent == null)
                    this.actionMenuHolder.Child = menu;
                menu.Show();
            }
        }

        internal UIElement View
        {
            get
            {
                return this.container.Content as UIElement;
            }
            set
            {
                if (!Object.Equals(this.View, value))
                    this.container.Content = value;
            }
        }
    }
}
