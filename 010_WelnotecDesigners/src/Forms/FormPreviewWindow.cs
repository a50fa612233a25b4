/*
 * Child window that shows a FormPreviewSurface and follows its property changes. The surface's
 * window size becomes the window's Width and Height, and its form title becomes the window title.
 * After the template is applied, a scroll viewer named scrollViewer is looked up and its scroll
 * bars are disabled for any dimension left unset.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

namespace Welnotec.Designers.Forms
{
    public class FormPreviewWindow : SilverChildWindow
    {
        private FormPreviewSurface surface;
        private ScrollViewer scrollViewer;

        public FormPreviewWindow(FormPreviewSurface surface)
        {
            ThemeManager.SetStyleKey(window.Content, "FormPreviewDesignerWindow");
            CanMaximize = true;
            CanResize = false;
            CanClose = true;
            this.surface = surface;
            this.surface.PropertyChanged += OnSurfacePropertyChanged;
            Content = this.surface;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Searches the parent's visual descendants; if none matches, scrollViewer stays null
            // and UpdateScrollViewer does nothing.
            scrollViewer = this.Parent.GetVisualDescendants()
                .FirstOrDefault(obj => obj is ScrollViewer && ((FrameworkElement) obj).Name == "scrollViewer") as ScrollViewer;
            UpdateScrollViewer();
        }

        private void UpdateScrollViewer()
        {
            // Runs only from OnApplyTemplate, so it reflects Width and Height as they are at that
            // moment. Scroll bars are only ever disabled here, never re-enabled.
            if (scrollViewer != null)
            {
                if (Double.IsNaN(Width))
                {
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
                if (Double.IsNaN(Height))
                {
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
            }
        }

        private void OnSurfacePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WindowSize")
            {
                Size size = surface.WindowSize;
                // Infinity and 0 become NaN, and NaN passes through unchanged, so a size of 800 by
                // 0 gives Width 800 and an automatic Height.
                Width = (!double.IsInfinity(size.Width) && size.Width != 0) ? size.Width : Double.NaN;
                Height = (!double.IsInfinity(size.Height) && size.Height != 0) ? size.Height : Double.NaN;
                SilverWindow.RestoreWindow(window.Content);
            }
            if (e.PropertyName == "WindowTitle")
            {
                WindowTitle = surface.FormTitle;
            }
        }

    }
}
