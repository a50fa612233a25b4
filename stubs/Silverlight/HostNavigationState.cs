// Stands in for Silverlight's SilverlightHost.NavigationState and NavigationStateChanged: the fragment of the
// hosting page's address (after '#') that the application reads and writes for deep links. Setting it raises
// NavigationStateChanged, as the browser does when the user goes back or forward.
namespace System.Windows.Interop
{
    public partial class SilverlightHost
    {
        private string navigationState = string.Empty;

        public string NavigationState
        {
            get { return navigationState; }
            set
            {
                string previous = navigationState;
                navigationState = value ?? string.Empty;
                if (previous != navigationState && NavigationStateChanged != null)
                    NavigationStateChanged(this, new NavigationStateChangedEventArgs(previous, navigationState));
            }
        }

        public event EventHandler<NavigationStateChangedEventArgs> NavigationStateChanged;
    }
}
