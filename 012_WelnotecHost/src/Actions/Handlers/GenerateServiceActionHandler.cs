/*
 * Lets the user switch four flags on a data structure (service generation plus add, delete and
 * edit actions) in a dialog, then saves them. Execute builds the editor and fetches the structure
 * named by entityID in the background. The Closed handler copies the checkbox states back into
 * that structure and sends it to the update service asynchronously. The dataStructure field is
 * shared between the load callback and the close handler.
 */
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Design.DataStructure;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Core.Helpers;
using Welnotec.Host.Actions.UI;
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnotec.Host.Actions.Handlers
{
	public class GenerateServiceActionHandler:BaseActionHandler
	{
		private const string WINDOW_ID = "GenerateServiceAction";

		/* Members */

		private DefinedDataStructure dataStructure;
		

		public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
		{
			GenerateServiceAction genServiceAct = (GenerateServiceAction)action;
			var dialog = new OKCancelDialog();
			var editor = new GenerateServiceControl();
			editor.VerticalContentAlignment = VerticalAlignment.Stretch;
			editor.VerticalAlignment = VerticalAlignment.Stretch;
			editor.HorizontalAlignment = HorizontalAlignment.Stretch;
			editor.HorizontalContentAlignment = HorizontalAlignment.Stretch;

			// NaN means automatic size, so together with Stretch the editor fills the dialog
			// rather than keeping a fixed size.
			editor.Width = double.NaN;
			editor.Height = double.NaN;

			editor.LayoutRoot.Width = double.NaN;
			editor.LayoutRoot.Height = double.NaN;

			editor.LayoutRoot.VerticalAlignment = VerticalAlignment.Stretch;
			

			// The structure loads off the UI thread while the dialog is already showing, so the
			// checkboxes are filled later through SafeExecuteUI, which control access requires;
			// OK stays disabled until then.
			dialog.IsOkButtonEnabled = false;
			SilverInvoker.SafeExecuteAsync(() =>
			{
				// entityID is used as the structure's name for the lookup.
				dataStructure = (DefinedDataStructure)SilverServices.DataStuctureService.GetDataStructureByName(SilverServices.Context, entityID);
				SilverInvoker.SafeExecuteUI(() => 
				{
					editor.chkGenerateService.IsChecked = dataStructure.GenerateEntityServiceFor;
					editor.chkAddAction.IsChecked = dataStructure.AddAction;
					editor.chkDeleteAction.IsChecked = dataStructure.DeleteAction;
					editor.chkEditAction.IsChecked = dataStructure.EditAction;
					dialog.IsOkButtonEnabled = true;
				});
			});

			dialog.SetupDialog("Generate Data Structure Service", "", editor, WINDOW_ID, new Size(250, 200));
			dialog.Closed += delegate(object s, EventArgs e)
			{
				// DialogResult is a nullable bool, so only OK (true) saves; Cancel or a null
				// result leaves the structure untouched.
				if(dialog.DialogResult == true)
				{
					MessageDialog.Show("Changes for Service & Actions will not be reflected until restart", MessageDialogIcon.Attention);
					// OK is enabled only once the load has filled the checkboxes, so dataStructure
					// is set here.
					if (dataStructure != null)
					{
						// IsChecked is nullable; comparing with true turns null (indeterminate)
						// into false.
						dataStructure.GenerateEntityServiceFor = editor.chkGenerateService.IsChecked == true;
						dataStructure.AddAction = editor.chkAddAction.IsChecked == true;
						dataStructure.DeleteAction = editor.chkDeleteAction.IsChecked == true;
						dataStructure.EditAction = editor.chkEditAction.IsChecked == true;
						
					}
					// The save runs in the background, so the dialog closes without waiting for
					// it.
					SilverInvoker.SafeExecuteAsync(
						() =>
						{
							SilverServices.DataStructureService.UpdateDataStructure(SilverServices.Context, dataStructure);
						});
				}
			};
			// Show returns before the user answers; the outcome is handled in Closed.
			dialog.Show();

		}
	}
}
