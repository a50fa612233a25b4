/*
 * Read-only window for the SQL behind the report preview: ShowDialog fills the text box and opens
 * the window, and the close button ends it with DialogResult true.
 */
using System;
using System.Windows;

using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Reports.Controls
{
    /// <summary>Shows the SQL the report preview ran, read-only.</summary>
    public partial class ShowSqlDialog : SilverChildWindow
    {
        public ShowSqlDialog()
        {
            InitializeComponent();
            WindowTitle = "Report SQL";
            DefaultWindowSize = new Size( 600, 400 );
        }

        public void ShowDialog( String sql )
        {
            // A null query shows an empty box.
            txtSql.Text = sql ?? String.Empty;
            Show();
        }

        private void OnCloseButtonClick( Object sender, RoutedEventArgs e )
        {
            DialogResult = true;
        }
    }
}
