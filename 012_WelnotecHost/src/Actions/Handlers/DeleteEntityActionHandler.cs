/*
 * Asks the user to confirm deleting one or several entities and, on OK, runs the delete through
 * CommonActionService off the UI thread. Both Execute overloads build a text message, show an
 * OK/Cancel question and branch in its callback. The private Delete and MultiDelete methods make
 * the server call and then raise OnExecutionCompleted back on the UI thread. Cancel raises
 * OnExecutionCompleted at once, so the host learns the action finished either way.
 */
using System;
using System.Text;
using NorbeTix.UI.Actions.Interfaces;
using NorbeTix.UI.Dialogs;
using Welnotec.Core.Helpers;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Welnotec.Host.Actions.Handlers
{
	public class DeleteEntityActionHandler : BaseActionHandler, IMultipleActionHandler
	{
		public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
		{
			// The cast throws InvalidCastException if any other action type is passed in.
			DeleteEntityAction deleteEntityAction = (DeleteEntityAction)action;
			StringBuilder confMessage = new StringBuilder();
			confMessage.Append("Delete this entity?")
				.AppendLine();
			confMessage.AppendLine(string.Format("Folder     : {0}", folderID));
			confMessage.AppendLine(string.Format("Entity ID  : {0}", entityID));
			confMessage.AppendLine(string.Format("Entity Type: {0}", entityTypeName));
			OnLayoutResized(200, 200);
			MessageDialog.Question("Delete entity", confMessage.ToString(), MessageDialogButton.OKCancel, (sender, args) =>
			{
				if (args.MessageDialogResult == MessageDialogButton.OK)
				{
					// Only the action's unique name and the entity ID go to the server; folderID
					// and entityTypeName appear only in the prompt text.
					SilverInvoker.SafeExecuteAsync<AbstractUserContext, string, string>(Delete, userContext, deleteEntityAction.ActionUniqueName, entityID);
				}
				else
				{
					OnExecutionCompleted();
				}
			}, false);
		}

		/// <summary>
		/// Runs on the background call started from the dialog callback; completion is sent back to
		/// the UI thread only after the server call returns.
		/// </summary>
		private void Delete(AbstractUserContext userContext, string actionUniqueName, string entityID)
		{
			CommonActionService.DeleteEntityAction(userContext, actionUniqueName, entityID);
			SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
		}

		private void MultiDelete(AbstractUserContext userContext, EntityAction[] entityActions)
		{
			CommonActionService.DeleteMultiEntityAction(userContext, entityActions);
			SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
		}

		public void Execute(AbstractUserContext userContext, 
			BaseActionType action,
			EntityActionInfo[] actionIds, string folderID)
		{
			StringBuilder confMessage = new StringBuilder();
			confMessage.Append("Delete this entities?")
				.AppendLine();
			confMessage.AppendLine(string.Format("Folder     : {0}", folderID));
			OnLayoutResized(200, 200);

			MessageDialog.Question("Delete entities", confMessage.ToString(), MessageDialogButton.OKCancel, (sender, args) =>
			{
				if (args.MessageDialogResult == MessageDialogButton.OK)
				{
					// Two or more items go in one batched call, while a single item reuses Delete
					// with its own ActionID as the action name. An empty array matches neither
					// branch, so OK then starts no call.
					if (actionIds.Length > 1)
					{
						SilverInvoker.SafeExecuteAsync<AbstractUserContext, EntityAction[]>(
							MultiDelete, userContext, actionIds.GetEntityActions());
					}
					else if (actionIds.Length == 1)
					{
						SilverInvoker.SafeExecuteAsync<AbstractUserContext, string, string>(Delete, userContext,
						    actionIds[0].ActionID, actionIds[0].EntityID);
					}
				}
				else
				{
					OnExecutionCompleted();
				}
			}, false);
		}
	}
}
