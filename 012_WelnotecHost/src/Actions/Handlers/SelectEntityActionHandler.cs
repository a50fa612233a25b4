/*
 * Shows a picker dialog for a select-entity action and, once the user confirms, sends the picked
 * entity id to the server action service. Each public Execute overload wraps its server call in a
 * callback and hands it to the core Execute. The core Execute builds the type list and picker
 * settings from the action, then shows a folder picker if every requested type is Folder, and an
 * entity picker otherwise. The matching Closed handler reads the picked id, detaches itself,
 * clears the dialog field and runs the stored callback only if the dialog result is true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Actions;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Utilities;
using Welnotec.Controls;
using NorbeTix.UI;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Core.Helpers;


namespace Welnotec.Host.Actions.Handlers
{
    public class SelectEntityActionHandler : BaseActionHandler, IMultipleActionHandler
    {
        /// <summary>
        /// Set by the core Execute before any dialog is shown and read later by the Closed
        /// handlers, so the server call it wraps runs only after the user confirms.
        /// </summary>
        private Action<string> callBackAction;
        private IEntityPickerDialog pickerDialog;
        /// <summary>
        /// True when every requested type is Folder. For example, a lone Folder type gives true,
        /// while Folder plus Account gives false.
        /// </summary>
        private bool pickFolders = false;
        private SelectEntityAction selectEntityAction;

        /// <summary>
        /// Core flow shared by both public overloads; the callback receives the picked id only when
        /// the dialog closes with a true result.
        /// </summary>
        public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, Action<string> callback)
        {
            this.callBackAction = callback;

            this.selectEntityAction = (SelectEntityAction)action;


            {
                EntityTypeInfo[] entityTypes = BuildEntityTypes(selectEntityAction);
                // Null means the action had entries in neither EntityTypeInfos nor TypeNames.
                if (entityTypes == null)
                    throw new Exception("At least one type must be defined by SelectEntityAction");
                // Title falls back to the action name when the action has no Title of its own.
                EntityPickerSettings set = new EntityPickerSettings()
                {
                    Title = selectEntityAction.Title ?? action.Name,
                    CurrentFolderId = folderID,
                    RootFolderId = selectEntityAction.RootFolderID,
                    ShowFolders = selectEntityAction.ShowFolders,
                    ExpandFolders = selectEntityAction.ExpandFolders,
                    Actions = selectEntityAction.Actions,
                    EntityVisibility = selectEntityAction.EntityVisibility,
                    FolderVisibility = selectEntityAction.FolderVisibility,
                    PickedEntityId = selectEntityAction.SelectedEntityID,
                };

                pickFolders = entityTypes.All(et => et.EntityTypeName == typeof(Folder).FullName);
                if (!pickFolders)
                {
                    // The field is typed as the picker interface, so the concrete dialog type is
                    // cast back to hook Closed and call Show.
                    this.pickerDialog = new EntityPickerDialog(entityTypes, selectEntityAction.Filters, set, true);

                    ((EntityPickerDialog)pickerDialog).Closed += this.OnEntityPickerDialogClosed;
                    ((EntityPickerDialog)pickerDialog).Show();
                }
                else
                {
                    pickerDialog = new FolderPickerDialog(entityTypes, selectEntityAction.Filters, set, true, true);

                    ((FolderPickerDialog)pickerDialog).Closed += this.OnFolderPickerDialogClosed;
                    ((FolderPickerDialog)pickerDialog).Show();
                }
            }
        }

        /// <summary>
        /// Prefers the explicit EntityTypeInfos; otherwise wraps each type name in an info that
        /// carries only the name, so TypeNames ["A","B"] becomes two infos. Returns null when both
        /// are empty, and the select-folder and multi-select handlers rely on that same check.
        /// </summary>
        internal static EntityTypeInfo[] BuildEntityTypes(BaseSelectEntityAction action)
        {
            EntityTypeInfo[] entityTypes = null;
            if (!ArrayUtilities.IsEmpty(action.EntityTypeInfos))
                entityTypes = action.EntityTypeInfos;
            else if (!ArrayUtilities.IsEmpty(action.TypeNames))
                entityTypes = action.TypeNames.Select(t => new EntityTypeInfo() { EntityTypeName = t }).ToArray();
            return entityTypes;
        }

        private void OnEntityPickerDialogClosed(object sender, EventArgs e)
        {
            // Ignores close events from any dialog other than the one currently tracked, and any
            // event that arrives after the field has been cleared.
            if (this.pickerDialog != sender || this.pickerDialog == null)
                return;

            // Read before the field is cleared below, because the handler no longer holds the
            // dialog after that.
            string pickedId = this.pickerDialog.GetPickedEntityId();

            ((EntityPickerDialog)pickerDialog).Closed -= this.OnEntityPickerDialogClosed;
            this.pickerDialog = null;

            // DialogResult is a nullable bool, so both false and null count as a cancel and skip
            // the callback.
            if (((EntityPickerDialog)sender).DialogResult != true)
                return;
            this.callBackAction(pickedId);
        }

        private void OnFolderPickerDialogClosed(object sender, EventArgs e)
        {
            if (this.pickerDialog != sender || this.pickerDialog == null)
                return;

            string pickedId = this.pickerDialog.GetPickedEntityId();

            ((FolderPickerDialog)pickerDialog).Closed -= this.OnFolderPickerDialogClosed;
            this.pickerDialog = null;

            if (((FolderPickerDialog)sender).DialogResult != true)
                return;
            this.callBackAction(pickedId);
        }

        /// <summary>
        /// Single-target form: the picked id is sent together with the action's unique name and the
        /// target entity id, off the UI thread, and completion is then signalled back on the UI
        /// thread.
        /// </summary>
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            Execute(userContext, action, folderID, (selectedEntityid) => SilverInvoker.SafeExecuteAsync(() =>
            {
                NorbeTix.UI.SilverServices.CommonActionService.SelectEntityAction(userContext, action.ActionUniqueName, entityID, selectedEntityid);
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            }));
        }

        /// <summary>
        /// Multi-target form: the entity actions are converted from actionIds and sent with the one
        /// picked id.
        /// </summary>
        public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
        {
            Execute(userContext, action, folderID, (selectedEntityid) => SilverInvoker.SafeExecuteAsync(() =>
            {
                NorbeTix.UI.SilverServices.CommonActionService.SelectEntitiesAction(userContext, ActionMessageUtils.GetEntityActions(actionIds), selectedEntityid);
                SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
            }));
        }
    }
}
