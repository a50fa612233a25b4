/*
 * A ChildWindow that acts as a generic IWelnotecActionDialog, where OK and Cancel report the
 * user's choice through DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using Welnotec.Core.Actions;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Host.Actions.UI
{
    public partial class WelnotecDialog : ChildWindow, IWelnotecActionDialog
    {
        public WelnotecDialog()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a ChildWindow closes it, and the caller reads true for OK or
            // false for Cancel.
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

		/// <summary>
		/// Required by IWelnotecActionDialog. This dialog needs no setup from these arguments.
		/// </summary>
		public void SetupDialog(AbstractUserContext userContext, SilverlightAction action, string entityID, string entityTypeName)
		{
		}
    }
}
