/*
 * Designer part for a horizontal folder timeline whose only own setting, DoNotUseStateColor, is a
 * flag that raises a change notification whenever it is set.
 */
namespace Welnotec.Components.Page.Activity {
    using NorbeTix.UI.Controls;

    public partial class HorizontalFolderTimelineSilverPart : SilverPart {
        private bool _doNotUseStateColor;

        public bool DoNotUseStateColor {
            get {
                return this._doNotUseStateColor;
            }
            set {
                this._doNotUseStateColor = value;
                this.OnPropertyChanged("DoNotUseStateColor");
            }
        }

        public HorizontalFolderTimelineSilverPart() {
            // Loads the layout declared in the part's XAML.
            this.InitializeComponent();
        }
    }
}
