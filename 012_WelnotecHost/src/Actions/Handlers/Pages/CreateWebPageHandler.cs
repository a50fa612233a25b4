/*
 * Asks the user for a page name and URL in an OK/Cancel dialog and saves them as a web page
 * reference in the folder the action ran in. Execute returns as soon as the dialog is shown, and
 * the save happens later in the Closed handler.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Entities;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;

using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;

using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers.Pages
{
	public class CreateWebPageHandler : BaseActionHandler
	{
		public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
		{
			// You must do this on the UI thread because you are referencing control which must be instantiated on the UI thr.
			OKCancelDialog dialog = new OKCancelDialog();

			Welnotec.Host.Actions.UI.CreateWebPage editor = new Welnotec.Host.Actions.UI.CreateWebPage();
			dialog.SetupDialog(action.Name, action.Description, editor);
			
			dialog.Closed += (a, b) =>
			{
				// A null DialogResult is treated like Cancel, so nothing is saved and completion
				// is not reported.
				if (dialog.DialogResult ?? false)
				{
					var webpage = new WebPageReference()
					{
						Url = editor.Url,
						EntityName = editor.PageName,
						EntityFolderID = folderID
					};

					SilverInvoker.SafeExecuteAsync(() =>
					{
                        NorbeTix.UI.SilverServices.WebPageService.Save(NorbeTix.UI.SilverServices.Context, webpage);
					});
					
					OnExecutionCompleted();
				}					
			};

			OnLayoutResized(200, 200);
			dialog.Show();
		}
	}
}
