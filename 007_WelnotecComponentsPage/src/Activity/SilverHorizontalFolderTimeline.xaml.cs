/*
 * Code-behind for a XAML part that adds one boolean property, raising a change notification on
 * every set, even when the value is unchanged.
 */
namespace Welnotec.Components.Page.Activity {
    using NorbeTix.UI.Controls;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    
    
    public partial class SilverHorizontalFolderTimeline : SilverPart {
        
        private bool _doNotUseStateColor;

        public bool DoNotUseStateColor {
            get { return _doNotUseStateColor; }
            set {
                _doNotUseStateColor = value;
                // The string must match the property name exactly, or bindings on
                // DoNotUseStateColor won't refresh.
                OnPropertyChanged("DoNotUseStateColor");
            } 
        } 

        public SilverHorizontalFolderTimeline() {
            // Loads the paired XAML markup.
            this.InitializeComponent();
        }
    }
}
