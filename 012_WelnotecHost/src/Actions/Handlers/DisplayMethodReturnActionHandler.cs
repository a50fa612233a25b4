/*
 * Asks the server for the text that a display-method-return action produces for one entity and
 * shows it in a message box. OnExecutionCompleted is raised once the user closes the box.
 */
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Core.Helpers;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Host.Actions.Handlers
{
	public class DisplayMethodReturnActionHandler : BaseActionHandler
	{

		public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
		{
			DisplayMethodReturnAction displayMethodReturnAction = (DisplayMethodReturnAction)action;
			OnLayoutResized(200, 200);
			// The server call runs off the UI thread. The dialog is shown back on the
			// UI thread.
			SilverInvoker.SafeExecuteAsync(() =>
			{
				// The string returned by the server is used as the dialog body as it is.
				var actOutput = CommonActionService.ProcessDisplayMethodReturnAction(userContext, displayMethodReturnAction.ActionUniqueName, entityID);

				// A null action name falls back to the title "Display String"; completion is
				// raised only from the close callback.
				SilverInvoker.SafeExecuteUI(() => MessageDialog.Show(action.Name ?? "Display String",
								   actOutput,
								   MessageDialogButton.OK,
								   MessageDialogIcon.None, delegate
							{
								SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
							}));
			});
			
		}
	}
}
