/*
 * Shows the layer's content anchored to a given element's on-screen rectangle, pinned to its
 * top-left.
 */
using NorbeTix.UI.Controls.Layers;
using System.Windows;
using NorbeTix.UI;

namespace Welnotec.Designers.Forms
{
    class ValidationToolTipLayer : SilverLayer
    {
        internal void Show(FrameworkElement stickTo)
        {
            // Replaced on every call, so the layer follows whichever element was passed last.
            LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(stickTo), double.NaN, 0, 0, double.NaN, false, false);
            Content.VerticalAlignment = VerticalAlignment.Top;
            Content.HorizontalAlignment = HorizontalAlignment.Left;
            // Runs only after the layout and alignment are set.
            Show();
        }
    }
}
