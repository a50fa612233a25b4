/*
 * Shows the tag tooltip as a layer attached to the rectangle of a given element, with its content
 * pinned to the top-left before display.
 */
namespace NorbeTix.UI.Controls
{
    using System.Windows;

    using NorbeTix.UI.Themes;
    using NorbeTix.UI.Controls.Layers;

    internal class TagToolTipLayer : SilverLayer
        {
            internal void Show(FrameworkElement stickTo)
            {
                this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(stickTo), 0, double.NaN, double.NaN, -2, false, false);

                Content.VerticalAlignment = VerticalAlignment.Top;
                Content.HorizontalAlignment = HorizontalAlignment.Left;
                this.Show();
            }
        }
}
