/*
 * Hosts an ImpersonateUserDialog in a movable, resizable child window. When the content raises
 * DialogClosed with a confirmed result, the window either ends the current impersonation or
 * impersonates the selected user, and then closes. The title and the content's IsImpersonating
 * flag are read from the account service once, at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;

namespace Welnotec.Host.Views
{
    public class ImpersonateDialog : SilverChildWindow
    {

	    ImpersonateUserDialog content;

		public ImpersonateDialog()
			: base()
		{
			this.CanClose = true;
			this.CanMove = true;
			this.CanResize = true;
			this.CanMaximize = false;
			this.Height = 150;


			this.Content = content = new ImpersonateUserDialog();
			this.content.DialogClosed += new RoutedEventHandler(OnContentClosed);
			this.content.IsImpersonating = false;

			if (Welnotec.Host.LocalServices.AccountService.Instance.IsImpersonating)
			{
				WindowTitle = "Stop Impersonation";
				content.IsImpersonating = true;
			}
			else
			{
				WindowTitle = "Login As";
			}
		}

		public override void Show()
		{
			content.UpdateDialog();
			base.Show();
			content.Focus();
		}

		private void OnContentClosed(object sender, RoutedEventArgs e)
		{
			if (content.DialogResult)
			{
				if (Welnotec.Host.LocalServices.AccountService.Instance.IsImpersonating)
				{
					Welnotec.Host.LocalServices.AccountService.Instance.CancelImpersonation();
				}
				else
				{
					// A confirmed dialog with no selected user only closes the window.
					if (!string.IsNullOrEmpty(content.SelectedUser))
					{
						Welnotec.Host.LocalServices.AccountService.Instance.ImpersonateUser(content.SelectedUser);
					}
				}
			}
			this.Close();
		}
    }
}
