/*
 * Shows a folder picker for a select-folder action and sends the confirmed folder id to the server
 * action service. The public overloads wrap PickFolder or MultiPickFolder in a callback for the
 * core Execute, which stores that callback and the dialog in fields until the dialog closes. The
 * type list comes from the shared BuildEntityTypes helper in SelectEntityActionHandler, so the
 * same rule holds here: explicit type infos first, then type names, or an exception when both are
 * empty.
 */
using System;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Design.Properties.Attributes;
using Welnotec.Controls;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Core.Helpers;


namespace Welnotec.Host.Actions.Handlers
{
    public class SelectFolderActionHandler : BaseActionHandler, IMultipleActionHandler
    {
        private Action<string> callBackAction;
        private FolderPickerDialog pickerDialog;
        private SelectFolderAction selectFolderAction;

        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<string> callback)
        {
            // Kept for OnPickerDialogClosed, which runs later when the user closes the dialog.
            this.callBackAction = callback;
            this.selectFolderAction = (SelectFolderAction)action;

            //Opens the Folder dialog
            var entityTypes = SelectEntityActionHandler.BuildEntityTypes(selectFolderAction);
            if (entityTypes == null)
                throw new Exception("At least one type must be defined by SelectFolderAction");
            // The same settings mapping as the entity handler, including the preselected entity id
            // and a title that falls back to the action name.
            EntityPickerSettings set = new EntityPickerSettings()
            {
                Title = selectFolderAction.Title ?? action.Name,
                CurrentFolderId = folderID,
                RootFolderId = selectFolderAction.RootFolderID,
                ShowFolders = selectFolderAction.ShowFolders,
                ExpandFolders = selectFolderAction.ExpandFolders,
                Actions = selectFolderAction.Actions,
                EntityVisibility = selectFolderAction.EntityVisibility,
                FolderVisibility = selectFolderAction.FolderVisibility,
                PickedEntityId = selectFolderAction.SelectedEntityID,
            };


            this.pickerDialog = new FolderPickerDialog(entityTypes, selectFolderAction.Filters, set, true, true);

            pickerDialog.Closed += this.OnPickerDialogClosed;
            pickerDialog.Show();
        }

        private void OnPickerDialogClosed(object sender, EventArgs e)
        {
            // Only the currently tracked dialog is handled, and only once, because the field is
            // cleared below.
            if (this.pickerDialog != sender || this.pickerDialog == null)
                return;

            // Taken before the field is set to null.
            string pickedId = this.pickerDialog.GetPickedEntityId();

            pickerDialog.Closed -= this.OnPickerDialogClosed;
            this.pickerDialog = null;

            // A false or null result means the user cancelled, so nothing is sent to the server.
            if (((FolderPickerDialog)sender).DialogResult != true)
                return;
            this.callBackAction(pickedId);
        }

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // The server call runs asynchronously, and OnExecutionCompleted is then marshalled
            // back to the UI thread.
            Execute(userContext, action, folderID, (id) => SilverInvoker.SafeExecuteAsync(() =>
            {
                NorbeTix.UI.SilverServices.CommonActionService.PickFolder(userContext, action.ActionUniqueName, entityID, id);
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            }));
        }

        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            // Batch form: one chosen folder id is applied to all the entity actions built from
            // actionIds.
            Execute(userContext, action, folderID, (id) => SilverInvoker.SafeExecuteAsync(() =>
            {
                NorbeTix.UI.SilverServices.CommonActionService.MultiPickFolder(userContext, ActionMessageUtils.GetEntityActions(actionIds), id);
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            }));
        }
    }
}
