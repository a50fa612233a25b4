/*
 * Asks the user for a file and submits it for one entity or several. Before the dialog is set up,
 * the file currently stored for the action is fetched on a background thread, and the dialog is
 * filled on the UI thread once that returns. On accept, the dialog's answer is handed to the
 * asynchronous call as its argument, then the batch or single service call runs and completion is
 * raised on the UI thread. The single-ID overrides wrap the ID in a one-element array and reuse
 * the array overloads.
 */
using System.Windows.Browser;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using NorbeTix.UI.Controls;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Actions.Common;
using ImageTools;  
using ImageTools.IO.Gif;
using ImageTools.IO.Png;
using Welnotec.Core.Helpers;
using Welnotec.Host.Actions.UI;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Actions;

namespace Welnotec.Host.Actions.Handlers {
	public class GetFileActionHandler : BasicGetDataMultipleActionHandler< GetFileAction, GetFileActionDialog > {
		#region Protected Overrides Functions

		protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetFileActionDialog dialog, GetFileAction action ) {

			SilverInvoker.SafeExecuteAsync( () => {
				// Only the first entity's file is fetched as the prefill, even when several
				// entities are selected.
				var fileData = CommonActionService.FetchFileActionFile( userContext, action.ActionUniqueName, entities[0].EntityID);
				// Dialog setup is sent back to the UI thread because this lambda runs on a
				// background thread.
				SilverInvoker.SafeExecuteUI( () => dialog.SetupDialog( action.Title, action.Label, fileData, action.Filter ) );
			});
		}

		protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetFileActionDialog dialog, GetFileAction action ) {
			// dialog.GetAnswer() is evaluated on the calling thread and passed in as f, so the
			// background work never reads the dialog itself.
			SilverInvoker.SafeExecuteAsync<FileData>( (f) => {
				// More than one entity uses the batch call, exactly one the single call; with
				// none, no file is sent but completion is still raised.
				if( entities.Length > 1 ) {
					CommonActionService.ProcessMultiFileAction( userContext,
					                                            ActionMessageUtils.GetEntityActions( entities ), f );
				}
				else if( entities.Length == 1 ) {
					CommonActionService.ProcessFileAction( userContext, entities[0].ActionID, entities[0].EntityID, f );
					
				}

				SilverInvoker.SafeExecuteUI( OnExecutionCompleted );
			}, dialog.GetAnswer() );
		}

		protected override void BeforeShowDialog( DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, 
                                                  string entityID,
		                                          GetFileActionDialog dialog, GetFileAction action ) {
			BeforeShowDialog(userContext, new[]
				                               {
					                               ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName)
				                               }, dialog, action);
		}

		protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetFileActionDialog dialog, GetFileAction action ) {
			AfterAcceptDialog(userContext, new[]
				                               {
					                               ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName)
				                               }, dialog, action);
		}

		#endregion
	}
}
