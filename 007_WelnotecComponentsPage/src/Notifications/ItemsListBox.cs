/*
 * ListBox that hides a separator text block in the item whose load completes the count, and
 * forwards clicks from a button inside each item as SubItemClicked. Every generated container gets
 * ItemContainerStyle and a Loaded handler that does this wiring.
 * NotificationItemForegroundConvertor turns a read flag into a color or font-style string, chosen
 * by the converter parameter.
 */
using System.Windows;
using System.Windows.Controls;
using Welnotec.Controls.Helpers;
using System;
using System.Windows.Data;
using System.Globalization;

namespace Welnotec.Components.Page.Notifications
{
    public class ItemsListBox : ListBox
    {
        private TextBlock _textBlock;
        /// <summary>
        /// Counts item Loaded events and is reset to zero when it reaches Items.Count.
        /// </summary>
        private int count = 0;

        protected override DependencyObject GetContainerForItemOverride()
        {
            var lbItem = new ListBoxItem();

            if (ItemContainerStyle != null)
            {
                lbItem.Style = ItemContainerStyle;
            }

            lbItem.Loaded += item_Loaded;
            return lbItem;
        }

        private void item_Loaded(object sender, RoutedEventArgs e)
        {
            count++;
            var item = sender as ListBoxItem;

            var _textBlocks = ControlTreeHelper.FindDownInTree(item, typeof(TextBlock));
            if (_textBlocks != null && _textBlocks.Length > 0)
            {
                foreach (TextBlock tb in _textBlocks)
                {
                    if (tb.Name == "HideComa")
                    {
                        _textBlock = tb;
                    }
                }
                // When the loaded count equals Items.Count, the last "HideComa" block found is
                // collapsed. With three items, the third Loaded event hides the one in that item.
                if (count == Items.Count)
                {
                    _textBlock.Visibility = System.Windows.Visibility.Collapsed;
                    count = 0;
                }
            }

            var buttons = ControlTreeHelper.FindDownInTree(item, typeof(Button));
            // Each item template must contain a Button or this indexing throws; only the first
            // Button found is wired.
            Button subButtonTemplate = buttons[0] as Button;
            subButtonTemplate.Click += subButton_Click;
        }

        private void subButton_Click(object sender, RoutedEventArgs e)
        {
            InvokeOnSubClicked(sender, e);
        }

        public event RoutedEventHandler SubItemClicked;
        private void InvokeOnSubClicked(object sender, RoutedEventArgs routedEventArgs)
        {
            // The local copy keeps the null check and the call on the same delegate even if a
            // subscriber detaches in between.
            var tempSubItemClicked = SubItemClicked;
            if (tempSubItemClicked != null)
            {
                tempSubItemClicked(sender, routedEventArgs);
            }
        }
    }
    public class NotificationItemForegroundConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isRead = (bool)value;
            // The parameter selects the output: "forForeground" gives a color string, "forItalic"
            // gives a font style, and anything else gives null. A null parameter throws.
            if (parameter.ToString() == "forForeground")
            {
                if (!isRead)
                    return "#626262"; //black if isread=true else lightgray
                else
                    return "#000000";
            }
            else if (parameter.ToString() == "forItalic")
            {
                if (!isRead)
                    return "Italic"; //Normal if isread=true else Italic
                else
                    return "Normal";
            }
            else
                return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
