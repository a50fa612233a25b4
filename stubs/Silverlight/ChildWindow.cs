// Stands in for Silverlight's System.Windows.Controls.ChildWindow: a modal window shown over the page.
// Here it is shown in a plain WPF window owned by the main window; closing that window closes it.
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// Shows the control in a separate WPF window, owned by the main window when that is visible,
    /// instead of over an overlay inside the page as in Silverlight; OverlayBrush, OverlayOpacity
    /// and HasCloseButton are stored but change nothing. Closing the WPF window goes through Close,
    /// and a Closing handler that cancels keeps it open.
    /// </summary>
    public class ChildWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(ChildWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty HasCloseButtonProperty =
            DependencyProperty.Register("HasCloseButton", typeof(bool), typeof(ChildWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty OverlayBrushProperty =
            DependencyProperty.Register("OverlayBrush", typeof(Brush), typeof(ChildWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty OverlayOpacityProperty =
            DependencyProperty.Register("OverlayOpacity", typeof(double), typeof(ChildWindow), new PropertyMetadata(1.0));

        private bool? dialogResult;

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool HasCloseButton
        {
            get { return (bool)GetValue(HasCloseButtonProperty); }
            set { SetValue(HasCloseButtonProperty, value); }
        }

        public Brush OverlayBrush
        {
            get { return (Brush)GetValue(OverlayBrushProperty); }
            set { SetValue(OverlayBrushProperty, value); }
        }

        public double OverlayOpacity
        {
            get { return (double)GetValue(OverlayOpacityProperty); }
            set { SetValue(OverlayOpacityProperty, value); }
        }

        /// <summary>Setting a result closes the window, as in Silverlight.</summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                dialogResult = value;
                if (IsOpen)
                    Close();
            }
        }

        public bool IsOpen { get; private set; }

        public event EventHandler Closed;
        public event EventHandler<CancelEventArgs> Closing;

        private Window window;

        public void Show()
        {
            IsOpen = true;
            // Title is copied here once, so later changes to it do not show.
            window = new Window { Content = this, Title = Convert.ToString(Title), SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                window.Owner = Application.Current.MainWindow;
            window.Closing += (s, e) =>
            {
                if (window == null)
                    return;
                window = null;
                Close();
                if (IsOpen)
                {
                    e.Cancel = true;
                    window = (Window)s;
                }
            };
            window.Closed += (s, e) => ((Window)s).Content = null;
            window.Show();
            OnOpened();
        }

        public void Close()
        {
            CancelEventArgs args = new CancelEventArgs();
            OnClosing(args);
            if (args.Cancel)
                return;
            IsOpen = false;
            if (window != null)
            {
                Window shown = window;
                window = null;
                shown.Close();
            }
            OnClosed(EventArgs.Empty);
        }

        protected virtual void OnOpened()
        {
        }

        protected virtual void OnClosing(CancelEventArgs e)
        {
            if (Closing != null)
                Closing(this, e);
        }

        protected virtual void OnClosed(EventArgs e)
        {
            if (Closed != null)
                Closed(this, e);
        }
    }
}
