/*
 * A user control whose constructor loads its XAML layout and named elements.
 */
namespace Welnotec.Components.Test {
    
    public partial class TimerExit : System.Windows.Controls.UserControl {
        
        public TimerExit() {
            // Sets lblMessage and chkTurnOff, which are null until this call.
            InitializeComponent();
        }
    }
}
