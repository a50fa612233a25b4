/*
 * Full-screen lock layer that shows a LockControl in the reserved layer group with an overlay. It
 * lays out its own content, so the control fills the area it is given.
 */
#region

using System.Windows;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

#endregion

namespace Welnotec.Core.Layers {
    public sealed class LockWindow : SilverLayer, ISilverLayerLayoutStrategy {

        public LockWindow() {
            Content = new LockControl(); 

            LayerGroupId = "reserved";
            LayoutStrategy = this;
            ShowOverlay = true;
            OverlayStyle = ThemeManager.Instance.GetStyle("SilverLockWindowOverlay");
        }

        public Rect ArrangeContent(FrameworkElement content, Size finalSize) {
            Rect layoutRect = new Rect(0, 0, finalSize.Width, finalSize.Height);

            // Width and Height are assigned only when they differ, since each assignment
            // invalidates layout.
            if (finalSize.Width != Content.Width)
                Content.Width = finalSize.Width;

            if (finalSize.Height != Content.Height)
                Content.Height = finalSize.Height;

            content.Arrange(layoutRect);

            return layoutRect;
        }
    }
}
