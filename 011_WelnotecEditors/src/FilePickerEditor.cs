using System;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Editors.Controls;

namespace Welnotec.Editors
{
    /// <summary>
    /// Property-grid editor that holds one file picked through the file upload control: its file
    /// data, or with the ContentOnly setting only its bytes. The FileType setting is handed on to
    /// the control's browse filter.
    /// </summary>
    public class FilePickerEditor : LabeledEditorBase
    {

        FileUploadControl FileUpload;
        bool contentOnly;

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            contentOnly = provider.GetEditorConfigurationValue<bool>(context.NodePath, "ContentOnly");
            FileUpload = new FileUploadControl(!contentOnly, provider.GetEditorConfigurationValue<FileType>(context.NodePath, "FileType"));

            FileUpload.FileChanged += FileUpload_FileChanged;
            this.Content = FileUpload;
            base.Initialize(provider, context);
        }

        /// <summary>
        /// A browsed file is written back; Reset (RawData null) writes null.
        /// </summary>
        void FileUpload_FileChanged(object sender, EventArgs e)
        {
            if (contentOnly)
                SetValue(FileUpload.RawData);
            else
                SetValue(FileUpload.RawData == null ? null : new FileData(FileUpload.FileName, FileUpload.RawData));
        }

        public override void ReadValue()
        {
            // Only the text is shown; a stored null leaves it as it is.
            if (contentOnly)
            {
                byte[] rawData = GetValue<byte[]>();
                if (rawData != null)
                    FileUpload.UpdateByteText(rawData);
            }
            else
            {
                FileData fileData = GetValue<FileData>();
                if (fileData != null)
                    FileUpload.UpdateFileDataText(fileData.FileName, fileData.Contents);
            }
        }
    }
}
