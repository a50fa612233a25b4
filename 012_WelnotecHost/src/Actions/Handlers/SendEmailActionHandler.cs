/*
 * Lets the user compose an email prefilled from a SendEmailAction and sends it for one entity or
 * several. Both public Execute methods share ShowSendEmailDialog and pass it a callback that
 * differs only in the service call it makes: the single call with the action's unique name and the
 * entity ID, or the batch call with every selected entity action. The callback runs only when the
 * dialog is closed with OK; it then submits on a background thread and raises completion on the UI
 * thread. Cancelling sends nothing and raises no completion.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Data.DataTypes;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;
using static NorbeTix.UI.SilverServices;
using Welnotec.Core.Helpers;
using Welnotec.Host.Actions.UI;
using DecisionsFramework;

namespace Welnotec.Host.Actions.Handlers {
	public class SendEmailActionHandler : BaseActionHandler, IMultipleActionHandler {
		/// <summary>
		/// Window identifier handed to the dialog setup for this email dialog.
		/// </summary>
		internal const string WINDOW_ID = "SendEmailActionDialog";

		#region Protected Overrides Functions

		/// <summary>
		/// Shows the edit dialog
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="action"></param>
		/// <param name="folderID"></param>
		/// <param name="sendEmailCallBack"></param>
		private void ShowSendEmailDialog( AbstractUserContext userContext,
                                          DecisionsFramework.ServiceLayer.Actions.BaseActionType action,
		                                  string folderID, //not used in this implementation
                                          Action<SimpleEmail> sendEmailCallBack ) {
			// Direct cast, so an action of any other type throws InvalidCastException before any
			// dialog is created.
			SendEmailAction emailAction = (SendEmailAction)action;
			
			OKCancelDialog dialog = new OKCancelDialog();
			
			// NaN width and height mean automatic size in Silverlight layout, so together with
			// stretch alignment the editor fills the resizable dialog.
			SendEmailControl editor = new SendEmailControl() {
				                                                 VerticalContentAlignment   = VerticalAlignment.Stretch,
																 VerticalAlignment = VerticalAlignment.Stretch,
				                                                 HorizontalAlignment        = HorizontalAlignment.Stretch,
				                                                 HorizontalContentAlignment = HorizontalAlignment.Stretch,
				                                                 Width                      = double.NaN,
				                                                 Height                     = double.NaN,
				                                                 ShowAttachment = true
			                                                 };

			dialog.CanResize = true;
			// HTML mode, matching the HtmlBody prefill below.
			editor.Setup( TextType.Html );
			
			// Each field is copied only when the action supplies a non-null value, leaving the
			// editor's own default otherwise.
			if( emailAction.Body != null ) {
				editor.HtmlBody = emailAction.Body;
			}

			if( emailAction.Subject != null ) {
				editor.Subject = emailAction.Subject;
			}

			if( emailAction.Attachment != null ) {
				editor.File = emailAction.Attachment;
			}

			if( emailAction.To != null ) {
				editor.To = emailAction.To;
			}

			// Titled "Send Email" with the editor as content and a 400 by 300 size.
			dialog.SetupDialog( "Send Email", "", editor, WINDOW_ID, new Size( 400, 300 ) );
			
			dialog.Closed += ( a, b ) => {
				                 // DialogResult is nullable; only an explicit true counts as OK,
				                 // while null or false drop the email.
				                 if( dialog.DialogResult.HasValue && dialog.DialogResult.Value ) {
					                 // The email is built from the editor's fields as they stand
					                 // at close time, including any edits to the prefilled values.
					                 SimpleEmail requestedEmail = new SimpleEmail {                          
						                                                              To       = editor.To,
						                                                              Subject  = editor.Subject,
						                                                              HtmlBody = editor.HtmlBody,
						                                                              TextBody = editor.TextBody
					                                                              };
					                 // Attachments stay unset when no file is chosen; otherwise
					                 // they hold a one-element array with that file.
					                 if( editor.File != null ) {
						                 requestedEmail.Attachments = new FileData[] { editor.File };
					                 }

					                 // Invoked from the Closed handler; the background submission
					                 // lives inside the callback supplied by Execute.
					                 sendEmailCallBack( requestedEmail );
				                 }
			                 };
			
			dialog.Show();
		}

		#endregion

		#region Public Overrides Functions

		public  override void Execute( AbstractUserContext userContext,
                                       DecisionsFramework.ServiceLayer.Actions.BaseActionType action,
		                               string entityID,
		                               string entityTypeName,
		                               string folderID ) {
			ShowSendEmailDialog( userContext, 
			                     action, 
			                     folderID,
			                     data => SilverInvoker.SafeExecuteAsync( () => {
				                     // Sends the email for one entity, identified by the action's
				                     // unique name and the entity ID.
				                     CommonActionService.ProcessSendEmailAction( userContext, action.ActionUniqueName, entityID, data );
				                     SilverInvoker.SafeExecuteUI( OnExecutionCompleted );
			                     } ) );
		}

		public void Execute( AbstractUserContext userContext, 
		                     BaseActionType action, 
		                     EntityActionInfo[] actionIds, 
		                     string folderID ) {

			ShowSendEmailDialog( userContext, 
			                     action, 
			                     folderID, 
			                     data =>
			                     SilverInvoker.SafeExecuteAsync(
					                     () => {
						                     // Converts all selected entity infos into entity
						                     // actions and sends the same email for each in one
						                     // batch call.
						                     CommonActionService.ProcessMultiSendEmailAction( userContext,
						                                                                      ActionMessageUtils.GetEntityActions( actionIds ),
						                                                                      data );
						                     SilverInvoker.SafeExecuteUI( OnExecutionCompleted );
					                     } ) );
		}

		#endregion
	}
}
