namespace Welnotec.Components.Test {
    
    
    /// <summary>
    /// TimerExit
    /// </summary>
    public partial class TimerExit : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.TextBlock lblMessage;
        
        internal System.Windows.Controls.CheckBox chkTurnOff;
        
        private bool _contentLoaded;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/welnotec.components;component/Test/TimerExit.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.lblMessage = ((System.Windows.Controls.TextBlock)(this.FindName("lblMessage")));
            this.chkTurnOff = ((System.Windows.Controls.CheckBox)(this.FindName("chkTurnOff")));
        }
    }
}
