/*
 * Opens a WelnotecDialog for a SilverlightAction and raises completion only when the user closes
 * it with OK. The dialog is held in a field so the Closed handler can read its result; a second
 * Execute on the same instance replaces that field.
 */
using System.Windows.Threading;
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Data.ORMapper.QueryStructure;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using Welnotec.Host.Actions.UI;
using DecisionsFramework;

namespace Welnotec.Host.Actions.Handlers
{
    /// <summary>
    /// Shows a WelnotecDialog for a SilverlightAction; closing it with OK completes the action.
    /// </summary>
    public class WelnotecDialogHandler : BaseActionHandler
    {
        private readonly Log log = new Log(typeof(WelnotecDialogHandler));

        public override void Execute( DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext,  DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID )
        {
            // The as-cast yields null for any other action type, and that null is passed on to
            // SetupDialog.
            var slAction = (action as SilverlightAction);
            
            dialog = new WelnotecDialog();
            // A setup failure is logged, then rethrown wrapped with the original as inner
            // exception, so the dialog is never shown.
            try
            {
                dialog.SetupDialog(userContext, slAction, entityID, entityTypeName);
            }
            catch(System.Exception ex)
            {
                log.LogError( this, ex, "Error setting up dialog");
                throw new System.Exception("Error setting up dialog", ex);
            }
            // The handler is attached before Show so the close is always observed.
            dialog.Closed += windowClosed;
            dialog.Show();
        }
        private void windowClosed( object sender, System.EventArgs e )
        {
            // DialogResult is nullable; only an explicit true completes the action, and cancelling
            // leaves it incomplete.
            if ( dialog.DialogResult.HasValue && dialog.DialogResult.Value )
            {
                OnExecutionCompleted();
            }
        }
        WelnotecDialog dialog;
    }
}
