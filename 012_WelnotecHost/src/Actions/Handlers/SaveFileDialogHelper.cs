/*
 * Asks where to save a CSV file. If the user picks a file, it writes the producer's text into it,
 * shows "File saved!", and calls the optional completion handler. The save dialog is tried
 * directly first. If that throws SecurityException, it is opened again from inside the action that
 * a ConfirmActionDialog runs. The rest happens on a worker thread, which waits for that second
 * dialog and then marshals the file write back through the dispatcher.
 */
using NorbeTix.UI.Actions;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using System;
using System.IO;
using System.Security;
using System.Threading;
using System.Windows.Controls;
using SL = DecisionsFramework.SL;

namespace Welnotec.Host.Actions.Handlers{
    static class SaveFileDialogHelper
    {
        public static void Show(BaseActionType action, Func<string> fileContentProducer, Action saveCompleteHandler)
        {
            var dialog = new SaveFileDialog();
            dialog.Filter = "CSV File (.csv)|*.csv|All Files (*.*)|*.*";
            bool needActionConfirmation = false;
            // The first attempt. It returns null when the user cancels, and also when a
            // SecurityException is caught.
            bool? dr = ShowSaveFileDialog(dialog, action, out needActionConfirmation);
            ConfirmActionDialog dlg = null;
            // The confirmation dialog is built on the calling thread, before the worker thread
            // starts.
            if (needActionConfirmation)
                dlg = ConfirmActionDialog.Build(action);

            SL.SilverDispatcher.StartSafeThread(() =>
            {
                if (needActionConfirmation)
                {
                    // The event blocks the worker until the callback has set dr from the second
                    // ShowDialog call.
                    using (ManualResetEvent mre = new ManualResetEvent(false))
                    {
                        SL.SilverDispatcher.Send(() =>
                        {
                            dlg.ShowAction(() =>
                                {
                                    dr = dialog.ShowDialog();
                                    mre.Set();
                                });
                        });
                        mre.WaitOne();
                    }
                }

                // Only an explicit true writes the file. A false or null result ends the work
                // without calling saveCompleteHandler.
                if (dr == true)
                {
                    // The producer is called here, inside the write, so its text is built on the
                    // dispatcher thread just before saving.
                    SL.SilverDispatcher.SafeSend(() =>
                    {
                        using (StreamWriter writer = new StreamWriter(dialog.OpenFile()))
                        {
                            writer.Write(fileContentProducer());
                        }
                        MessageDialog.Show("File saved!");
                        if (saveCompleteHandler != null)
                            saveCompleteHandler();
                    });
                }
            });
        }

        /// <summary>
        /// Only SecurityException is caught and turned into the confirmation flag; any other
        /// exception goes to the caller.
        /// </summary>
        private static bool? ShowSaveFileDialog(SaveFileDialog dialog, BaseActionType action, out bool needActionConfirmation)
        {
            needActionConfirmation = false;

            bool? dr = null;
            try
            {
                dr = dialog.ShowDialog();
            }
            catch (SecurityException)
            {
                needActionConfirmation = true;
            }
            return dr;
        }
    }
}
