/*
 * An overlay layer, centred and in the "Disconnected" layer group, drawn with the theme's
 * "SilverWindowOverlay" style.
 */
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

namespace Welnotec.Host
{
    public partial class DisconnectedLayer : SilverLayer
    {

        public DisconnectedLayer()
        {
            this.LayoutStrategy = new CenterLayoutStrategy();
            LayerGroupId = "Disconnected";
            ShowOverlay = true;
            this.OverlayStyle = ThemeManager.Instance.GetStyle("SilverWindowOverlay");
        }
    }
}
