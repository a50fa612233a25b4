/*
 * A list box whose item containers wire the first Button found in their tree, once each item
 * loads, to raise Edit with the button as sender. New containers take ItemContainerStyle when one
 * is set. Edit uses a compare-and-swap add/remove loop, so subscriptions from several threads are
 * not lost.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Welnotec.Controls.Helpers;

namespace Welnotec.Designers.Reports.ReportWizard.Controls
{
    public class SelectedResourcesListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            ListBoxItem item = new ListBoxItem();

            if (ItemContainerStyle != null)
            {
                item.Style = ItemContainerStyle;
            }

            // Loaded can fire again when an item is reloaded, which is why OnItemLoaded detaches
            // before attaching.
            item.Loaded += OnItemLoaded;

            return item;
        }

        private void OnItemLoaded(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            FrameworkElement[] answers = item.FindDownInTree(typeof(Button));

            if (answers != null)
            {
                // Only the first Button found is wired; any other buttons in the template raise
                // nothing.
                Button btnLaunchContext = answers[0] as Button;

                if (btnLaunchContext != null)
                {
                    // Removing first keeps the handler attached just once, however many times
                    // Loaded fires.
                    btnLaunchContext.Click -= editButton_Click;
                    btnLaunchContext.Click += editButton_Click;
                }
            }
        }

        void editButton_Click(object sender, RoutedEventArgs e)
        {
            InvokeOnEdit(sender, e);
        }
        
        RoutedEventHandler interact;
        public event RoutedEventHandler Edit
        {
            add
            {
                RoutedEventHandler handler = interact;
                RoutedEventHandler assumed;
                do
                {
                    assumed = handler;
                    RoutedEventHandler combined = (RoutedEventHandler)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref interact, combined, assumed);
                } while ((object)handler != (object)assumed);
            }
            remove
            {
                RoutedEventHandler handler = interact;
                RoutedEventHandler assumed;
                do
                {
                    assumed = handler;
                    RoutedEventHandler remaining = (RoutedEventHandler)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref interact, remaining, assumed);
                } while ((object)handler != (object)assumed);
            }
        }

        /// <summary>
        /// Handlers receive the clicked button, not the list box, as sender.
        /// </summary>
        private void InvokeOnEdit(object sender, RoutedEventArgs routedEventArgs)
        {
            RoutedEventHandler handle = interact;
            if (handle != null) handle(sender, routedEventArgs);
        }
        
    }
}
