/*
 * Resizable, maximizable and closable window that hosts a preview surface, styling its content
 * with the "SilverChildWindow" theme key.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

namespace Welnotec.Designers.Reports.Preview
{
    public class ReportPreviewWindow : SilverWindowBase
    {
        public ReportPreviewWindow(FrameworkElement surface)
            : base(surface)
        {
            ThemeManager.SetStyleKey(this.Content, "SilverChildWindow");

            this.CanMaximize = true;
            this.CanResize = true;
            this.CanClose = true;
        }
    }
}
