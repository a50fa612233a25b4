/*
 * Hosts a picker tree for the given model in a 640 by 480 window. OK closes the dialog with a true
 * result only when an item is picked; otherwise it warns and the dialog stays open.
 */
using System;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Editors.Pickers
{
    public partial class GenericPickerDialog : SilverChildWindow
    {
        public GenericPickerDialog(IPickerTreeModel model)
        {
            this.InitializeComponent();
            this.DefaultWindowSize = new System.Windows.Size(640, 480);
            // InitializeComponent must run first because it creates the picker control.
            picker.Initialize(model);
        }

        private void OnOkButtonClick(Object sender, EventArgs e)
        {
            if (this.PickedItem == null)
            {
                MessageDialog.Warn("Nothing selected.");
                return;
            }
            this.DialogResult = true;
        }

        private void OnCancelButtonClick(Object sender, EventArgs e)
        {
            this.DialogResult = false;
        }

        public PickerItem PickedItem
        {
            // Read live from the picker on each access, not stored in the dialog.
            get { return picker.PickedItem; }
        }
    }
}
