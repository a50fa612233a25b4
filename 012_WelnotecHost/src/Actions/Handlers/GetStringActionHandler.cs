/*
 * Collects text from a string edit dialog and submits it for one entity or several, optionally
 * refusing empty input. The not-empty rule is enforced in three places: the dialog's
 * AcceptFunction, which keeps the dialog open by returning false, and both AfterAcceptDialog
 * overloads, which show the same warning and skip submission. The single-ID overrides wrap the ID
 * in a one-element array and delegate to the array overloads. Submission runs on a background
 * thread and completion is raised on the UI thread.
 */
using System;
using System.Windows.Browser;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using Welnotec.Core.Helpers;
using Welnotec.Host.Actions.UI;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Actions;

namespace Welnotec.Host.Actions.Handlers {
	public class GetStringActionHandler : BasicGetDataMultipleActionHandler< GetStringAction, StringEditDialog > {
		protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, StringEditDialog dialog, GetStringAction action ) {
			BeforeShowDialog( userContext, new[] {
				                                     ActionMessageUtils.BuildEntityActionInfo( null, entityID, action.ActionUniqueName )
			                                     }, dialog, action );
		}

		protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, StringEditDialog dialog, GetStringAction action ) {
			// With the rule on, null or "" stops here with a warning; whitespace-only text passes,
			// because IsNullOrEmpty does not trim.
			if( action.EnforceNotEmptyRule && String.IsNullOrEmpty( dialog.GetAnswer() ) ) {
				MessageDialog.Show( "Text cannot be empty", MessageDialogIcon.Exclamation );
			}
			else {
				AfterAcceptDialog( userContext, new[] {
					                                      ActionMessageUtils.BuildEntityActionInfo( null, entityID, action.ActionUniqueName )
				                                      }, dialog, action );
			}

		}

		protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, StringEditDialog dialog, GetStringAction action ) {
			dialog.ShowCopyText = action.ShowCopyText;
			// The action's text type is passed so the dialog edits in the matching mode, prefilled
			// with the current answer.
			dialog.SetupDialog( action.Title, action.Label, action.CurrentAnswer, action.TextType );
			// Returning false from this function rejects the accept and shows the warning; true
			// lets the dialog accept the answer.
			dialog.AcceptFunction = answer => {
				                        if( action.EnforceNotEmptyRule && String.IsNullOrEmpty( answer ) ) {
					                        MessageDialog.Show( "Text cannot be empty", MessageDialogIcon.Exclamation );
											return false;
				                        }
				                        return true;
				                       };
		}
		protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, StringEditDialog dialog, GetStringAction action ) {
			// Read once on the UI thread; the same value is checked below and then captured by the
			// asynchronous lambda.
			var answer = dialog.GetAnswer();
			if( action.EnforceNotEmptyRule && String.IsNullOrEmpty( answer ) ) {
				MessageDialog.Show( "Text cannot be empty", MessageDialogIcon.Exclamation );
			}
			else {
				SilverInvoker.SafeExecuteAsync( () => {
					                                // More than one entity goes through the batch call,
					                                // exactly one through the single call with its
					                                // action and entity IDs; an empty array submits
					                                // nothing yet completion is still raised.
					                                if( entities.Length > 1 ) {
						                                CommonActionService.ProcessMultiTextAction( userContext,
						                                                                            ActionMessageUtils
							                                                                            .GetEntityActions(
								                                                                            entities ),
						                                                                            answer );
					                                }
					                                else if( entities.Length == 1 ) {
						                                CommonActionService.ProcessTextAction( userContext, entities[0].ActionID,
						                                                                       entities[0].EntityID,
						                                                                       answer );
					                                }

					                                // Completion runs on the UI thread after the service
					                                // call returns, and is never reached when the
					                                // empty-text check above fails.
					                                SilverInvoker.SafeExecuteUI( OnExecutionCompleted );
				                                } );
			}
		}
	}
}
