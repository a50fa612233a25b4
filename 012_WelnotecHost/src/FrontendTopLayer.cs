/*
 * Centers its content in the top-most layer group and shows the themed window overlay behind it.
 */
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

namespace Welnotec.Host
{
    internal class FrontendTopLayer : SilverLayer
    {
        public FrontendTopLayer()
        {
            this.LayoutStrategy = new CenterLayoutStrategy();
            this.LayerGroupId = "TopMost";
            this.ShowOverlay = true;
            this.OverlayStyle = ThemeManager.Instance.GetStyle("SilverWindowOverlay");
        }
    }
}
