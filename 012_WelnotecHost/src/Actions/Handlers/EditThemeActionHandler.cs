/*
 * Opens a theme editor and saves the edited theme. Execute builds an EditThemeDialog with
 * ProcessInvoker as its save callback and runs the dialog's asynchronous setup under a
 * BackgroundWorker. The dialog is shown on the UI thread when setup completes, and an error popup
 * appears if setup crashes. ProcessInvoker moves the save off the UI thread, clears the cached
 * theme, stores the new data and always reports completion.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Designers.Themes;
using DecisionsFramework.ServiceLayer.Services.Theme;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Workers;
using NorbeTix.UI.Controls.Workers;
using DecisionsFramework.SL;

namespace Welnotec.Host.Actions.Handlers
{
    public sealed class EditThemeActionHandler : BaseActionHandler
    {
        private string folderId;

        public override void Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            this.folderId = folderID;
            var themeAction = (EditThemeAction)action;
            var dialog = new EditThemeDialog(ProcessInvoker, entityID, themeAction.ThemeName);
            // CanCloseWhenCrashed lets the worker be closed from the Crashed handler.
            var worker = new BackgroundWorker() { CanCloseWhenCrashed = true };
            // Completion may arrive off the UI thread, so showing the dialog and closing the
            // worker are marshalled through SilverDispatcher.Send.
            worker.Completed += (s, a) =>
            {
                SilverDispatcher.Send(() =>
                 {
                     dialog.Show();
                     worker.Close();
                 });
            };
            worker.Crashed += (s, a) =>
            {
                worker.Close();
                SilverErrorPopup.ShowException("Error", "Exception while initializing theme editor", a.Exception);
            };
            // The worker is shown before Start, so its UI is visible while InitializeAsync runs.
            worker.Show();
            worker.Start(dialog.InitializeAsync);
        }

        void ProcessInvoker(string themeId, string themeName, ThemeData themeData)
        {
            // Called on the UI thread, it restarts itself on a new thread with the same arguments,
            // so the save never blocks the UI.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<string, string, ThemeData>(ProcessInvoker, themeId, themeName, themeData);
            }
            else
            {
                try
                {
                    // The cached copy is removed by name before saving, so later lookups do not
                    // return the old theme.
                    ThemesHelper.RemoveCachedTheme(themeName);
                    ThemeServiceClient client = new ThemeServiceClient();
                    client.SaveThemeData(NorbeTix.UI.SilverServices.Context, themeData, themeId);
                }
                catch (Exception ex)
                {
                    SilverErrorPopup.ShowExeption("Cannot save theme", ex);
                }
                // Reached after both success and failure, so the action is completed even when the
                // save threw.
                SilverDispatcher.Send(OnExecutionCompleted);
            }
        }

    }
}
