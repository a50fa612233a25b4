namespace NorbeTix.UI.Dialogs
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Media.Animation;
	using NorbeTix.UI.Controls;
	using DecisionsFramework.ServiceLayer.Actions.Common;
	using DecisionsFramework.ServiceLayer.Actions.FileStore;
	using DecisionsFramework.SL;

	/// <summary>
	/// A child window which allows the user to send an email (normally it's to send the page that is currently being
	/// viewed, by I would assume that it could be used to send any page/content.
	/// </summary>
	public partial class SendEmailDialog : SilverChildWindow
    {
		/// <summary>
		/// Initializes the dialog and hooks the button events.
		/// </summary>
        public SendEmailDialog()
        {
            InitializeComponent();

			this.DefaultWindowSize = new Size(480, 320);

			this.HookEvents();
        }


		/// <summary>
		/// Hooks the events necessary for the dialog to work (moved to protected virtual void to allow derived classes to override hooking).
		/// </summary>
		protected virtual void HookEvents()
		{
			// Hook interesting events
            this.btnSend.Click += this.OnSendButtonClick;
            this.btnCancel.Click += this.OnCancelButtonClick;
		}
       

		#region Event Handling


		/// <summary>
		/// Cancels if the cancel button is clicked
		/// </summary>
		private void OnCancelButtonClick(object sender, RoutedEventArgs e)
		{
			this.Close();
		}


		/// <summary>
		/// Checks to see if the "send email" close button has been clicked, if it has then check the data, and send
		/// the mail and close the window.
		/// </summary>
		protected virtual void OnSendButtonClick(object sender, RoutedEventArgs e)
		{
			// Read data off of UI input
			SimpleEmail mail = new SimpleEmail
			{
				To       = this.txtTo.Text,
				Subject  = this.txtSubject.Text,
                HtmlBody = this.txtMessage.GetPortableText(),
                TextBody = this.txtMessage.PlainText
			};
			
			// Validate user data
			List<string> emailErrors = new List<string>();
			if (string.IsNullOrWhiteSpace(mail.To))
				emailErrors.Add("'To' not specified.");
		    else
		    {
		        // Requires a single address; a comma or semicolon separated list of recipients
		        // fails this pattern.
		        Regex r = new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,4}$");
		        if (!r.IsMatch(mail.To))
		            emailErrors.Add("'To' is not in the correct email format");
		    }
				
			if (string.IsNullOrWhiteSpace(mail.Subject))
				emailErrors.Add("'Subject' not specified.");

			if (emailErrors.Count > 0)
			{
				MessageDialog.Error("Validation Errors", String.Join(Environment.NewLine, emailErrors.ToArray()));
				return;
			}
			
			// Send email in a separate thread so that it doesn't hold up the UI.
			this.IsEnabled = false;
			this.btnSend.Content = "Sending...";
			SilverDispatcher.StartThread(this.SendMailAsync, mail);
		}


		/// <summary>
		/// Runs on a worker thread, so every UI change is marshalled back through the dispatcher.
		/// On failure the error is shown and the window is re-enabled so the user can retry.
		/// </summary>
		private void SendMailAsync(SimpleEmail mail)
		{
		    try
		    {
		        SendEmail(mail);
		        SilverDispatcher.Send(this.Close);
            }
		    catch (Exception ex)
		    {
		        SilverErrorPopup.ShowException("Error sending email", ex.Message, ex);

		        SilverDispatcher.Send(() =>
		            {
                        this.IsEnabled = true;
                        this.btnSend.Content = "Send";
                    });
            }
		}

		/// <summary>
		/// Does nothing here, so a successful run just closes the window; derived dialogs override
		/// this to send the mail.
		/// </summary>
		protected virtual void SendEmail(SimpleEmail mail) { }
		#endregion 
    }
}
