/*
 * Modal dialog that collects a name and a rich-text comment for a backup save. The caller reads
 * SpecifiedName and SpecifiedDescription once DialogResult is set.
 */
using DecisionsFramework.Design;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Designers.Common
{
    public partial class SaveBackupDialog : SilverChildWindow
    {
        public SaveBackupDialog()
        {
            InitializeComponent();
            this.DefaultWindowSize = new Size(400, 220);
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            DesignerSettings settings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;

            // When settings require a comment, OK is refused while the comment's plain text is
            // empty; a comment of only spaces still passes this check.
            if (settings.RequireCommentOnSave)
            {
                if (string.IsNullOrEmpty(txtComment.PlainText))
                {
                    MessageDialog.Warn("You must enter a comment.");
                    return;
                }
            }

            DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public string SpecifiedName
        {
            get
            {
                return txtName.Text;
            }
        }

        public string SpecifiedDescription
        {
            get
            {
                // Returns the comment as XML text, not the plain text that OK validated.
                return txtComment.XmlText;
            }
        }
    }
}
