/*
 * Collects a title, a description and an optional file in one OK/Cancel dialog. SetupDialog stacks
 * a title-and-description editor over an upload control in a two-row grid, copies in any file
 * dropped on the frontend, and stores which of the three parts are required. IsAccepted checks
 * those parts in order and warns about the first one missing. GetFileData and
 * GetTitleDescriptionAndFile read the finished input through IsAccepted, so SetupDialog must run
 * before either.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Actions.Common;
using Welnotec.Controls.Actions.Interfaces;
using FileData = DecisionsFramework.Data.DataTypes.FileData;
using Welnotec.Controls.General;
using System.IO;
using DecisionsFramework;

namespace Welnotec.Host.Actions.UI
{
    public class GetTitleDescriptionAndFileDialog : OKCancelDialog
    {
        const string WINDOW_ID = "GetTitleDescriptionAndFile";
        GetTitleAndDescriptionControl tAndDControl;  
        FileUpload upload;
        FileInfo file;
        /// <summary>
        /// The three ensure flags come from SetupDialog and drive IsAccepted.
        /// </summary>
        private bool ensureFileUpload;
        private bool ensureTitle;
        private bool ensureDescription;
        
        public void SetupDialog(string title, string label, TitleAndDescription currentAnswer, FileData _file, TextType textType, bool ensureTitle, bool ensureDescription, bool ensureFileUpload)
        { 
            // create the layout panel
            Grid panel = new Grid() { Height = Double.NaN, Width = Double.NaN, VerticalAlignment = VerticalAlignment.Stretch };
            // Row 0 takes all remaining height for the editor; row 1 sizes itself to the upload
            // control.
            panel.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            panel.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto});

            // add the title and description editor
            panel.Children.Add(tAndDControl = new GetTitleAndDescriptionControl());
            // NaN widths and heights mean automatic size in WPF. Together with the Stretch
            // alignments, they let the editor and both description boxes fill row 0 as the dialog
            // resizes, instead of keeping fixed sizes.
            tAndDControl.VerticalContentAlignment = VerticalAlignment.Stretch;
            tAndDControl.VerticalAlignment = VerticalAlignment.Stretch;
            tAndDControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            tAndDControl.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            tAndDControl.tbDescription.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            tAndDControl.tbDescription.VerticalContentAlignment = VerticalAlignment.Stretch;
            tAndDControl.tbDescription.VerticalAlignment = VerticalAlignment.Stretch;
            tAndDControl.tbDescription.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            tAndDControl.tbDescription.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            tAndDControl.tbDescription.HorizontalAlignment = HorizontalAlignment.Stretch;
            tAndDControl.rtbDescription.VerticalContentAlignment = VerticalAlignment.Stretch;
            tAndDControl.rtbDescription.VerticalAlignment = VerticalAlignment.Stretch;
            tAndDControl.rtbDescription.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            tAndDControl.rtbDescription.HorizontalAlignment = HorizontalAlignment.Stretch;
            tAndDControl.rtbDescription.Width = Double.NaN;
            tAndDControl.Width = Double.NaN;
            tAndDControl.Height = Double.NaN;
            tAndDControl.tbDescription.Width = Double.NaN;
            tAndDControl.tbDescription.Height = Double.NaN;
            tAndDControl.LayoutRoot.Width = Double.NaN;
            tAndDControl.LayoutRoot.Height = Double.NaN;
            tAndDControl.LayoutRoot.VerticalAlignment = VerticalAlignment.Stretch;
            tAndDControl.SetValue(Grid.RowProperty, 0);
            
            // The title and description requirements are passed to the editor, as well as being
            // kept on this dialog for IsAccepted.
            tAndDControl.Setup(currentAnswer, textType, ensureTitle, ensureDescription, null);

            // add the file upload
            panel.Children.Add(upload = new FileUpload());
            upload.SetValue(Grid.RowProperty, 1);
            upload.Margin = new Thickness(0, 5, 0, 0);
            upload.Setup(_file);
            upload.HorizontalAlignment = HorizontalAlignment.Stretch;
            upload.HorizontalContentAlignment = HorizontalAlignment.Left;
            upload.FileUploaded += new FileUploaded(OnFileSelected);


            // take over a dropped file
            if (Frontend.DropedFile != null)
            {
                upload.SelectedFile = Frontend.DropedFile;
                // A dropped file fills the form. Its name without extension is split at camel-case
                // boundaries and capitalized to form the title, and the full file name becomes the
                // description. The drop is then cleared so later dialogs do not reuse it.
                tAndDControl.Title = StringUtils.CapitalizeString(StringUtils.SplitCamelCaseString(Path.GetFileNameWithoutExtension(Frontend.DropedFile.Name), false));
                tAndDControl.Description = Frontend.DropedFile.Name;
                Frontend.DropedFile = null;
            }
            this.ensureFileUpload = ensureFileUpload;
            this.ensureTitle = ensureTitle;
            this.ensureDescription = ensureDescription;

            base.SetupDialog(title, label, panel, WINDOW_ID, new Size(400, 300));
        }

        void OnFileSelected(object sender, FileUploadedEventArgs e)
        {
            // A null event or file list becomes an empty array, so the field ends up null instead
            // of throwing.
            this.file = (e == null || e.Files == null ? new FileInfo[0] : e.Files).FirstOrDefault();
        }

        public FileData GetFileData()
        {
            // Validation runs on every call, so a failed check shows its warning and the method
            // returns null.
            if (IsAccepted() && upload != null)
            {
                return upload.GetFileData();
            }
            return null;
        }

        public override bool IsAccepted()
        {
            // Checks run in the order title, description, then file, and stop at the first
            // failure, so only one warning shows.
            if (ensureTitle && String.IsNullOrEmpty(tAndDControl.Title))
            {
                MessageDialog.Warn("Title is empty");
                return false;
            }
            if (ensureDescription && String.IsNullOrEmpty(tAndDControl.Description))
            {
                MessageDialog.Warn("Description is empty");
                return false;
            }
            if (ensureFileUpload && !upload.FilesSelected)
            {
                MessageDialog.Warn("File is not selected.");
                return false;
            }
            return true;
        }

        public TitleDescriptionAndFile GetTitleDescriptionAndFile()
        {

            var titleFileAndDescription = new TitleDescriptionAndFile()
            {
                Description = tAndDControl.Description,
                File = GetFileData()
            };
            // When the title is empty, the file name from the file data is used; with no file
            // data, the title stays unset.
            if (String.IsNullOrEmpty(tAndDControl.Title))
            {
                // Each GetFileData call reruns IsAccepted. When a required part is missing, both
                // the File property and this title fallback therefore end up null.
                var x = GetFileData();

                if (x != null)
                    titleFileAndDescription.Title = GetFileData().FileName;
            }
            else
                titleFileAndDescription.Title = tAndDControl.Title;
            return titleFileAndDescription;
        }
    }
}
