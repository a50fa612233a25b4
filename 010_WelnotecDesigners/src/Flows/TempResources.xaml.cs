/*
 * A single private instance is created by the static field initializer; TempLinkLayerTargetStyle
 * reads "TempLinkLayerTarget" from its resources and returns null if that entry is missing or is
 * not a Style.
 */
namespace Welnotec.Designers.Flows {
    using System.Windows;
    using System.Windows.Controls;
    using NorbeTix.UI.Themes;

    public partial class TempResources : UserControl {
        private TempResources() {
            InitializeComponent();
        }

        internal static Style TempLinkLayerTargetStyle {
            get {
                return TempResources.Instance.Resources["TempLinkLayerTarget"] as Style;
            }
        }

        private static TempResources Instance = new TempResources();
    }
}
