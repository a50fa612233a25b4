/*
 * Lets the user choose which client log levels are enabled, from a checked list of five level
 * names whose initial checks show the levels currently enabled. On a true dialog result each
 * checked name is parsed to a LogSeverity and enabled, each unchecked name is disabled, and the
 * settings are saved. Any other result only reports completion.
 */
using System;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Logging;
using Welnotec.Controls.Editors;
using System.Linq;

namespace Welnotec.Host.Actions.Handlers
{
    public class SetClientLogLevelActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            OKCancelDialog dialog = new OKCancelDialog();
            CheckedListBox listbox = new CheckedListBox();
            // Each of these strings is later parsed with a case-sensitive Enum.Parse, so it must
            // match a LogSeverity member name exactly.
            listbox.ItemsSource = new [] { "Fatal", "Error", "Debug", "Warn", "Info" };

            // The checks use the list items' names (the enum names).
            if (DecisionsFramework.Log.GetDebugEnabled()) listbox.SelectedItems.Add(Enum.GetName(typeof(DecisionsFramework.LogSeverity), DecisionsFramework.LogSeverity.Debug));
            if (DecisionsFramework.Log.GetErrorEnabled()) listbox.SelectedItems.Add(Enum.GetName(typeof(DecisionsFramework.LogSeverity), DecisionsFramework.LogSeverity.Error));
            if (DecisionsFramework.Log.GetFatalEnabled()) listbox.SelectedItems.Add(Enum.GetName(typeof(DecisionsFramework.LogSeverity), DecisionsFramework.LogSeverity.Fatal));
            if (DecisionsFramework.Log.GetInfoEnabled()) listbox.SelectedItems.Add(Enum.GetName(typeof(DecisionsFramework.LogSeverity), DecisionsFramework.LogSeverity.Info));
            // "Warn" itself: the value is also named Warning, which GetName may give.
            if (DecisionsFramework.Log.GetWarnEnabled()) listbox.SelectedItems.Add("Warn");
            
            dialog.SetupDialog("Enable/Disable Client Log Levels", "Enable/Disable", "Ok", listbox);
            dialog.Closed += (a, b) =>
            {
                bool? dialogResult = dialog.DialogResult;
                if (dialogResult.HasValue && dialogResult == true)
                {
                    if (listbox.SelectedItems != null)
                    {
                        string [] enabledOptions = listbox.SelectedItems.Cast<string>().ToArray();

                        foreach (string item in enabledOptions)
                        {
                            DecisionsFramework.Log.EnableLogLevel((DecisionsFramework.LogSeverity)Enum.Parse(typeof(DecisionsFramework.LogSeverity), item, false));
                        }

                        // The levels to disable are the fixed list minus the checked ones; for
                        // example, checking Error and Fatal disables Debug, Warn and Info.
                        string[] levelsToRemove = (new [] { "Fatal", "Error", "Debug", "Warn", "Info" }).Except(enabledOptions).ToArray();

                        foreach (string item in levelsToRemove)
                        {
                            DecisionsFramework.Log.DisableLogLevel((DecisionsFramework.LogSeverity)Enum.Parse(typeof(DecisionsFramework.LogSeverity), item, false));
                        }
                    }
                    else
                    {
                        // When there is no selection collection at all, only the Undefined level
                        // is enabled and nothing is disabled.
                        DecisionsFramework.Log.EnableLogLevel(DecisionsFramework.LogSeverity.Undefined);
                    }
                    // Runs on every confirmed close, whichever branch above was taken.
                    SilverLog.SaveSettings();
                }
                else
                {
                    OnExecutionCompleted();
                }
            };
            OnLayoutResized(200, 200);
            dialog.Show();
        }
    }
}
