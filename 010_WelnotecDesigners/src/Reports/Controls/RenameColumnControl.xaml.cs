/*
 * Small dialog for editing a column title, whose OK button stays disabled while the text is empty
 * or only white space.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using NorbeTix.UI;
using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Reports.Controls
{
    public partial class RenameColumnControl : SilverChildWindow
    {
        public RenameColumnControl()
        {
            InitializeComponent();
            WindowTitle = "Edit Column Title";
            DefaultWindowSize = new Size( 400, 105 );
        }

        public String ColumnTitle
        {
            get { return txt.Text; }
            // A null title is shown as an empty box, so the getter never returns null.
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

        private void OnColumnTitleTextChanged(Object sender, TextChangedEventArgs e)
        {
            // Example: a title of two spaces disables OK, while one of " A" enables it.
            btnOk.IsEnabled = !String.IsNullOrWhiteSpace( txt.Text );
        }
    }
}
