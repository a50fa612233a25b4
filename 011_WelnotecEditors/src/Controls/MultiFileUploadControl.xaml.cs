/*
 * Keeps a list of files the user picks from disk and reads each one fully into memory as a
 * FileData, using either of two layouts. In the link layout, linksControl shows one deletable link
 * per file. In the newer layout, lstFilesNew shows rows with check boxes. Both layouts share
 * fileDatas, which GetFileDatas copies out and SetFileDatas merges into by file name. FilesChanged
 * fires after a file is added or removed through the UI, but not after SetFileDatas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DecisionsFramework.Data.DataTypes;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using NorbeTix.UI.XamlConverters;
using Welnotec.Controls;

namespace Welnotec.Editors.Controls
{
    public partial class MultiFileUploadControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so it defaults to false and has no change callback.
        /// </summary>
        public static readonly DependencyProperty IsNewStyleProperty = DependencyProperty.Register("IsNewStyle", typeof(bool), typeof(MultiFileUploadControl), null);
        /// <summary>
        /// In this class it is set only by UpdateButtonStyle, and only to true.
        /// </summary>
        public static readonly DependencyProperty IsUnderlinedProperty = DependencyProperty.Register("IsUnderlined", typeof(bool), typeof(MultiFileUploadControl), null);



        /// <summary>
        /// Rows bound to lstFilesNew. Unlike fileDatas, it still holds rows the user has unchecked
        /// until the next attach.
        /// </summary>
        private List<FileData> fileDatasForNewStyle = new List<FileData>();


        OpenFileDialog ofd;
        /// <summary>
        /// The files handed out by GetFileDatas. The add paths and SetFileDatas skip a file whose
        /// name is already present; the check box handlers add and remove without that test.
        /// </summary>
        List<FileData> fileDatas;
        private List<FileData> FileDatas
        {
            get { return fileDatas; }
            set { fileDatas = value; }
        }
        public ListBox ProgressList
        {
            get { return progressBarLst; }
            set { progressBarLst = value; }
        }
        public ListBox DataListBox
        {
            get { return lstFilesNew; }
            set { lstFilesNew = value; }
        }



        public bool IsNewStyle
        {
            get { return (bool)GetValue(IsNewStyleProperty); }
            set { SetValue(IsNewStyleProperty, value); }
        }
        public bool IsUnderlined
        {
            get { return (bool)GetValue(IsUnderlinedProperty); }
            set { SetValue(IsUnderlinedProperty, value); }
        }
        public MultiFileUploadControl()
        {
            InitializeComponent();

            // The add and delete buttons use the same handlers as the per-row RemoveCommand built
            // in BuildLinkArrayItems.
            linksControl.OnAddClick += new RoutedEventHandler(btnAdd_Click);
            linksControl.OnDeleteClick += new RoutedEventHandler(btnRemove_Click);

            ofd = new OpenFileDialog();
            fileDatas = new List<FileData>();
        }

        public event EventHandler FilesChanged;
        public void InvokeFilesChanged(EventArgs e)
        {
            if (FilesChanged != null)
                FilesChanged(this, e);
        }

        void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            bool? ofdResult = ofd.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true goes on to read the
            // file.
            if (ofdResult.HasValue && ofdResult.Value == true)
            {
                // The buffer is sized from the file length, so the whole file is held in memory in
                // FileData.Contents.
                byte[] buff = new byte[ofd.File.Length];
                FileStream fs = ofd.File.OpenRead();
                fs.Read(buff, 0, buff.Length);

                FileData fd = new FileData();
                fd.Contents = buff;
                fd.FileName = ofd.File.Name;

                // Duplicates are matched by file name alone. Picking "a.txt" from a second folder
                // is silently ignored, and FilesChanged is not raised.
                bool isDuplicate = false;

                foreach (FileData fdata in fileDatas)
                {
                    if (fdata.FileName == fd.FileName)
                    {
                        isDuplicate = true;
                    }
                }

                if (!isDuplicate)
                {
                    fileDatas.Add(fd);
                    RefreshFileDatasView();
                    InvokeFilesChanged(null);
                }

                // The stream is closed whether or not the file was added.
                fs.Close();
            }
        }

        /// <summary>
        /// The whole link list is rebuilt on each change, so each link's arrayIndex always equals
        /// its position in FileDatas.
        /// </summary>
        private void RefreshFileDatasView()
        {
            if (FileDatas != null)
                linksControl.SetLinkItems(BuildLinkArrayItems(FileDatas.ToArray()));
            else
                linksControl.SetLinkItems(new LinkArrayItem[] { });
        }

        LinkArrayItem[] BuildLinkArrayItems(FileData[] fileDatas)
        {


            List<LinkArrayItem> arrayItems = new List<LinkArrayItem>();
            int i = 0;
            foreach (FileData fileData in fileDatas)
            {
                // The command parameter becomes the sender of btnRemove_Click, which uses it to
                // find and select the row to remove.
                arrayItems.Add(new LinkArrayItem(fileData.FileName, arrayIndex: i)
                {
                    IsEditable = false,
                    IsDeletable = true,
                    RemoveCommand = new DelegateCommand(param => btnRemove_Click(param, new RoutedEventArgs()))
                });
                i++;
            }
            return arrayItems.ToArray();
        }


        public void UpdateButtonStyle(FontFamily fontFamily, double fontSize, FontStyle fontStyle, FontWeight fontWeight,
            Brush foreground, TextDecorationCollection textDecoration)
        {
            btnAttachFile.FontFamily = lstFilesNew.FontFamily = fontFamily;
            btnAttachFile.FontSize = lstFilesNew.FontSize = fontSize;
            btnAttachFile.FontStyle = lstFilesNew.FontStyle = fontStyle;
            btnAttachFile.FontWeight = lstFilesNew.FontWeight = fontWeight;
            btnAttachFile.Foreground = lstFilesNew.Foreground = foreground;

            // Only the Underline decoration switches the button to the underlined link style; any
            // other value leaves the style and IsUnderlined as they were.
            if (textDecoration == TextDecorations.Underline)
            {
                IsUnderlined = true;
                ThemeManager.SetStyleKey(btnAttachFile, "ButtonAsLinkWithUnderline");
            }
        }

        void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // When the sender cannot be matched to a row, nothing is removed and no event fires.
            // Otherwise the selected row's label, which is the file name, locates the FileData.
            // This works because the add paths keep names unique.
            if (linksControl.SelectItemBySenderContext(sender))
            {
                var fd = FileDatas.FirstOrDefault(f => f.FileName == linksControl.GetSelectedItemLabel());
                if (fd != null)
                    FileDatas.Remove(fd);
                RefreshFileDatasView();
                InvokeFilesChanged(null);
            }
        }

        /// <summary>
        /// Returns a new array, so callers cannot change the internal list through it. A null list
        /// yields an empty array.
        /// </summary>
        public FileData[] GetFileDatas()
        {

            IEnumerable<FileData> source = this.FileDatas;

            if (source == null)
            {
                source = new FileData[0];
            }

            return source.ToArray();
        }
        /// <summary>
        /// Merges by name: files already present stay, and new names are appended in order. Only
        /// the link view is refreshed, lstFilesNew is not touched, and FilesChanged is not raised.
        /// Null input does nothing at all.
        /// </summary>
        public void SetFileDatas(FileData[] fileDatas)
        {
            if (fileDatas != null)
            {
                foreach (FileData fileData in fileDatas)
                {
                    if (this.FileDatas != null)
                    {
                        bool flagExists = this.FileDatas.Any(f => f.FileName == fileData.FileName);
                        if (!flagExists)
                        {
                            this.FileDatas.Add(fileData);
                        }
                    }

                }

                this.RefreshFileDatasView();
            }
        }









        // NEW UI
        private void btnAttachFile_Click(object sender, RoutedEventArgs e)
        {
            // Reads the file the same way as btnAdd_Click, but feeds the check box list as well as
            // fileDatas.
            bool? ofdResult = ofd.ShowDialog();
            if (ofdResult.HasValue && ofdResult.Value == true)
            {
                byte[] buff = new byte[ofd.File.Length];
                FileStream fs = ofd.File.OpenRead();
                fs.Read(buff, 0, buff.Length);

                FileData fd = new FileData();
                fd.Contents = buff;
                fd.FileName = ofd.File.Name;


                bool isDuplicate = false;

                foreach (FileData fdata in fileDatas)
                {
                    if (fdata.FileName == fd.FileName)
                    {
                        isDuplicate = true;
                    }
                }


                if (!isDuplicate)
                {
                    // Resetting the source below shows every row checked again, so rows the user
                    // unchecked (no longer in fileDatas) are dropped rather than shown as sent.
                    fileDatasForNewStyle.RemoveAll(f => !fileDatas.Contains(f));
                    fileDatasForNewStyle.Add(fd);
                    fileDatas.Add(fd);
                    // Clearing the source first makes the ListBox rebind, because a List<T> raises
                    // no change notifications for the item just added.
                    lstFilesNew.ItemsSource = null;
                    lstFilesNew.ItemsSource = fileDatasForNewStyle;
                    InvokeFilesChanged(null);
                }

                fs.Close();
            }
            // Checked on every click, even a cancelled one, so the label changes once any file is
            // held.
            if (fileDatas != null && fileDatas.Count > 0)
                TranslationHelper.SetTranslationKey(btnAttachFile, "Attach another file..");
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb != null)
            {
                // Each row's DataContext is its FileData, so checking and unchecking a row adds it
                // to or removes it from the files returned by GetFileDatas.
                var fd = cb.DataContext as FileData;
                if (fd != null)
                    fileDatas.Add(fd);
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb != null)
            {
                var fd = cb.DataContext as FileData;
                if (fd != null)
                    fileDatas.Remove(fd);
            }
        }


        private void progressBar_MouseEnter(object sender, MouseEventArgs e)
        {
            var pb = sender as ProgressBar;
            // The state names must exist in the ProgressBar's template; otherwise GoToState just
            // returns false.
            if (pb != null)
                VisualStateManager.GoToState(pb, "ProgressMouseOver", true);

        }



        private void progressBar_MouseLeave(object sender, MouseEventArgs e)
        {
            var pb = sender as ProgressBar;
            if (pb != null)
                VisualStateManager.GoToState(pb, "ProgressMouseLeave", true);
        }

    }
}
