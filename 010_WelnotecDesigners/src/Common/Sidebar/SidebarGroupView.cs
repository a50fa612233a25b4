/*
 * Renders a sidebar group as a vertical stack of toggle buttons, one per item, where at most one
 * button stays checked. Each button keeps its item in Tag; checking it unchecks the previous one
 * and reports that item's view through ViewChanged, and unchecking the current one reports null.
 * Items added to the group's collection get buttons appended, and SelectItem and
 * GetCurrentViewName let callers drive and query the selection.
 */
using System;
using System.Windows.Controls;
using NorbeTix.UI.Themes;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace Welnotec.Designers.Common.Sidebar
{
    public sealed class SidebarGroupView : StackPanel
    {
        private Action<SidebarGroupView, FrameworkElement> viewChangedCallback;
        internal SidebarGroup Group { get; private set; }
        /// <summary>
        /// The checked button, or null when no view is shown; only OnButtonChecked and
        /// OnButtonUnchecked change it.
        /// </summary>
        ToggleButton currentViewProvider = null;

        public SidebarGroupView( SidebarGroup group )
        {
            if ( group == null )
                throw new ArgumentNullException( "group" );

            Group = group;
            ThemeManager.SetStyleKey( this, "DesignerNew.Sidebar" );
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

            foreach ( SidebarItem item in group.Items )
                AddTab( item );

            // Subscribing after the initial loop keeps existing items from getting a second
            // button.
            group.Items.CollectionChanged += OnSidebarItemsChanged;
        }

        private void OnSidebarItemsChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // NewItems and OldItems are null for actions that carry none, such as Reset, so each
            // is replaced with an empty array before filtering.
            foreach ( SidebarItem item in ( e.NewItems ?? new object[] { } ).OfType<SidebarItem>() )
                AddTab( item );
            foreach ( SidebarItem item in ( e.OldItems ?? new object[] { } ).OfType<SidebarItem>() )
                RemoveTab( item );
        }

        private void RemoveTab( SidebarItem item )
        {
            throw new NotSupportedException();
        }

        private void AddTab( SidebarItem item )
        {
            ToggleButton button = new ToggleButton(); 
            ThemeManager.SetStyleKey( button, "DesignerNew.SidebarButton" );
            button.Content = item.Name;
            button.Tag = item;
            button.IsThreeState = false;
            button.IsChecked = false;
            button.Checked += OnButtonChecked;
            button.Unchecked += OnButtonUnchecked;

            // Builds the item's view up front, so lazily created views such as the explorer's tree
            // exist before any button is checked.
            item.GetView();

            Children.Add( button );
        }

        private void OnButtonChecked( object sender, RoutedEventArgs e )
        {
            if ( sender is ToggleButton && sender != currentViewProvider )
            {
                // currentViewProvider is switched before unchecking the old button, so the
                // Unchecked handler that this triggers sees a sender other than the current one
                // and returns without clearing the selection or reporting a null view.
                ToggleButton oldCurrentViewProvider = currentViewProvider;
                currentViewProvider = (ToggleButton)sender;
                if ( oldCurrentViewProvider != null )
                    oldCurrentViewProvider.IsChecked = false;
                UpdateCurrentView();
            }
        }

        private void OnButtonUnchecked( object sender, RoutedEventArgs e )
        {
            // Unchecks caused by switching to another button are ignored here; only unchecking the
            // current button clears the view.
            if ( sender != currentViewProvider )
                return;
            currentViewProvider = null;
            UpdateCurrentView();
        }

        internal event Action<SidebarGroupView, FrameworkElement> ViewChanged
        {
            add
            {
                Action<SidebarGroupView, FrameworkElement> handler = viewChangedCallback;
                Action<SidebarGroupView, FrameworkElement> trackedHandler;
                do
                {
                    trackedHandler = handler;
                    Action<SidebarGroupView, FrameworkElement> combinedHandler = (Action<SidebarGroupView, FrameworkElement>) Delegate.Combine( trackedHandler, value );
                    handler = System.Threading.Interlocked.CompareExchange<Action<SidebarGroupView, FrameworkElement>>(ref viewChangedCallback, combinedHandler, trackedHandler);
                } while (handler != trackedHandler);
            }
            remove
            {
                Action<SidebarGroupView, FrameworkElement> handler = viewChangedCallback;
                Action<SidebarGroupView, FrameworkElement> trackedHandler;
                do
                {
                    trackedHandler = handler;
                    Action<SidebarGroupView, FrameworkElement> combinedHandler = (Action<SidebarGroupView, FrameworkElement>) Delegate.Remove( trackedHandler, value );
                    handler = System.Threading.Interlocked.CompareExchange<Action<SidebarGroupView, FrameworkElement>>(ref viewChangedCallback, combinedHandler, trackedHandler );
                } while (handler != trackedHandler);
            }
        }

        private void UpdateCurrentView()
        {
            if ( viewChangedCallback != null )
            {
                // Sends the tagged item's view, or null when nothing is checked or the Tag holds
                // no SidebarItem.
                viewChangedCallback( this, ( currentViewProvider != null && ( currentViewProvider.Tag as SidebarItem ) != null ? ( (SidebarItem)currentViewProvider.Tag ).GetView() : null ) );
            }
        }

        internal void SelectItem( SidebarItem sidebarItem )
        {
            foreach ( ToggleButton button in Children.OfType<ToggleButton>() )
            {
                // Matches by reference against Tag; setting IsChecked raises Checked, which runs
                // the same switching as a click, and an item with no button leaves the selection
                // unchanged.
                if ( button != null && button.Tag == sidebarItem )
                {
                    button.IsChecked = true;
                    return;
                }
            }
        }

        internal string GetCurrentViewName()
        {
            if ( currentViewProvider != null && currentViewProvider.Tag is SidebarItem )
                return ( (SidebarItem)currentViewProvider.Tag ).Name;
            return null;
        }
    }
}
