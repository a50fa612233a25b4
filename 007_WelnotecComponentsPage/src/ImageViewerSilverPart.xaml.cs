/*
 * Shows the image stored for the current folder and lets the user replace it by clicking. The
 * folder id taken in InitializePart names the document as the folder id followed by ".image".
 * InitializePartLayout fetches that document on a worker thread and decodes it on the dispatcher.
 * A click asks for confirmation, reads a chosen local file, stores it under the same id in the
 * folder and displays it. Mouse enter and leave show and hide the border element.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI;
using System.Windows.Browser;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Design.Page.Layouts;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Services.Document;
using System.Windows.Threading;
using DecisionsFramework.Data.ORMapper;
using NorbeTix.UI.Contexts;

namespace Welnotec.Components.Page
{
    /// <summary>
    /// SilverPart for viewing an image
    /// </summary>
    public partial class ImageViewerSilverPart : NorbeTix.UI.Controls.SilverPart
    {
        private static Log log = new Log("ImageViewerSilverPart");
        /// <summary>
        /// Folder id from InitializePart; every document id here is built from it, and an empty
        /// value means no image is loaded.
        /// </summary>
        private string folderId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageViewerSilverPart"/> class.
        /// Where you should initialize stuff.
        /// </summary>
        public ImageViewerSilverPart()
        {
            this.HideTitleBar = true;
            InitializeComponent();
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);
            folderId = context.FolderId;
            // Runtime always calls InitializePartLayout, which itself skips loading when the
            // folder id is empty.
            switch (EnvironmentState)
            {
                case SilverEnvironmentState.Runtime:
                    InitializePartLayout();
                    break;
                case SilverEnvironmentState.Preview:
                    // In preview the image loads only when a folder is known; otherwise the part
                    // is left inert like in the designer.
                    if(!String.IsNullOrEmpty(folderId))
                        InitializePartLayout();
                    else
                        LayoutRoot.IsHitTestVisible = false;
                    break;
                case SilverEnvironmentState.Design:
                default:
                    //if we are in the designer, set the part to not interact with
                    //so that the designer handles the mouse events.
                    LayoutRoot.IsHitTestVisible = false;
                    break;
            }
        }

        /// <summary>
        /// Loads the folder's image into the part.
        /// </summary>
        private void InitializePartLayout()
        {
            // With no folder id nothing is requested; the service call runs on a worker thread,
            // and the bitmap is built through Send because it assigns image.Source on the UI
            // thread.
            if (!String.IsNullOrEmpty(folderId))
                 SilverDispatcher.StartThread(() =>
                {
                    var id = string.Format("{0}.image", folderId);
                    FileData fileData = null;
                    // Any exception, such as no document existing for the id, is logged at info
                    // level and leaves fileData null, so the current image stays as it is.
                    try
                    {
                        fileData = SilverServices.DocumentService.GetDocumentData(SilverServices.Context, id);
                    }
                    catch
                    {
                        log.LogInfo(this, String.Format("Image is not set for the folderid = {0}", folderId));
                    }
                    SilverDispatcher.Send(() =>
                        {
                            if (fileData != null)
                            {
                                // The document bytes are wrapped in a memory stream and decoded
                                // into a BitmapImage that becomes the image's source.
                                using (var ms = new MemoryStream(fileData.Contents))
                                {
                                    var bi = new BitmapImage();
                                    bi.SetSource(ms);
                                    image.Source = bi;
                                }
                            }
                        });
                });
        }

        /// <summary>
        /// Any left-button release on the grid asks for confirmation before changing the image.
        /// </summary>
        private void grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {            
                NorbeTix.UI.Dialogs.MessageDialog.Show
                    ("Confirm", "Do you want to change the image?", MessageDialogButton.Yes | MessageDialogButton.No, MessageDialogIcon.Question, OnConfirmDialogClosed);
        }

        private void OnConfirmDialogClosed(MessageDialogBase dialog, NorbeTix.UI.Dialogs.MessageDialogEventArgs args)
        {
            // Only Yes continues; a cancelled file dialog returns false or null, and then nothing
            // is uploaded.
            if (args.MessageDialogResult == MessageDialogButton.Yes)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                bool? result = dlg.ShowDialog();
                if(result!=null && result.Value)
                {
                    var fileInfo=dlg.File;
                    var fileData = GetFileData(fileInfo);
                    if(fileData!=null)
                        SilverDispatcher.StartThread(() =>
                        {
                            // This is the same id InitializePartLayout reads, so the upload
                            // becomes the folder's image; for example, folder "F1" gives
                            // "F1.image".
                            var id = string.Format("{0}.image", folderId);
                            Document newDocument = new Document();
                            newDocument.EntityFolderID = this.folderId;
                            newDocument.DocumentName = fileData.FileName;
                            // The document type is the file's extension and its name is the file's
                            // name.
                            newDocument.DocumentType = fileInfo.Extension;
                            newDocument.DocumentID = id;

                            SilverServices.DocumentService.AddDocumentInFolder(SilverServices.Context, newDocument, fileData);
                            // After the upload the chosen bytes are shown directly, without
                            // fetching the document again.
                            SilverDispatcher.Send(() =>
                            {
                                using (var ms = new MemoryStream(fileData.Contents))
                                {
                                    var bi = new BitmapImage();
                                    bi.SetSource(ms);
                                    image.Source = bi;
                                }
                            });
                        });
                }
            }
        }

        /// <summary>
        /// Reads the file into an array sized from file.Length and pairs the bytes with the file's
        /// name.
        /// </summary>
        private FileData GetFileData(FileInfo file)
        {
            byte[] fileData;

            using (Stream stream = file.OpenRead())
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    fileData = new byte[file.Length];
                    reader.Read(fileData, 0, fileData.Length);
                }
            }
            return new FileData()
            {
                Contents = fileData,
                FileName = file.Name
            };
        }

        /// <summary>
        /// The border is shown while the pointer is over the part and collapsed again when it
        /// leaves.
        /// </summary>
        private void LayoutRoot_MouseEnter(object sender, MouseEventArgs e)
        {
            border.Visibility = System.Windows.Visibility.Visible;
        }

        private void LayoutRoot_MouseLeave(object sender, MouseEventArgs e)
        {
            border.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
