/*
 * Shows an ApprovalEditor inside a resizable OK/Cancel dialog titled Test Approval Creation, so an
 * approval can be built interactively. Nothing is read back from the editor, and completion is
 * signalled once the dialog closes.
 */
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Editors.Approval;
using Welnotec.Host.Actions.UI;
using Welnotec.Core.Helpers;
using System.Windows;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.Layers;


namespace Welnotec.Host.Actions.Handlers
{
    public sealed class TestApprovalCreation : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            ApprovalEditor approvalEditor = new ApprovalEditor();
            OKCancelDialog dialog = new OKCancelDialog() { CanResize = true };
            // A Size of 640 by 480 is passed along with the editor.
            dialog.SetupDialog("Test Approval Creation", null, approvalEditor, null, new Size(640, 480));
            // Attached before Show so the close cannot be missed.
            dialog.Closed += (a, b) =>
                                 {
                                     // Completion is signalled however the dialog closes: OK,
                                     // Cancel or the close button.
                                     OnExecutionCompleted();
                                 };
            dialog.Show();
        }
    }
}
