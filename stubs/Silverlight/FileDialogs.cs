// Stand-in for Silverlight's System.Windows.Controls.OpenFileDialog and SaveFileDialog (WPF has them only in
// Microsoft.Win32, with another shape): the Silverlight members the client calls, shown through WPF's dialogs.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Windows.Controls
{
    public sealed class OpenFileDialog
    {
        private FileInfo[] files = new FileInfo[0];

        public string Filter { get; set; }

        public int FilterIndex { get; set; } = 1;

        public bool Multiselect { get; set; }

        /// <summary>The first chosen file, or null before a file is chosen.</summary>
        public FileInfo File
        {
            get { return files.FirstOrDefault(); }
        }

        public IEnumerable<FileInfo> Files
        {
            get { return files; }
        }

        public bool? ShowDialog()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = Multiselect, FilterIndex = FilterIndex };
            if (!string.IsNullOrEmpty(Filter))
                dialog.Filter = Filter;
            bool? result = dialog.ShowDialog();
            files = result == true ? dialog.FileNames.Select(name => new FileInfo(name)).ToArray() : new FileInfo[0];
            return result;
        }
    }

    public sealed class SaveFileDialog
    {
        private string fileName;

        public string DefaultExt { get; set; }

        public string Filter { get; set; }

        public int FilterIndex { get; set; } = 1;

        public string DefaultFileName { get; set; }

        public bool? ShowDialog()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { FileName = DefaultFileName ?? string.Empty, DefaultExt = DefaultExt ?? string.Empty, FilterIndex = FilterIndex };
            if (!string.IsNullOrEmpty(Filter))
                dialog.Filter = Filter;
            bool? result = dialog.ShowDialog();
            fileName = result == true ? dialog.FileName : null;
            return result;
        }

        /// <summary>The chosen file's name without its folder; empty before a file is chosen.</summary>
        public string SafeFileName
        {
            get { return fileName == null ? string.Empty : Path.GetFileName(fileName); }
        }

        /// <summary>Creates (or overwrites) the chosen file for writing.</summary>
        public Stream OpenFile()
        {
            if (fileName == null)
                throw new InvalidOperationException("No file was chosen.");
            return new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
        }
    }
}
