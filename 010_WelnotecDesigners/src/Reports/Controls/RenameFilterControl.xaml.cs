/*
 * Small dialog for editing a filter name, whose OK button stays disabled while the text is empty
 * or only white space.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using NorbeTix.UI;
using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Reports.Controls
{
    public partial class RenameFilterControl : SilverChildWindow
    {
        public RenameFilterControl()
        {
            InitializeComponent();
            WindowTitle = "Edit Filter Name";
            DefaultWindowSize = new Size( 400, 105 );
        }

        public String FilterName
        {
            get { return txt.Text; }
            // A null name is shown as an empty box, so the getter never returns null.
            set { txt.Text = value ?? String.Empty; }
        }

        private void OnOkButtonClick(Object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnCancelButtonClick(Object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnFilterNameChanged(Object sender, TextChangedEventArgs e)
        {
            // Example: a name of two spaces disables OK, while one of " A" enables it.
            btnOk.IsEnabled = !String.IsNullOrWhiteSpace( txt.Text );
        }
    }
}
