/*
 * Shows the system information part in a child window with a 500 by 400 default size; the part
 * loads its data during construction, and closing the window closes the part.
 */
using System.ComponentModel;
using NorbeTix.UI.Controls;
using DecisionsFramework;
using Welnotec.Components.Page;

namespace Welnotec.Host.Views
{
    public partial class SystemInformationsDialog : SilverChildWindow
    {
        public SystemInformationsDialog()
        {
            this.InitializeComponent();
            this.DefaultWindowSize = new System.Windows.Size(500, 400);
            this.systemInformationsPart.InitializeSystemInformationData();
            this.Closing += this.OnDialogClosing;
        }

        void OnDialogClosing(object sender, CancelEventArgs e)
        {
            // Unhooked first, so the part is closed only once.
            this.Closing -= this.OnDialogClosing;
            ((SilverPart)this.systemInformationsPart).Close();
        }
    }
}
