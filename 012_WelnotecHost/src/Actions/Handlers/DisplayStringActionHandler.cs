/*
 * Shows the text held on a DisplayStringAction in an OK message box titled with the action name,
 * or "Display String" when that is null. OnExecutionCompleted is raised on the UI thread after the
 * box closes, and no server call is made.
 */
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Core.Helpers;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Host.Actions.Handlers
{
	public class DisplayStringActionHandler : BaseActionHandler
	{
		public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
		{
			// The cast throws InvalidCastException for any other action type.
			DisplayStringAction displayStringAction = (DisplayStringAction)action;
			OnLayoutResized(200, 200);

			MessageDialog.Show(action.Name ?? "Display String",
							   displayStringAction.Text,
							   MessageDialogButton.OK,
                               MessageDialogIcon.None, delegate
                           {
                               SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
                           });
		}
	}
}
