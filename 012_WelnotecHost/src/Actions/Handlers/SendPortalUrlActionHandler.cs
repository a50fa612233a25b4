/*
 * Builds an absolute link from the action's relative portal URL and lets the user email it. The
 * private Execute resolves the URL against the current page address, prefills an HTML body holding
 * a single anchor, and, when the dialog is closed with OK and a To address is present, passes the
 * composed email to a callback. The public Execute supplies a callback that sends it through the
 * portal URL service call on a background thread and raises completion on the UI thread. Only
 * single-entity execution is offered.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Core.Helpers;
using Welnotec.Host.Actions.UI;

namespace Welnotec.Host.Actions.Handlers {
	public class SendPortalUrlActionHandler : BaseActionHandler {
		#region Protected Overrides Functions

		/// <summary>
		/// Shows the edit dialog
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="action"></param>
		/// <param name="folderID"></param>
		/// <param name="callback"></param>
		private void Execute( AbstractUserContext userContext, BaseActionType action, string folderID, Action<SimpleEmail> callback ) {
			// Direct cast, so any other action type throws InvalidCastException here.
			var portalAction = (SendPortalUrlAction)action;
			
			string absoluteUrl = "";
			// An empty relative URL is logged as an error but the dialog still opens, with an
			// empty link target.
			if( !string.IsNullOrEmpty( portalAction.RelativeUrl ) ) {
				Uri uri = new Uri( portalAction.RelativeUrl, UriKind.RelativeOrAbsolute );
		        Uri url = new Uri( HtmlPage.Document.DocumentUri, uri );
		        absoluteUrl = url.AbsoluteUri;
			} 
			else {
				new Log( typeof(SendPortalUrlActionHandler) ).LogError( null, "RelativeUrl is null or empty" );
			}

			OKCancelDialog dialog = new OKCancelDialog();
			
			SendEmailControl editor = new SendEmailControl() {
				                                                 VerticalContentAlignment = VerticalAlignment.Stretch,
																 VerticalAlignment = VerticalAlignment.Stretch,
				                                                 HorizontalAlignment = HorizontalAlignment.Stretch,
				                                                 HorizontalContentAlignment = HorizontalAlignment.Stretch,
				                                                 Width = double.NaN,
				                                                 Height = double.NaN
			                                                 };

			dialog.CanResize = true;

			editor.Setup( TextType.Html );
			// The encoded form is used only as link text when no LinkName is set; the href uses
			// the raw URL.
			var encoded = System.Windows.Browser.HttpUtility.HtmlEncode( absoluteUrl );
			editor.HtmlBody = String.Format( "<html><body><p><a href=\"{0}\">{1}</a></p></body></html>", absoluteUrl, String.IsNullOrEmpty( portalAction.LinkName ) ? encoded : portalAction.LinkName );

			// Uses the same window identifier string as the send-email dialog, with a 400 by 300
			// size.
			dialog.SetupDialog( "Send Portal Url", "", editor, "SendEmailActionDialog", new Size( 400, 300 ) );
			
			dialog.Closed += ( a, b ) => {
				                 if( dialog.DialogResult.HasValue && dialog.DialogResult.Value ) {
					                 // An empty To address shows a warning and drops the email;
					                 // since the dialog has already closed, the action must be run
					                 // again.
					                 if( string.IsNullOrEmpty( editor.To ) ) {
						                 MessageDialog.Warn( "Please provide the TO address" );
					                 }
					                 else {
						                 // Unlike the send-email dialog, no attachment is
						                 // collected here.
						                 SimpleEmail requestedEmail = new SimpleEmail {
							                                                              To       = editor.To,
							                                                              Subject  = editor.Subject,
							                                                              HtmlBody = editor.HtmlBody,
							                                                              TextBody = editor.TextBody
						                                                              };
						                 callback( requestedEmail );
					                 }
				                 }
			                 };
			
			dialog.Show();
		}

		#endregion

		#region Public Overrides Functions

		public  override void Execute(AbstractUserContext userContext, 
                                       DecisionsFramework.ServiceLayer.Actions.BaseActionType action, 
		                               string entityID, 
		                               string entityTypeName, 
		                               string folderID ) {
			Execute( userContext, 
			         action, 
			         folderID,
			         data => SilverInvoker.SafeExecuteAsync( () => {
				         CommonActionService.SendPortalUrl( userContext, action.ActionUniqueName, data );
				         SilverInvoker.SafeExecuteUI( OnExecutionCompleted );
			         } ) );
		}

		#endregion
	}
}
