/*
 * A child-window dialog for editing merge text: the constructor connects the editor to a data
 * loader, callers set and read Text, and the OK and Cancel buttons close it through DialogResult.
 */
using NorbeTix.UI.Controls.RichText;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Designers.Reports.Controls
{
    public partial class ReportMergeTextDialog : NorbeTix.UI.Controls.SilverChildWindow, NorbeTix.UI.Controls.IPersistPopupSize
    {
        public ReportMergeTextDialog(IMergeDataLoader dataLoader)
        {
            InitializeComponent();
            this.DefaultWindowSize = new Size(640, 480);
            this.editor.DataLoader = dataLoader;
            // Formatting is only configured when the loader implements the format-option
            // interface; otherwise the editor keeps its own default.
            if (dataLoader is IMergeDataLoaderWithFormatOption)
                this.editor.AllowFormatting = ((IMergeDataLoaderWithFormatOption)dataLoader).AllowFormatting;
        }

        public string WindowId
        {
            // Every instance of this dialog returns the same fixed id.
            get { return "ReportMergeTextDialog"; }
        }

        public string Text
        {
            get
            {
                // The getter reads PortableText while the setter writes Text, so the value read
                // back may differ in form from the value assigned.
                return editor.PortableText;
            }
            set
            {
                editor.Text = value;
            }
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
