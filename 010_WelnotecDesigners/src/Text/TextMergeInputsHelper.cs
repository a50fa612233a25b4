/*
 * Collects the inputs a text merge needs before it can run. GatherInputs moves itself off the UI
 * thread and asks the service for the text's inputs; when there are none, it reports success at
 * once. Otherwise it registers a context provider for the inputs and opens EditTextInputDialog on
 * the UI thread. The outcome is reported through the callback when the dialog closes.
 */
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.ViewModel;
using DecisionsFramework.SL;
using Welnotec.Core.Helpers;

namespace Welnotec.Designers.Text
{
    public class TextMergeInputsHelper
    {
        public static void GatherInputs(string actionName, string textId, GatherTextInputsDone completedCallback)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                // The method restarts on a new thread with the same arguments, so the service
                // calls below run off the UI thread.
                SilverDispatcher.StartThread<string, string, GatherTextInputsDone>(GatherInputs, actionName, textId, completedCallback);
            }
            else
            {
                DataDescription[] dataDescriptions = SilverServices.TextMergeEditService.GetTextMergeInputs(SilverServices.Context, textId);

                if (dataDescriptions.Length == 0)
                {
                    // Success with a null context id means there was nothing to fill in.
                    if (completedCallback != null) { completedCallback(true, null); }
                    return;
                }

                string contextId = SilverServices.TextMergeEditService.RegisterContextProviderForInputs(SilverServices.Context, textId);

                SilverDispatcher.Send(() =>
                {
                    SilverInvoker.SafeExecute(() =>
                    {
                        // Saving is disabled for this dialog.
                        var dialog = new EditTextInputDialog(false, textId);
                        dialog.SetEditingContext(contextId);
                        dialog.Closed += (s, e) =>
                        {
                            if (completedCallback != null)
                            {
                                // Confirming hands back the registered context id, while
                                // cancelling reports false with no id.
                                if (dialog.IsConfirmed)
                                {
                                    completedCallback(true, contextId);
                                }
                                else
                                {
                                    completedCallback(false, null);
                                }
                            }
                        };
                        dialog.Show();
                    });
                });
            }
        }
    }
}
