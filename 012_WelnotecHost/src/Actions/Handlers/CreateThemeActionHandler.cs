/*
 * Builds a theme creation dialog and runs its asynchronous initialization inside a background
 * worker window. Once that worker completes, the dialog is shown on the UI thread. The dialog's
 * callback, ProcessInvoker, moves to a worker thread, builds theme data from the chosen base theme
 * and creates the named theme through the theme service.
 */
namespace Welnotec.Host.Actions.Handlers;

using System;
using NorbeTix.UI.Actions.Interfaces;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.WebResource;
using DecisionsFramework.ServiceLayer.Services.Theme;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI.Controls.Workers;

public class CreateThemeActionHandler : BaseActionHandler

{
    /// <summary>
    /// Execute sets these fields and ProcessInvoker reads them on another thread, so Execute must
    /// run before the dialog calls back.
    /// </summary>
    private AbstractUserContext userContext;
    private string folderId;



    public override void Execute(AbstractUserContext userContext, BaseActionType action, String entityID, String entityTypeName, String folderID)
    {
        this.userContext = userContext;
        // The folder comes from the action's FolderID, not from the folderID argument, and an
        // action of any other type fails this cast.
        this.folderId = ((CreateThemeAction)action).FolderID;
        Welnotec.Designers.Themes.CreateThemeDialog d = new Designers.Themes.CreateThemeDialog(ProcessInvoker, entityID);

        var w = new BackgroundWorker();
        w.CanCloseWhenCrashed = true;
        w.Completed += (sender, args) =>
                       SilverDispatcher.Send(() =>
                       {
                           w.Close();
                           d.Show();
                       });
        w.Show();
        w.Start(d.InitializeAsync);
    }

    void ProcessInvoker(string folderId, string themeName, string baseThemeName)
    {
        if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
        {
            DecisionsFramework.SL.SilverDispatcher.StartThread(new Action<string, string, string>(this.ProcessInvoker), folderId, themeName, baseThemeName);
        }
        else
        {
            try
            {
                ThemeData td = ThemeUtils.CreateThemeDataFromDefinition(baseThemeName);
                ThemeServiceClient client = new ThemeServiceClient();

                // This uses the folder stored by Execute, not the folderId argument the dialog
                // passed in.
                client.CreateTheme(this.userContext, themeName, td, this.folderId);
            }
            catch (Exception ex)
            {
                SilverErrorPopup.ShowExeption("Cannot create new theme", ex);
            }

            // This line is reached after a success and also after a caught failure.
            SilverDispatcher.Send(OnExecutionCompleted);
        }
    }
}
