/*
 * Asks the user for one file in an OK/Cancel dialog. SetupDialog builds a single-select upload
 * control whose filter follows the requested file kind, and hands it any file dropped on the
 * frontend. The control's FileUploaded event marks the dialog accepted, and both IsAccepted and
 * GetAnswer depend on that flag.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;
using Welnotec.Controls.Actions.Interfaces;
using Welnotec.Controls.General;
using FileData = DecisionsFramework.Data.DataTypes.FileData;

namespace Welnotec.Host.Actions.UI
{
    public class GetFileActionDialog : OKCancelDialog, IGetFileActionDialog
    {
        private FileUpload upload;
        FileInfo file = null;
        /// <summary>
        /// Set only by fileUploaded, and stays false until the upload control reports at least one
        /// file.
        /// </summary>
        private bool accepted = false;

        public GetFileActionDialog()
        {
             Height = 125;
            Width = 250;
        }

        public void SetupDialog(string title, string label, FileData currentAnswer)
        {
            // Without a filter argument, every file type is offered.
            SetupDialog(title, label, currentAnswer, DecisionsFramework.ServiceLayer.Actions.Common.FileFilter.All);
        }

        public void SetupDialog(string title, string label, FileData currentAnswer, DecisionsFramework.ServiceLayer.Actions.Common.FileFilter filter)
        {
            string fileFilter = "All Files (*.*)|*.*";
            switch (filter)
            {
                case DecisionsFramework.ServiceLayer.Actions.Common.FileFilter.Text:
                    // The specific pair is put before the all-files pair. For example, Text gives
                    // "Text Files|*.txt;*.doc;*.docx;*.rtf|All Files (*.*)|*.*", while any other
                    // filter value keeps only the all-files pair.
                    fileFilter = string.Format("Text Files|*.txt;*.doc;*.docx;*.rtf|{0}", fileFilter);
                    break;
                case DecisionsFramework.ServiceLayer.Actions.Common.FileFilter.Images:
                    fileFilter = string.Format("JPEG image(*.jpg);PNG image(*.png);GIF image(*.gif);BMP image(*.bmp);TIFF image(*.tiff);ICO icone(*.ico)|*.jpg;*.png;*.gif;*.bmp;*.tiff;*.ico|{0}", fileFilter);
                    break;
                default:
                    break;
            }
            upload = new FileUpload();
            upload.Multiselect = false;
            upload.Filter = fileFilter;
            upload.FilterIndex = 1;
            upload.FileUploaded += new Welnotec.Controls.General.FileUploaded(fileUploaded);

            // A dropped file is handed to the control and then cleared, so later dialogs do not
            // pick it up again.
            if (Frontend.DropedFile != null)
            {
                upload.SelectedFile = Frontend.DropedFile;
                Frontend.DropedFile = null;
            }



            base.SetupDialog(title, label, upload);
        }

        private void fileUploaded(object sender, FileUploadedEventArgs e)
        {
            var fileEnumerator = e.Files.GetEnumerator();
            if (fileEnumerator.MoveNext())
            {
                accepted = true;
                file = fileEnumerator.Current;
            }
        }

        /// <summary>
        /// Returns the control's file data only after IsAccepted passes. Otherwise it returns null,
        /// after IsAccepted has shown its warning.
        /// </summary>
        public FileData GetAnswer()
        {
            if (IsAccepted())
            {
                return upload.GetFileData();
            }
            return null;
        }

        public override bool IsAccepted()
        {
            if (accepted == false)
            {
                MessageDialog.Warn("File is not selected.");
                return false;
            }
            return true;
        }
    }
}
