/*
 * Two button handlers that find the folder action named "Database Structure" in sub-category "User
 * Defined Types" and run it against the current folder. The action list is fetched on a background
 * thread, and the command is then run back on the UI dispatcher. If no action matches, the click
 * does nothing.
 */
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Actions;
using DecisionsFramework.ServiceLayer.Actions;
using System.Linq;
using DecisionsFramework.SL;
using NorbeTix.UI;
using System.Windows.Controls;

namespace Welnotec.Editors.Controls
{
    public partial class DefinedTypeControl : UserControl
    {
        public DefinedTypeControl()
        {
            InitializeComponent();
        }
      

        private void ButtonBase_NewClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The folder id is read here, before the thread starts, so the background lambda works
            // with the folder that was current at click time.
            string currentFolderId = LocalServicesHelper.NavigationService.CurrentFolderId;
            SilverDispatcher.StartSafeThread(() =>
            {
                BaseActionType[] actions = SilverServices.FolderService.GetActionsForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof(Folder).FullName, currentFolderId);
                // FirstOrDefault returns null when no action has both this name and this
                // sub-category, and the null check below then skips execution.
                BaseActionType addDefinedTypeAction = actions.FirstOrDefault(a => a.Name == "Database Structure" && a.SubCategory == "User Defined Types");
                if (addDefinedTypeAction != null)
                {
                    // The action list is looked up off the UI thread, but the command is run
                    // through the dispatcher.
                    SilverDispatcher.Send(() =>
                    {
                        // The current folder id is passed both as the entity id and as the last
                        // argument.
                        NorbeTix.UI.Actions.ActionHelper.ExecuteCommand(addDefinedTypeAction, SilverServices.Context, typeof(Folder).FullName, currentFolderId, currentFolderId);
                    });
                }
            });
        }

        private void ButtonBase_EditClick(object sender, System.Windows.RoutedEventArgs e)
        {
            string currentFolderId = LocalServicesHelper.NavigationService.CurrentFolderId;
            // The Edit button follows the same steps as the New button and looks up the same
            // action.
            SilverDispatcher.StartSafeThread(() =>
            {
                BaseActionType[] actions = SilverServices.FolderService.GetActionsForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof(Folder).FullName, currentFolderId);
                BaseActionType addDefinedTypeAction = actions.FirstOrDefault(a => a.Name == "Database Structure" && a.SubCategory == "User Defined Types");
                if (addDefinedTypeAction != null)
                {
                    SilverDispatcher.Send(() =>
                    {
                        NorbeTix.UI.Actions.ActionHelper.ExecuteCommand(addDefinedTypeAction, SilverServices.Context, typeof(Folder).FullName, currentFolderId, currentFolderId);
                    });
                }
            });

        }
    }
}
