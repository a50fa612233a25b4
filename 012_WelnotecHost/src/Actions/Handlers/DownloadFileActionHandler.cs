/*
 * Saves the file behind a download action, for one entity or several, to a location the user
 * picks. Each Execute sets up a SaveFileDialog and tries to show it straight away. If that throws
 * a SecurityException, it shows a ConfirmActionDialog whose action opens the save dialog again. A
 * background thread then waits for that choice and fetches the bytes from CommonActionService; the
 * single-entity path may read them in chunks through FileReferenceService. Writing, the "File
 * saved!" message and OnExecutionCompleted are handed back to the UI thread. If the user cancels,
 * the thread returns without raising OnExecutionCompleted.
 */
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading;
using System.Windows.Controls;
using NorbeTix.UI.Actions.Interfaces;
using NorbeTix.UI.Dialogs;
using static NorbeTix.UI.SilverServices;
using Welnotec.Core.Helpers;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.FileReference;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Actions;

namespace Welnotec.Host.Actions.Handlers
{
	public class DownloadFileActionHandler : BaseActionHandler, IMultipleActionHandler
	{
		public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
		{
			DownloadFileAction downloadFileAction = (DownloadFileAction)action;
			SaveFileDialog dialog = new SaveFileDialog();
		    // Catch-all filter, kept unless the file info carries an extension.
		    dialog.Filter = "All Files (*.*)|*.*";

			// A suggested name is built only when one is asked for and a non-blank name is known.
			// Example: FileName "report.pdf" with extension "pdf" loses its extension, is cleaned
			// by StripInvalidCharactersFromVariableName, and then gets ".pdf" back, so the
			// appended dot and extension are never passed through the cleaning. With no extension,
			// the whole name is cleaned.
			if (downloadFileAction.SuggestFileName && downloadFileAction != null && downloadFileAction.FileInfo != null && !string.IsNullOrWhiteSpace(downloadFileAction.FileInfo.FileName))
			{
			    string fileName = downloadFileAction.FileInfo.FileName;
                if (!string.IsNullOrWhiteSpace(downloadFileAction.FileInfo.FileExtension))
                {
                    fileName = Path.GetFileNameWithoutExtension(downloadFileAction.FileInfo.FileName);
                }
			    fileName = DecisionsFramework.StringUtils.StripInvalidCharactersFromVariableName(fileName);
                if (!string.IsNullOrWhiteSpace(downloadFileAction.FileInfo.FileExtension))
                {
                    fileName =
                        string.Format("{0}.{1}", fileName, downloadFileAction.FileInfo.FileExtension);
                }
				dialog.DefaultFileName = fileName;
			}

            if (downloadFileAction.FileInfo != null)
            {
                // Example: extension "pdf" gives DefaultExt "pdf" and the filter "pdf File|*.pdf",
                // which replaces the catch-all.
                if (!string.IsNullOrEmpty(downloadFileAction.FileInfo.FileExtension))
                {
                    dialog.DefaultExt = downloadFileAction.FileInfo.FileExtension;
                    dialog.Filter = string.Format("{0} File|*.{1}", downloadFileAction.FileInfo.FileExtension, downloadFileAction.FileInfo.FileExtension);
                }
            }

            OnLayoutResized(200, 200);
            bool needActionConfirmation = false;
			// dr holds the result of the first attempt. It stays null when the dialog threw, and
			// the confirmation path below overwrites it.
			bool? dr = ShowSaveFileDialog(dialog, action, out needActionConfirmation);

            // Only needed if needActionConfirmation is true
            ConfirmActionDialog dlg = null;
		    // The confirmation dialog is built here on the calling thread, before the worker
		    // starts; the worker only shows it.
		    if (needActionConfirmation)
		    {
                dlg = ConfirmActionDialog.Build(action);
			}

			SilverDispatcher.StartSafeThread(() => // a thread is needed to preserve user action coming from the UI (ManualResetEvent is blocking)
			{
                if (needActionConfirmation)
                {
                    using (ManualResetEvent mre = new ManualResetEvent(false))
                    {
                        SilverDispatcher.Send(() =>
                        {
                            // The save dialog is shown from inside the confirmation dialog's
                            // action callback on the UI thread, and mre releases the waiting
                            // worker once that dialog closes.
                            dlg.ShowAction(() =>
                            {
                                dr = dialog.ShowDialog();
                                mre.Set();
                            });
                        });
                        // The worker blocks here until the callback above sets mre, so dr is read
                        // only after the second dialog has closed.
                        mre.WaitOne();
                    }
                }

                // Any result other than an explicit true (cancel, or null after the exception)
                // ends the thread with nothing fetched or saved.
                if (dr != true)
                    return;

                // A non-null reference means the file is read in pieces; null falls back to
                // fetching the whole FileData in one call.
                FileReference reference =
                    CommonActionService.ProcessDownloadFileActionForFileReference(userContext, downloadFileAction.ActionUniqueName, entityID);


                if (reference != null)
                {
                    // Chunks are at most 50000 bytes. Example: Size 120000 reads offsets 0, 50000
                    // and 100000, and the last read has its size cut to 20000. remaining then
                    // reaches 0, and the save is sent to the UI thread.
                    int size = 50000;
                    int start = 0;
                    int remaining = reference.Size;

                    if (size > reference.Size)
                    {
                        size = reference.Size;
                    }

                    List<byte> contents = new List<byte>();

                    for (int i = start; i < reference.Size; i += size)
                    {
                        if (remaining < size)
                        {
                            size = remaining;
                        }
                        FileData data = FileReferenceService.GetData(Context, reference, i, size);
                        // A null chunk adds no bytes but still counts against remaining.
                        if (data != null)
                            contents.AddRange(data.Contents);

                        remaining = remaining - size;

                        // Only the final iteration writes, so the collected content goes to the
                        // file once, in full.
                        if (remaining <= 0)
                        {
                            SilverDispatcher.Send(() =>
                                                      {
                                                          // OpenFile is called on the UI thread, after all
                                                          // bytes are held in memory.
                                                          using (Stream stream = dialog.OpenFile())
                                                          {
                                                              stream.Write(contents.ToArray(), 0, contents.Count);
                                                          }

                                                          MessageDialog.Show("File saved!");
                                                          OnExecutionCompleted();
                                                      });
                        }
                    }
                }
                else
                {
                    FileData file = CommonActionService.ProcessDownloadFileAction(userContext, downloadFileAction.ActionUniqueName, entityID);

                    // A null FileData shows "File is empty.." and does not raise
                    // OnExecutionCompleted.
                    SilverDispatcher.SafeSend(() =>
                                     {
                                         if (file != null)
                                         {
                                             using (Stream stream = dialog.OpenFile())
                                             {
                                                 stream.Write(file.Contents, 0, file.Contents.Length);
                                             }

                                             MessageDialog.Show("File saved!");
                                             OnExecutionCompleted();
                                         }
                                         else
                                         {
                                             MessageDialog.Show("File is empty..");
                                         }
                                     });
                }
            });
		}

        /// <summary>
        /// Downloads one combined file for several entities in a single server call. No file name
        /// is suggested, and the filter starts as DAT plus all files until an extension replaces
        /// it.
        /// </summary>
        public void Execute(AbstractUserContext userContext, 
            BaseActionType action, 
            EntityActionInfo[] actionIds, string folderID)
        {
            DownloadFileAction downloadFileAction = (DownloadFileAction)action;
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "DAT File (.dat)|*.dat|All Files (*.*)|*.*";

            if (downloadFileAction.FileInfo != null)
            {
                if (!string.IsNullOrEmpty(downloadFileAction.FileInfo.FileExtension))
                {
                    dialog.DefaultExt = downloadFileAction.FileInfo.FileExtension;
                    string s = string.Format("{0} File|*.{1}", downloadFileAction.FileInfo.FileExtension, downloadFileAction.FileInfo.FileExtension);
                    dialog.Filter = s;
                }
            }

            OnLayoutResized(200, 200);
		    bool needActionConfirmation = false;
			bool? dr = ShowSaveFileDialog(dialog, action, out needActionConfirmation);

			// Only needed if needActionConfirmation is true
            ConfirmActionDialog dlg = null;
			if (needActionConfirmation)
			{
				dlg = ConfirmActionDialog.Build(action);
			}

			SilverDispatcher.StartSafeThread(() => // a thread is needed to preserve user action coming from the UI (ManualResetEvent is blocking)
			{
                if (needActionConfirmation)
                {
                    using (ManualResetEvent mre = new ManualResetEvent(false))
                    {
                        SilverDispatcher.Send(() =>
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

                if (dr != true)
                    return;

                // All selected entities go to the server together under the one action name, and
                // the returned FileData is written whole.
                FileData file = CommonActionService.ProcessDownloadFileMultipleAction(userContext, downloadFileAction.ActionUniqueName,
                             actionIds.GetEntityActions());

                SilverDispatcher.SafeSend(() =>
                                 {
                                     if (file == null)
                                     {
                                         MessageDialog.Show("File is empty..");
                                         return;
                                     }

                                     using (Stream stream = dialog.OpenFile())
                                     {
                                         stream.Write(file.Contents, 0, file.Contents.Length);
                                     }

                                     MessageDialog.Show("File saved!");
                                     OnExecutionCompleted();
                                 });
            });
        }

		/// <summary>
		/// Drops the last dot-suffix when it contains the extension, compared case-insensitively.
		/// Example: "Data.PDF" with "pdf" gives "Data", while "data.txt" with "pdf" is returned
		/// unchanged.
		/// </summary>
		private string PrepareFileName(string fileName, string extension)
		{
			int idx = -1;
			string fn = fileName;
			string curExt = string.Empty;

			if (fileName.Contains("."))
				idx = fileName.LastIndexOf('.');

			if (idx != -1)
				curExt = fileName.Substring(idx).ToLower();

			if (idx != -1 && curExt.Contains(extension.ToLower()))
				fn = fileName.Remove(idx);

			return fn;
		}

		/// <summary>
		/// We created this sub routine to handle a possible exception when the user is not allowed to save files. 
		/// </summary>
		private bool? ShowSaveFileDialog(SaveFileDialog dialog, BaseActionType action, out bool needActionConfirmation)
		{
			// Returns the dialog's result. On SecurityException it returns null and sets
			// needActionConfirmation, so the caller can retry through a confirmation dialog; other
			// exceptions propagate.
			needActionConfirmation = false;
			bool? returnValue = null;
			try
			{
				returnValue = dialog.ShowDialog();
			}
			catch (SecurityException)
			{
				needActionConfirmation = true;

			}
			return returnValue;
		}
	}
}
