using System;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Editors.Controls;

namespace Welnotec.Editors
{
    /// <summary>
    /// Editor for one file picked through the FileUploadControl: a FileData (name and content) or,
    /// when the editor configuration's "contentOnly" is set, the content's bytes. Its "fileType"
    /// sets which files the browse dialog offers.
    /// </summary>
    public class FilePickerEditor : LabeledEditorBase
    {
        private FileUploadControl upload;
        private bool contentOnly;

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            contentOnly = provider.GetEditorConfigurationValue<bool>(context.NodePath, "contentOnly");
            upload = new FileUploadControl(!contentOnly, provider.GetEditorConfigurationValue<FileType>(context.NodePath, "fileType"));
            upload.FileChanged += OnFileChanged;
            Content = upload;
            base.Initialize(provider, context);
        }

        public override void ReadValue()
        {
            object value = GetValue();
            FileData file = value as FileData;
            if (file != null)
                upload.UpdateFileDataText(file.FileName, file.Contents);
            else if (value is byte[])
                upload.UpdateByteText((byte[])value);
        }

        private void OnFileChanged(object sender, EventArgs e)
        {
            if (upload.RawData == null)
                SetValue(null);
            else if (contentOnly)
                SetValue(upload.RawData);
            else
                SetValue(new FileData(upload.FileName, upload.RawData));
        }
    }
}
