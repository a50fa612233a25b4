/*
 * Handles an open-file action in one of three ways, chosen by the file extension and the document
 * type. With no extension, it asks the user for a save location, fetches the file bytes in a
 * background call and writes them from the UI dispatcher. Otherwise it looks up the document type
 * for the extension. It then either shows the bytes in an internal viewer window or opens a
 * GetFile.ashx handler URL in a new browser window. Service calls run off the UI thread, and each
 * UI step is sent back through SilverDispatcher.Send.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Browser;
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls.Layers;
using Welnotec.Core;
using Welnotec.Core.Helpers;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Document;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Data.DataTypes;
using Welnotec.Host.Actions.UI;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Properties.Attributes;

namespace Welnotec.Host.Actions.Handlers
{
    public class OpenFileActionHandler : BaseActionHandler
    {
        /// <summary>
        /// These two constants are the query-string parameter names in the GetFile.ashx URL that
        /// Execute builds.
        /// </summary>
        public const string ENTITY_ID = "EntityID";
        public const string ACTION_UNIQUE_NAME = "ActionUniqueName";
        /// <summary>
        /// Holds the internal viewer window opened most recently; each viewer open replaces it.
        /// </summary>
        private SilverWindow window;

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            OpenFileAction openFileAction = (OpenFileAction)action;
            // A null or empty extension takes the save-to-disk path; any other extension goes
            // through the document-type lookup.
            if (string.IsNullOrEmpty(openFileAction.FileInfo.FileExtension))
            {
                OnLayoutResized(200, 200);
                
                // The dialog is shown on the calling thread before any background work starts, and
                // its OpenFile stream is used later inside the dispatcher callback.
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.DefaultExt = "png";
                dialog.Filter = "png File|*.png|jpg File|*.jpg|bmp File|*.bmp|gif File|*.gif";
                // ShowDialog returns a nullable bool and only an explicit true continues, so on
                // cancel nothing is fetched and OnExecutionCompleted is not called.
                if (dialog.ShowDialog() == true)
                {
                    SilverInvoker.SafeExecuteAsync(() =>
                    {
                        // The download runs on the async worker, and its result is handed to the
                        // UI dispatcher, where the dialog stream is written and the message box is
                        // shown.
                        FileData file = NorbeTix.UI.SilverServices.CommonActionService.ProcessDownloadFileAction(userContext, openFileAction.ActionUniqueName, entityID);
                        SilverDispatcher.Send(() => SilverInvoker.SafeExecute(() =>
                        {
                            using (Stream stream = dialog.OpenFile())
                            {
                                // Writes the whole byte array in one call; the using block closes
                                // the stream before the confirmation message appears.
                                stream.Write(file.Contents, 0, file.Contents.Length);
                            }
                            MessageDialog.Show("File saved!");
                            SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
                        }));
                    });
                }
            }
            else
            {
                SilverDispatcher.StartThread(() =>
                {
                    DocumentType docType = NorbeTix.UI.SilverServices.DocumentService.GetDocumentTypeByExtension(userContext, openFileAction.FileInfo.FileExtension);
                    SilverDispatcher.Send(() =>
                    {
                        // OpenInInternalViewer chooses between an in-app viewer window and a
                        // browser navigation to the file handler.
                        if (docType.OpenInInternalViewer)
                        {
                            // A second background call fetches the document bytes; the viewer is
                            // then built on the UI thread from those bytes and the document type's
                            // extension.
                            SilverDispatcher.StartThread(() =>
                            {
                                FileData data = NorbeTix.UI.SilverServices.DocumentService.GetDocumentData(userContext, entityID);
                                SilverDispatcher.Send(() =>
                                {
                                    InternalViewer viewer = new InternalViewer(data.Contents, docType.Extension);
                                    window = new SilverWindow(viewer) { Title = data.FileName };
                                    window.Show();
                                });
                            });
                        }
                        else
                        {
                            SilverDispatcher.Send(() =>
                            {
                                System.Text.StringBuilder documentUri = new System.Text.StringBuilder();
                                Uri uri;
                                if (userContext is SessionUserContext)
                                {
                                    string sessionId = (userContext as SessionUserContext).SessionValue;
                                    documentUri = new System.Text.StringBuilder(
                                        string.Format("{0}GetFile.ashx?SessionID={5}&{1}={2}&{3}={4}", GetAbsolutPathFromUri(), ACTION_UNIQUE_NAME, openFileAction.ActionUniqueName, ENTITY_ID, entityID, sessionId));
                                }
                                else
                                {
                                    documentUri = new System.Text.StringBuilder(
                                    string.Format("{0}GetFile.ashx?{1}={2}&{3}={4}", GetAbsolutPathFromUri(), ACTION_UNIQUE_NAME, openFileAction.ActionUniqueName, ENTITY_ID, entityID));
                                }
                                uri = new Uri(documentUri.ToString());
                                // The _blank target opens the handler URL in a new browser window.
                                HtmlPage.Window.Navigate(uri, "_blank");
                            });
                        }
                    });
                });
            }
        }

        public static string GetAbsolutPathFromUri()
        {
            string uriString = SilverApplication.ApplicationBaseURL;
            if (!uriString.EndsWith("/"))
                uriString += "/";
            return string.Format("{0}Handlers/", uriString);
        }
    }
}
