/*
 * Lets the user edit a list of strings in an OK/Cancel dialog and, on confirm, sends the new list
 * to the server through ProcessEditListAction. The dialog's Closed handler does the branching. A
 * confirmed dialog sends the list on a background call and raises OnExecutionCompleted back on the
 * UI thread; otherwise completion is raised straight away.
 */
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using Welnotec.Core.Helpers;
using Welnotec.Host.Actions.UI;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Host.Actions.Handlers
{
	public class EditListActionHandler : BaseActionHandler
	{
		public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
		{
			EditListAction editListAction = (EditListAction)action;

			OKCancelDialog dialog = new OKCancelDialog();
			EditListControl editor = new EditListControl();

			editor.Items = editListAction.CurrentList;

			dialog.SetupDialog(editListAction.Title, editListAction.Label, editor);

			// Subscribed before Show, so the close is always handled.
			dialog.Closed += (a, b) =>
				{
					if (dialog.IsConfirmed)
					{
						// Items is read here, on the UI thread before going async, and only the
						// array is passed to the background call.
						string[] list = editor.Items;

						SilverInvoker.SafeExecuteAsync(() =>
						{
							CommonActionService.ProcessEditListAction(userContext, editListAction.ActionUniqueName,
																	  entityID, list);
							SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
						});
					}
					else
					{
						OnExecutionCompleted();
					}
				};
			OnLayoutResized(200, 200);
			dialog.Show();
		}
	}
}
