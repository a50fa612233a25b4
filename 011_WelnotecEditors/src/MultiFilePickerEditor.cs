/*
 * Binds a FileData array property to a multi-file upload control. Each FilesChanged event from the
 * control writes the control's current files into the property, and ReadValue copies the
 * property's array back into the control.
 */
using System;
using Welnotec.Editors.Controls;

namespace Welnotec.Editors
{
    public class MultiFilePickerEditor : LabeledEditorBase
    {

        MultiFileUploadControl MultiFileUpload;
        public MultiFilePickerEditor() : base()
        {
            MultiFileUpload = new MultiFileUploadControl();

            MultiFileUpload.FilesChanged += MultiFileUpload_FilesChanged;
            this.Content = MultiFileUpload;
        }

        void MultiFileUpload_FilesChanged(object sender, EventArgs e)
        {
            // This handler never writes null: when GetFileDatas returns null, the stored value is
            // left as it was.
            if (MultiFileUpload.GetFileDatas() != null)
                SetValue(MultiFileUpload.GetFileDatas());
            
        }

        public override void ReadValue()
        {
            DecisionsFramework.Data.DataTypes.FileData[] fileData = GetValue<DecisionsFramework.Data.DataTypes.FileData[]>();

            MultiFileUpload.SetFileDatas(fileData);
            
        }

        public override NorbeTix.UI.Core.PropertyEditorLabelPlacement LabelPlacement
        {
	        get {
    	        return NorbeTix.UI.Core.PropertyEditorLabelPlacement.LeftTop;
	        }
        }
    }
}
