/*
 * Asks the user through a Yes/No dialog whether to turn on client profiling, and sets
 * ServiceClientFactory.EnableProfiling from the answer when the dialog closes.
 */
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers
{
    public class ManageClientProfilerActionHandler : BaseActionHandler
    {
            #region IActionHandler Members
            public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
            {
                var dialog = new OKCancelDialog();
                dialog.WindowTitle = "Manage Client Profiler";
                dialog.OKButtonText = "Yes";
                dialog.CancelButtonText = "No";
                dialog.DialogContent = new TextBlock { Text = "Do you want to enable client profiler?" };
                // Only a true DialogResult enables profiling, so pressing No or closing the window
                // sets the flag to false, even if it was on before.
                dialog.Closed += (a, b) => ServiceClientFactory.EnableProfiling = dialog.DialogResult == true;
                OnLayoutResized(200, 200);
                dialog.Show();
            }
            #endregion
    }
}
