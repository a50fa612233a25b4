/*
 * Collects a yes/no answer from a dialog and submits it to the action service for one entity or
 * several. The single-ID overrides wrap the ID in a one-element EntityActionInfo array and
 * delegate to the array overloads, so setup and submission logic lives only in those. The answer
 * is read from the dialog before the service call starts on a background thread, and completion is
 * raised back on the UI thread once the call returns.
 */
using Welnotec.Host.Actions.UI;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI.Actions;
using static NorbeTix.UI.SilverServices;
using Welnotec.Core.Helpers;
using DecisionsFramework.Utilities.Messaging;

namespace Welnotec.Host.Actions.Handlers {
	public class GetBoolActionHandler : BasicGetDataMultipleActionHandler<GetBoolAction, GetBoolActionDialog> {
		#region Protected Overrides Functions

		/// <summary>
		/// Prefills the dialog from the action alone (title, label, current answer); the entities
		/// do not affect what is shown.
		/// </summary>
		protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetBoolActionDialog dialog, GetBoolAction action ) {
			dialog.SetupDialog( action.Title, action.Label, action.CurrentAnswer );
		}

		protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionInfo[] entities, GetBoolActionDialog dialog, GetBoolAction action ) {
			// Read here, before the asynchronous block, so the dialog is only touched on the
			// calling thread and the lambda captures a plain bool.
			bool answer = dialog.GetAnswer();
			SilverInvoker.SafeExecuteAsync( () => {
				                                // More than one entity goes through the batch call
				                                // with all entity actions; exactly one uses the
				                                // single call with that entity's action and entity
				                                // IDs; an empty array submits nothing but completion
				                                // is still raised.
				                                if( entities.Length > 1 ) {
					                                CommonActionService.ProcessMultiBoolAction( userContext,
					                                                                            ActionMessageUtils
						                                                                            .GetEntityActions(
							                                                                            entities ),
					                                                                            answer );
				                                }
				                                else if( entities.Length == 1 ) {
					                                CommonActionService.ProcessBoolAction( userContext, entities[0].ActionID,
					                                                                       entities[0].EntityID,
					                                                                       answer );
				                                }

				                                // Queued back to the UI thread only after the
				                                // service call above has returned.
				                                SilverInvoker.SafeExecuteUI( OnExecutionCompleted );
			                                } );
		}

		/// <summary>
		/// The info is built with a null first argument, the given entity ID and the action's
		/// unique name, then handled like a one-entity selection.
		/// </summary>
		protected override void BeforeShowDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetBoolActionDialog dialog, GetBoolAction action ) {
			BeforeShowDialog(userContext, new[]
				                               {
					                               ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName)
				                               }, dialog, action);
		}

		protected override void AfterAcceptDialog(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, GetBoolActionDialog dialog, GetBoolAction action ) {
			AfterAcceptDialog(userContext, new[]
				                               {
					                               ActionMessageUtils.BuildEntityActionInfo(null, entityID, action.ActionUniqueName)
				                               }, dialog, action);
		}

		#endregion
	}
}
