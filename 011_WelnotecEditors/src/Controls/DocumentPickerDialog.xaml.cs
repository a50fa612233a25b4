/*
 * Lets the user pick one document from a tree whose root is a folder node built with empty id and
 * name. The OK button is enabled only while the selected node holds a DocumentPickerNodeModel, and
 * its click handler checks again, warning rather than closing. After closing, callers read
 * SelectedDocumentId, which is empty when no document is selected.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Editors.Controls
{
    public partial class DocumentPickerDialog
    {
        public DocumentPickerDialog()
        {
            this.DefaultWindowSize = new Size(320, 480);

            this.InitializeComponent();
            // Must follow InitializeComponent, since docTree is only assigned once the XAML is
            // loaded.
            this.docTree.RootModelNode = new DocumentPickerFolderNodeModel(string.Empty, string.Empty);
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            SilverNode node = this.docTree.SelectedNode;

            // Checked again here so a click with no document selected only warns and leaves the
            // dialog open.
            if (node != null && node.NodeData is DocumentPickerNodeModel)
                this.DialogResult = true;
            else
                MessageDialog.Warn("You must select a valid document first.");
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnSelectedTreeNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            this.btnOk.IsEnabled = args.NodeModel is DocumentPickerNodeModel;
        }

        public string SelectedDocumentId
        {
            get
            {
                SilverNode node = this.docTree.SelectedNode;

                if (node != null && node.NodeData is DocumentPickerNodeModel)
                    return ((DocumentPickerNodeModel)node.NodeData).DocumentId;

                // No selection, or a folder selected.
                return string.Empty;
            }
        }
    }
}
