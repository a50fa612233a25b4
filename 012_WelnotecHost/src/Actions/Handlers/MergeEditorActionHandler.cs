/*
 * Opens a resizable window that hosts a merge editor for an action. Execute saves the action and
 * starts a separate thread. On that thread the edit context is registered with the server. Once a
 * model comes back, the call goes to the dispatcher to build and show the window. The action,
 * control and window are kept in fields, so each call to Execute replaces the ones from the call
 * before.
 */
using System.Windows;
using NorbeTix.UI.Controls.Layers;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Core.Helpers;
using Welnotec.Host.Actions.UI;
using DecisionsFramework.SL;

namespace Welnotec.Host.Actions.Handlers
{
    public class MergeEditorActionHandler : BaseActionHandler
    {
        MergeEditorControl mergeEditorControl = null;
        /// <summary>
        /// Set on every Execute and read later from the worker thread and from ShowEditDialog, so
        /// it holds the action from the most recent call.
        /// </summary>
        MergeEditorAction mergeEditorAction;
        
        SilverWindow dialog = null;

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            this.mergeEditorAction = action as MergeEditorAction;
            // Any other action type gives null here, and then nothing happens at all.
            if (this.mergeEditorAction != null)
            {
                SilverDispatcher.StartSafeThread(InitializeEditContextAsync, userContext);
            }
        }
        private void InitializeEditContextAsync(AbstractUserContext userContext)
        {
            MergeEditorModel editContextInfo = CommonActionService.RegisterMergeEditorsObjectActionContextID(userContext, this.mergeEditorAction.ActionUniqueName, false);
            // A null model from the server means the window is never shown.
            if (editContextInfo != null)
            {
                SilverDispatcher.Send(ShowEditDialog, editContextInfo);
            }
        }
        private void ShowEditDialog(MergeEditorModel mergeEditorModel)
        {
            this.mergeEditorControl = new MergeEditorControl(mergeEditorModel) {
                MinWidth = 800,
                MinHeight = 400
            };

            // The window is allowed to resize and the control has a minimum size of 800 by 400, so
            // the window cannot shrink below what the editor needs.
            this.dialog = new SilverWindow(mergeEditorControl)
            {
                CanResize = true
            };
            if (this.mergeEditorAction.Name != null)
            {
                this.dialog.Title = this.mergeEditorAction.Name;
            }
            
            dialog.CanMaximize = true;
            this.dialog.Show();
            // The handlers are attached after Show, and each one only closes the window. This
            // handler does no other work when Save or Cancel is clicked.
            mergeEditorControl.btnCancel.Click += (a, b) =>
            {
                this.dialog.Close();
            };
            mergeEditorControl.btnSave.Click += (a, b) =>
            {
                this.dialog.Close();
            };
        }
    }
}
