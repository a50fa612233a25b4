/*
 * Binds a folder-id property to a FolderPickerControl. Initialize builds the picker from the
 * editor configuration and subscribes to FolderChanged, ReadValue has the picker show the stored
 * id's path, and OnFolderChanged writes the chosen folder's id back. The isReading flag keeps the
 * picker's reactions to ReadValue from being written back as edits.
 */
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Editors.Controls;

namespace Welnotec.Editors
{
    /// <summary>
    /// Editor for a folder id property: shows the folder's full path and lets the user pick
    /// another folder, or clear it, through the FolderPickerControl, rooted at the editor
    /// configuration's "rootFolderId", else its "rootSystemFolder".
    /// </summary>
    public class FolderPickerEditor : LabeledEditorBase
    {
        private FolderPickerControl picker;
        private bool isReading;

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            string rootFolderId = provider.GetEditorConfigurationValue<string>(context.NodePath, "rootFolderId");
            object rootFolder = provider.GetEditorConfigurationValue(context.NodePath, "rootSystemFolder");
            // A non-empty rootFolderId wins over rootSystemFolder; a rootSystemFolder value of any
            // other type, or none at all, gives a picker without a root.
            if (!string.IsNullOrEmpty(rootFolderId))
                picker = new FolderPickerControl(rootFolderId, true);
            else if (rootFolder is SystemFolder)
                picker = new FolderPickerControl((SystemFolder)rootFolder, true);
            else
                picker = new FolderPickerControl();
            picker.FolderChanged += OnFolderChanged;
            Content = picker;
            base.Initialize(provider, context);
        }

        public override void ReadValue()
        {
            string folderId = GetValue<string>();
            // Set before the picker calls so that a FolderChanged they raise synchronously is
            // dropped in OnFolderChanged; the finally clears it even if the lookup throws.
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
            // Detaching the handler stops the picker from calling back into a disposed editor.
            if (isDisposing && picker != null)
                picker.FolderChanged -= OnFolderChanged;
            base.Dispose(isDisposing);
        }
    }
}
