/*
 * Shows a multi-select entity picker and sends the confirmed ids to the server's multiple-entity
 * action. Execute builds the type list with the shared BuildEntityTypes helper and passes the
 * action's preselected ids to the dialog. It stores the callback and the dialog in fields for the
 * Closed handler. On a true dialog result, a non-empty selection goes to the callback, while an
 * empty one only shows a message and sends nothing.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Utilities;
using Welnotec.Controls;
using NorbeTix.UI.Dialogs;
using Welnotec.Core.Helpers;


namespace Welnotec.Host.Actions.Handlers
{
    public class SelectMultipleEntityActionHandler : BaseActionHandler
    {
        private Action<string[]> callbackAction;
        private MultiEntityPickerDialog pickerDialog;
        private SelectMultipleEntityAction selectMultipeEntityAction;

        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<string[]> callback)
        {
            this.selectMultipeEntityAction = (SelectMultipleEntityAction)action;
            // The callback takes the whole array of picked ids and is run by OnPickerDialogClosed.
            this.callbackAction = callback;

            var entityTypes = SelectEntityActionHandler.BuildEntityTypes(selectMultipeEntityAction);
            if (entityTypes == null)
                throw new Exception("At least one type must be defined by SelectMultipleEntityAction");
            // No single preselected id is set here; preselection goes through SelectedEntityIDs in
            // the dialog constructor instead.
            EntityPickerSettings set = new EntityPickerSettings()
            {
                Title = selectMultipeEntityAction.Title ?? action.Name,
                CurrentFolderId = folderID,
                RootFolderId = selectMultipeEntityAction.RootFolderID,
                ShowFolders = selectMultipeEntityAction.ShowFolders,
                ExpandFolders = selectMultipeEntityAction.ExpandFolders,
                Actions = selectMultipeEntityAction.Actions,
                EntityVisibility = selectMultipeEntityAction.EntityVisibility,
                FolderVisibility = selectMultipeEntityAction.FolderVisibility,
            };
            pickerDialog = new MultiEntityPickerDialog(entityTypes, selectMultipeEntityAction.Filters, set, selectMultipeEntityAction.SelectedEntityIDs, true);
            // The window title always uses the action name, while the settings title prefers the
            // action's Title.
            pickerDialog.WindowTitle = selectMultipeEntityAction.Name;

            pickerDialog.Closed += this.OnPickerDialogClosed;
            pickerDialog.Show();
        }

        private void OnPickerDialogClosed(object sender, EventArgs e)
        {
            // Events from any dialog other than the tracked one, or arriving after it was cleared,
            // are ignored.
            if (this.pickerDialog != sender || this.pickerDialog == null)
                return;

            // Read before the reference is dropped below.
            string[] pickedIds = this.pickerDialog.GetPickedEntityIds();

            pickerDialog.Closed -= this.OnPickerDialogClosed;
            this.pickerDialog = null;

            if (((MultiEntityPickerDialog)sender).DialogResult != true)
                return;
            // A confirmed but empty selection does not reach the server; the dialog has already
            // closed, so the user only sees the message.
            if (!ArrayUtilities.IsEmpty(pickedIds))
            {
                this.callbackAction(pickedIds);
            }
            else
            {
                MessageDialog.Show("Please select at least one entity");
            }
        }

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // The picked ids are sent with the action's unique name and the target entity id, and
            // completion is then signalled on the UI thread.
            Execute(userContext, action, folderID, (selectedEntityid) => SilverInvoker.SafeExecuteAsync(() =>
            {
                NorbeTix.UI.SilverServices.CommonActionService.SelectMultipleEntitiesAction(userContext, action.ActionUniqueName, entityID, selectedEntityid);
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            }));
        }
    }
}
