/*
 * Changes client logging categories in one of three modes chosen by the action's SetType: pick
 * categories from a checked list, enable all, or disable all. Execute builds both a list box and a
 * prompt text, fills whichever one the mode needs, and shows an OK/Cancel dialog. On a true result
 * the Closed handler applies the change and saves it with SilverLog.SaveSettings. On any other
 * result it only reports completion.
 */
using System;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Logging;
using NorbeTix.UI.Dialogs;
using System.Windows.Controls;
using NorbeTix.UI.Logging;
using Welnotec.Controls.Editors;
using System.Linq;
using System.Windows;

namespace Welnotec.Host.Actions.Handlers
{
    public class SetClientLogCategoriesActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            OKCancelDialog dialog = new OKCancelDialog();
            CheckedListBox listbox = new CheckedListBox();
            TextBlock text = new TextBlock();
            var categoryAction = (SetClientLogCategoriesAction)action;

            // The list holds every category, and each one found in the enabled list starts
            // checked.
            if (categoryAction.SetType == ClientLogCategoriesSetType.EnableDisableCategories)
            {
                listbox.ItemsSource = DecisionsFramework.Log.GetLoggingCategories();
                foreach (string item in DecisionsFramework.Log.GetLoggingCategories())
                {
                    if (Array.IndexOf(DecisionsFramework.Log.GetEnabledLoggingCategories(), item) >= 0)
                        listbox.SelectedItems.Add(item);
                }
            }

            // The enable-all and disable-all modes need only the question text; the list box stays
            // unused for them.
            if (categoryAction.SetType == ClientLogCategoriesSetType.EnableAllCategories)
                text.Text = "Do you want to enable all server log categories ?";
            else if (categoryAction.SetType == ClientLogCategoriesSetType.DisableAllCategories)
                text.Text = "Do you want to disable all server log categories ?";

            // The list mode is set up through SetupDialog, while the other two modes set the
            // title, button texts and content one by one.
            if (categoryAction.SetType == ClientLogCategoriesSetType.EnableDisableCategories)
                dialog.SetupDialog("Enable/Disable Client Log Categories", "Enable/Disable", "Ok", listbox);
            else
            {
                dialog.WindowTitle = "Client Log Categories";
                dialog.OKButtonText = "Ok";
                dialog.CancelButtonText = "Cancel";
                dialog.DialogContent = text;
            }

            dialog.Closed += (a, b) =>
                {
                    bool? dialogResult = dialog.DialogResult;
                    if (dialogResult.HasValue && dialogResult == true)
                    {
                        if (categoryAction.SetType == ClientLogCategoriesSetType.EnableDisableCategories)
                        {
                            // An empty selection disables every category, and the settings are
                            // still saved.
                            if (listbox.SelectedItems != null)
                            {
                                // Each checked category is enabled and every other category is
                                // disabled, so the result matches the checks exactly. For example,
                                // categories A, B and C with only A checked enables A and disables
                                // B and C.
                                var enabledOptions = listbox.SelectedItems.Cast<string>();

                                foreach (string item in enabledOptions)
                                {
                                    DecisionsFramework.Log.EnableLoggingCategory(item);
                                }

                                string[] categoriesToRemove = DecisionsFramework.Log.GetLoggingCategories().Except(enabledOptions).ToArray();

                                foreach (string item in categoriesToRemove)
                                {
                                    DecisionsFramework.Log.DisableLoggingCategory(item);
                                }
                            }
                        }
                        else if (categoryAction.SetType == ClientLogCategoriesSetType.EnableAllCategories)
                            DecisionsFramework.Log.EnableAllLoggingCategories();
                        else if (categoryAction.SetType == ClientLogCategoriesSetType.DisableAllCategories)
                            DecisionsFramework.Log.DisableAllLoggingCategories();
                        // Saving runs after whichever mode has applied its change.
                        SilverLog.SaveSettings();
                    }
                    else
                        OnExecutionCompleted();
                };
            OnLayoutResized(200, 200);
            dialog.Show();
        }
    }
}
