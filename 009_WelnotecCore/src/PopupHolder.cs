/*
 * Shows one popup, built lazily, that covers the whole host area with a backdrop and a rounded
 * panel holding a caption, caller-supplied content and an optional Close button. The first
 * ShowPopup builds the visual tree once and keeps its parts in fields; later calls only swap
 * caption, content and button visibility. A host Resized subscription keeps the backdrop sized to
 * the host. HidePopup and ShowCloseButton marshal their work onto the dispatcher. The Close button
 * only raises the Close event, leaving hiding to its subscribers.
 */
namespace Welnotec.Core
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public sealed class PopupHolder
    {
        private Popup pop = null;
        private FrameworkElement popBack = null;
        private ContentControl content = null;
        private TextBlock caption = null;
        private Button btnClose = null;

        public PopupHolder()
        {
            // Subscribed before any popup exists; HostResized ignores events until EnsurePopup has
            // built the backdrop.
            Application.Current.Host.Content.Resized += HostResized;
        }

        private void HostResized(object sender, EventArgs args)
        {
            if (this.popBack == null)
            {
                return;
            }

            // The backdrop grid takes the host's full actual size, so its star rows and columns
            // have the whole area to split around the panel and keep it centred.
            this.popBack.Width = Application.Current.Host.Content.ActualWidth;
            this.popBack.Height = Application.Current.Host.Content.ActualHeight;
        }

        public void ShowPopup(string caption, UIElement element)
        {
            ShowPopup(caption, element, true);
        }

        /// <summary>
        /// Touches UI elements directly, so it must run on the UI thread, unlike HidePopup and
        /// ShowCloseButton.
        /// </summary>
        public void ShowPopup(string caption, UIElement element, bool showCloseButton)
        {
            EnsurePopup();
            if (this.content == null)
            {
                return;
            }

            btnClose.Visibility = showCloseButton ? Visibility.Visible : Visibility.Collapsed;

            this.caption.Text = caption;
            this.content.Content = element;
            this.pop.IsOpen = true;

        }

        public void HidePopup()
        {
            if (this.content == null)
            {
                return;
            }
            // Queued with BeginInvoke so HidePopup can be called from any thread; the close
            // happens later on the UI thread, after this call returns.
            this.pop.Dispatcher.BeginInvoke( SafeHidePopup);
        }

        private void SafeHidePopup()
        {
            this.pop.IsOpen = false;
            // Clearing Content detaches the element, so the same element can be given another
            // parent or shown again later.
            this.content.Content = null;
        }

        public void ShowCloseButton()
        {
            if (this.btnClose == null)
            {
                return;
            }
            // Deferred through the dispatcher like HidePopup; it only reveals the button and never
            // hides it.
            this.btnClose.Dispatcher.BeginInvoke(SafeShowCloseButton);

        }
         void SafeShowCloseButton()
        {
            btnClose.Visibility = Visibility.Visible;
        }

        private void EnsurePopup()
        {
            // Built once; every later call reuses the same popup, grid and controls.
            if (this.pop != null)
            {
                return;
            }

            //If new controls need to be added here, be sure to change row and column defintions and use *'s as needed for positioing
            Grid g = new Grid();
            g.Background = new SolidColorBrush(Color.FromArgb(66, 66, 66, 99));
            // Columns run star, 10 px, Auto, 10 px, star; the two equal star columns share the
            // leftover width, keeping the Auto middle column centred.
            g.ColumnDefinitions.Add(new ColumnDefinition());
            g.ColumnDefinitions[0].Width=new GridLength(1, GridUnitType.Star);
            g.ColumnDefinitions.Add(new ColumnDefinition());
            g.ColumnDefinitions[1].Width = new GridLength(10, GridUnitType.Pixel);
            g.ColumnDefinitions.Add(new ColumnDefinition());
            g.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Auto);
            g.ColumnDefinitions.Add(new ColumnDefinition());
            g.ColumnDefinitions[3].Width = new GridLength(10, GridUnitType.Pixel);
            g.ColumnDefinitions.Add(new ColumnDefinition());
            g.ColumnDefinitions[4].Width = new GridLength(1, GridUnitType.Star);
            // Rows run star, 30 px caption row, Auto content row, Auto close-button row, star; the
            // two star rows centre the panel vertically.
            g.RowDefinitions.Add(new RowDefinition());
            g.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            g.RowDefinitions.Add(new RowDefinition());
            g.RowDefinitions[1].Height = new GridLength(30, GridUnitType.Pixel);
            g.RowDefinitions.Add(new RowDefinition());
            g.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Auto);
            g.RowDefinitions.Add(new RowDefinition());
            g.RowDefinitions[3].Height = new GridLength(0, GridUnitType.Auto);
            g.RowDefinitions[3].MinHeight = 10; //Min size to ensure close button has enough visible space accross all browsers
            g.RowDefinitions.Add(new RowDefinition());
            g.RowDefinitions[4].Height = new GridLength(1, GridUnitType.Star);

            
            pop = new Popup();
            this.popBack = g;
            pop.Child = g;

            UIElement rootElement = Application.Current.RootVisual;
            // The popup joins the root's panel: the RootPanel of an ISilverContext root, or the
            // root itself when it is a Panel.
            Panel rootPanel = rootElement is NorbeTix.UI.Contexts.ISilverContext ? ((NorbeTix.UI.Contexts.ISilverContext)rootElement).RootPanel : rootElement as Panel;
                if (rootPanel != null)
                {
                    rootPanel.Children.Add(this.pop);
                }

            if (Application.Current.RootVisual is FrameworkElement)
            {
                FrameworkElement rootE = (FrameworkElement)Application.Current.RootVisual;
                // Shifts the popup back by the root's left and top margin so the backdrop lines up
                // with the host's corner; a root margin of 20,10 gives an offset of -20,-10.
                pop.RenderTransform = new TranslateTransform() { X = -rootE.Margin.Left, Y = -rootE.Margin.Top };
            }

            // add rectangle for overall popup
            Rectangle r = new Rectangle();
            r.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            r.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            r.RadiusX = 7;
            r.RadiusY = 7;
            r.Fill = new SolidColorBrush(Color.FromArgb(200, 238, 197, 145));
            r.Stroke = new SolidColorBrush(Colors.Brown);
            // Added first so it is drawn beneath the content, button and caption. Its span covers
            // columns 1 to 3 and rows 1 to 3, gutters included, forming the rounded panel.
            g.Children.Add(r);
            Grid.SetColumn(r, 1);
            Grid.SetColumnSpan(r, 3);
            Grid.SetRow(r, 1);
            Grid.SetRowSpan(r, 3);

            this.content = new ContentControl();
            g.Children.Add(this.content);
            Grid.SetColumn(this.content, 2);
            Grid.SetRow(this.content, 2);

            this.btnClose = new Button();
            this.btnClose.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            this.btnClose.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            this.btnClose.Margin = new Thickness(5);
            this.btnClose.Content = "Close";
            this.btnClose.Width = 75;
            this.btnClose.Click += OnClosePopButtonClick;
            g.Children.Add(this.btnClose);

            Grid.SetColumn(this.btnClose, 2);
            // Placed in the row with the 10-pixel minimum height, right-aligned beneath the
            // content.
            Grid.SetRow(this.btnClose, 3);

            this.caption = new TextBlock();
            this.caption.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            this.caption.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            this.caption.FontWeight = System.Windows.FontWeights.Bold;
            this.caption.FontSize *= 1.1;
            this.caption.Foreground = new SolidColorBrush(Color.FromArgb(255, 92, 51, 23));
            g.Children.Add(this.caption);
            Grid.SetColumn(this.caption, 2);
            Grid.SetRow(this.caption, 1);

            // Sizes the backdrop now, since no Resized event may arrive before the first show.
            this.HostResized(this, EventArgs.Empty);
        }

        private void OnClosePopButtonClick(object sender, RoutedEventArgs e)
        {
            // Only raises Close; the popup stays open unless a handler calls HidePopup.
            if (this.Close != null)
            {
                this.Close(this, EventArgs.Empty);
            }
        }

        public event EventHandler Close;
    }
}
