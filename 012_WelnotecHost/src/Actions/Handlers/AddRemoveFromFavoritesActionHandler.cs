/*
 * Toggles whether the folder identified by entityID is in the user's favorites, after asking the
 * user to confirm. Execute looks up the folder's favorite state and name inside
 * SilverDispatcher.StartThread. It then builds and shows a Yes/Cancel dialog, worded for adding or
 * removing, inside SilverDispatcher.Send. When the dialog closes, a confirmation runs the matching
 * FolderService call in another StartThread block and reports completion through Send. A cancel
 * reports completion at once.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using Welnotec.Core;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Host.Actions.Handlers
{
    public class AddRemoveFromFavoritesActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            OKCancelDialog dlg = null;
            // Set by the lookup and read later by both the dialog wording and the Closed handler,
            // so the action taken matches the question that was shown.
            bool inFavorites = false;

            SilverDispatcher.StartThread(() =>
            {
                inFavorites = FolderService.FolderInFavorites(userContext, entityID);
                var folder = FolderService.GetByID(userContext, entityID);
                var foldername = string.Empty;

                // If no folder is found, the name stays empty and the dialog still appears, with
                // blank quotes in its text.
                if (folder != null)
                    foldername = folder.EntityName;

                SilverDispatcher.Send(() =>
                {
                    if (!inFavorites)
                    {
                        dlg = OKCancelDialog.SetupDialog(
                            "Add to favorites",
                            string.Format("Do you want to add '{0}' folder to favorites?", foldername),
                            "Yes",
                            "Cancel");
                    }
                    else
                    {
                        dlg = OKCancelDialog.SetupDialog(
                            "Remove from favorites",
                            string.Format("Are you sure you want to remove '{0}' folder from favorites?", foldername),
                            "Yes",
                            "Cancel");
                    }

                    // Each branch of this handler ends in OnExecutionCompleted, either directly on
                    // cancel or after the favorites service call returns.
                    dlg.Closed += (sender, e) =>
                    {
                        if (dlg.IsConfirmed)
                        {
                            if (!inFavorites)
                            {
                                // The change runs through StartThread like the lookup, and
                                // completion is reported back through Send only after
                                // AddFolderToFavorites returns.
                                SilverDispatcher.StartThread(() =>
                                {
                                    FolderService.AddFolderToFavorites(userContext, entityID);
                                    SilverDispatcher.Send(() =>
                                    {
                                        OnExecutionCompleted();
                                    });
                                });
                            }
                            else
                            {
                                SilverDispatcher.StartThread(() =>
                                {
                                    // Same pattern as the add branch, and the dialog asked about
                                    // removal because inFavorites was true.
                                    FolderService.RemoveFolderFromFavorites(userContext, entityID);
                                    SilverDispatcher.Send(() =>
                                    {
                                        OnExecutionCompleted();
                                    });
                                });
                            }
                        }
                        else
                        {
                            OnExecutionCompleted();
                        }
                    };
                    OnLayoutResized(200,200);
                    dlg.Show();
                });
            });
        }
    }
}
