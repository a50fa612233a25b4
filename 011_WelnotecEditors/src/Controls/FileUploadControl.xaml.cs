/*
 * Lets the user pick one file, reads its bytes into RawData and FileName, and shows the file's
 * size in txtFileSize, optionally with its name. A browse click opens the dialog and reads the
 * file, then calls SetByteText or SetFileDataText. Each Set method calls its Update method to
 * format the text, then raises FileChanged. The Update methods only change the text, so callers
 * can refresh the display without raising the event. Once the text is blank, OnTextChanged clears
 * RawData and raises FileChanged.
 */
namespace Welnotec.Editors.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using DecisionsFramework.Design.Properties.Attributes;

    public partial class FileUploadControl : UserControl
    {

        /// <summary>
        /// Replaced with a new dialog on every browse click.
        /// </summary>
        private OpenFileDialog dialog;

        public byte[] RawData { get; set; }
        public string FileName { get; set; }

        public FileType FileType { get; set; }

        public event EventHandler FileChanged;

        /// <summary>
        /// Copies the handler to a local first, so a subscriber removed between the null check and
        /// the call cannot cause a null call; callers here pass null for e.
        /// </summary>
        public void InvokeFileChanged(EventArgs e)
        {
            EventHandler handler = this.FileChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Only the two-argument constructor sets this; true makes a browse show the name and size,
        /// false shows the size alone.
        /// </summary>
        private bool isFileNamerequired = false;

        public FileUploadControl(bool IsFileNamerequired,FileType fileType)
        {
            this.InitializeComponent();
            isFileNamerequired = IsFileNamerequired;
            FileType = fileType;
        }
        public FileUploadControl(FileType fileType)
        {
            this.InitializeComponent();
            FileType = fileType;
        }
        /// <summary>
        /// Only blanks the text; any clearing of RawData happens in OnTextChanged's blank-text
        /// branch.
        /// </summary>
        private void bnReset_Click(object sender, RoutedEventArgs e)
        {
            this.txtFileSize.Text = string.Empty;
        }
        private void bnBrowse_Click(object sender, RoutedEventArgs e)
        {
            this.dialog = new OpenFileDialog();
            this.dialog.Multiselect = false;
            // Types other than Image and Audio get no filter.
            if (FileType == FileType.Image)
                dialog.Filter = "JPEG image(*.jpg);PNG image(*.png);GIF image(*.gif);BMP image(*.bmp);TIFF image(*.tiff)|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.tiff";
            else if (FileType == FileType.Audio)
                dialog.Filter = "MP3 audio(*.mp3);MPEG-4 audio(*.m4a);MPEG-4 audio(*.mp4);Windows Media Audio(*.wma)|*.mp3;*.m4a;*.mp4;*.wma";
            var result = this.dialog.ShowDialog();
            try
            {
                // ShowDialog returns a nullable bool, so null and false both skip loading.
                if (result != null && (bool)result)
                {
                    
                    RawData = new byte[this.dialog.File.Length];
                    var stream = this.dialog.File.OpenRead();
                    stream.Read(RawData, 0, RawData.Length);
                    FileName = this.dialog.File.Name;
                    if (!isFileNamerequired)
                        this.SetByteText(RawData);
                    else
                        this.SetFileDataText(FileName, RawData);
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                NorbeTix.UI.Dialogs.MessageDialog.Error(ex.Message);
                // Shows the message first, then rethrows the same exception to the caller.
                throw;
            }
        }
        public void SetByteText(byte[] _byte)
        {
            UpdateByteText(_byte);
            InvokeFileChanged(null);
        }

        public void UpdateByteText(byte[] _byte)
        {
            // Above 10240 bytes the size is rounded to whole K, e.g. 20480 gives "20K"; otherwise
            // two decimals, e.g. 5000 / 1024 = 4.8828 gives "4.88K".
            float length = _byte.Length;
            float size = length / 1024;
            this.txtFileSize.Text = length > 10240 ? (Math.Round(size).ToString() + "K") : (((float)Math.Round(size, 2)).ToString() + "K");
        }
        public void SetFileDataText(string _fileName,byte[] _byte)
        {
            UpdateFileDataText(_fileName, _byte);
            InvokeFileChanged(null);
        }
        public void UpdateFileDataText(string _fileName, byte[] _byte)
        {
            // With null bytes, the text and FileChanged are left untouched.
            if (_byte != null)
            {
                float length = _byte.Length;
                float size = length / 1024;
                this.txtFileSize.Text = _fileName + " [" + (length > 10240 ? (Math.Round(size).ToString() + "K ]") : (((float)Math.Round(size, 2)).ToString() + "K]"));
            }
        }

        private void OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Whitespace-only text counts as blank too.
            if (string.IsNullOrWhiteSpace(txtFileSize.Text))
            {
                RawData = null;
                InvokeFileChanged(null);
            }
        }

    }
}
