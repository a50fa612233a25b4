/*
 * Non-modal layer that closes on its own and holds a report grid preview with a soft dark drop
 * shadow. Each Show call builds a new attached layout around the target, then opens the layer. A
 * UIElement target is first wrapped as a GlobalRectangle.
 */
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Controls.Layers;
using System.Windows.Media.Effects;
using System.Windows.Media;

namespace Welnotec.Controls.ReportDesigner
{
    public sealed class ReportPreviewToolTipLayer : SilverLayer
    {
        public ReportDataGridPreview PreviewControl { get; private set; }

        public ReportPreviewToolTipLayer()
        {
            Content = PreviewControl = new ReportDataGridPreview();
            Content.Effect = new DropShadowEffect
                                 {
                                     BlurRadius = 6,
                                     Color = Color.FromArgb(0xFF, 0x34, 0x34, 0x34),
                                     ShadowDepth = 0
                                 } ;
            PreviewControl.VerticalAlignment = VerticalAlignment.Top;
            PreviewControl.HorizontalAlignment = HorizontalAlignment.Left;

            ShowOverlay = false;
            AutoClose = true;
        }

        public void Show(UIElement target)
        {
            Show(new GlobalRectangle(target));
        }

        public void Show(GlobalRectangle target)
        {
            // The offsets are 30 on the left and 0 at the bottom, with top and right left unset as
            // NaN. The preview copies the target's width only while no explicit Width is set on
            // it.
            LayoutStrategy = new AttachedLayoutStrategy(target, 30, double.NaN, double.NaN, 0, double.IsNaN(PreviewControl.Width), false);
            Show();
        }
    }
}
