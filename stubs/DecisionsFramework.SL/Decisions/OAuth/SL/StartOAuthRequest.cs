// Stand-in for the OAuth module's client control (Decisions.OAuth.SL.StartOAuthRequest): the content of the
// "create and store OAuth credentials" dialog. It lists the providers it is given; the chosen one is
// SelectedProvider.
using System.Windows.Controls;
using Decisions.OAuth;

namespace Decisions.OAuth.SL
{
    public class StartOAuthRequest : UserControl
    {
        private readonly ListBox providers = new ListBox { MinHeight = 100, DisplayMemberPath = "EntityName" };

        public StartOAuthRequest()
        {
            Content = providers;
        }

        public void SetProviders(OAuthProvider[] allProviders)
        {
            providers.ItemsSource = allProviders;
        }

        public OAuthProvider SelectedProvider
        {
            get { return providers.SelectedItem as OAuthProvider; }
        }
    }
}
