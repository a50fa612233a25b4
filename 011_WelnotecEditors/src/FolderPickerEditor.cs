using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Editors.Controls;

namespace Welnotec.Editors
{
    /// <summary>
    /// Editor for a folder id property: shows the folder's full path and lets the user pick
    /// another folder, or clear it, through the FolderPickerControl.
    /// </summary>
    public class FolderPickerEditor : LabeledEditorBase
    {
        private readonly FolderPickerControl picker;
        private bool isReading;

        public FolderPickerEditor()
        {
            picker = new FolderPickerControl();
            picker.FolderChanged += OnFolderChanged;
            Content = picker;
        }

        public override void ReadValue()
        {
            string folderId = GetValue<string>();
            isReading = true;
            try
            {
                if (string.IsNullOrEmpty(folderId))
                    picker.GetFullPath(null);
                else
                    picker.GetFolderFullPath(folderId);
            }
            finally
            {
                isReading = false;
            }
        }

        private void OnFolderChanged(FolderPickerControl sender, Folder folder)
        {
            if (isReading)
                return;
            SetValue(folder == null ? null : folder.FolderID);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
                picker.FolderChanged -= OnFolderChanged;
            base.Dispose(isDisposing);
        }
    }
}
