/*
 * Each NotificationItem becomes a bordered three-column grid row (image, texts, close button), and
 * that row is stacked in one StackPanel that is the control's whole content. The panel's
 * visibility follows the stack: it is shown whenever a notice is added and collapsed once the last
 * one is removed. Every removal handler captures its own Border, so a close button or action
 * removes only the notice it belongs to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NorbeTix.UI.Controls;

namespace Welnotec.Host
{
    /// <summary>
    /// Stacks the notices of the notifications layer, newest on top. Each notice shows its image,
    /// title, description and actions, and is removed by its close button or by one of its actions.
    /// </summary>
    public class NotificationPanel : UserControl
    {
        private readonly StackPanel items = new StackPanel();

        public NotificationPanel()
        {
            this.Content = this.items;
            // Starts collapsed because no notice is stacked yet; AddNotification shows it.
            this.Visibility = Visibility.Collapsed;
        }

        public int Count
        {
            get { return this.items.Children.Count; }
        }

        public void AddNotification(NotificationItem item)
        {
            // A null item throws before anything is built, so the stack stays unchanged.
            if (item == null) throw new ArgumentNullException("item");

            Grid row = new Grid { Margin = new Thickness(4) };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Border notice = new Border { Child = row, BorderThickness = new Thickness(1), BorderBrush = new SolidColorBrush(Colors.Gray), Background = new SolidColorBrush(Colors.White), Margin = new Thickness(0, 0, 0, 4) };

            // Without an image the first Auto column stays empty and takes no width, while the
            // texts still sit in column 1.
            if (!string.IsNullOrEmpty(item.ImageUri))
            {
                Image image = new Image { Width = 32, Height = 32, Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = VerticalAlignment.Top };
                // The address may be absolute or relative; one that can't be parsed throws here,
                // before the notice is inserted.
                image.Source = new BitmapImage(new Uri(item.ImageUri, UriKind.RelativeOrAbsolute));
                row.Children.Add(image);
            }

            StackPanel texts = new StackPanel();
            Grid.SetColumn(texts, 1);
            texts.Children.Add(new TextBlock { Text = item.Title ?? string.Empty, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
            texts.Children.Add(new TextBlock { Text = item.Description ?? string.Empty, TextWrapping = TextWrapping.Wrap });
            if (item.Actions != null && item.Actions.Length > 0)
            {
                // Running one of the actions settles the notice, so it is removed as well.
                foreach (ContextMenuItem action in item.Actions)
                    action.Click += a => this.RemoveNotification(notice);
                texts.Children.Add(new ContextMenuView(item.Actions));
            }
            row.Children.Add(texts);

            Button close = new Button { Content = "x", VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(6, 0, 0, 0) };
            Grid.SetColumn(close, 2);
            // The close button and the actions pass the same Border, so whichever runs first
            // removes it and a later call finds nothing to remove.
            close.Click += (s, e) => this.RemoveNotification(notice);
            row.Children.Add(close);

            // Index 0 puts the newest notice first; visibility is set on every add because the
            // last removal may have collapsed the panel.
            this.items.Children.Insert(0, notice);
            this.Visibility = Visibility.Visible;
        }

        private void RemoveNotification(UIElement notice)
        {
            this.items.Children.Remove(notice);
            // With two notices, closing one keeps the panel visible; only removing the last
            // collapses it.
            if (this.items.Children.Count == 0)
                this.Visibility = Visibility.Collapsed;
        }
    }
}
