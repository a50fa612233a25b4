/*
 * Asks the user for a snapshot name and closes with DialogResult true on OK or false on Cancel,
 * and the name change handler keeps OK enabled only while the name has visible characters.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page.ReportViewer
{
    public partial class SaveSnapshotDialog : SilverChildWindow
    {
        #region Constructors

        public SaveSnapshotDialog()
        {
            InitializeComponent();

            WindowTitle = "Save snapshot";
            DefaultWindowSize = new Size(400, 105);
        }
        #endregion

        #region Public properties
        /// <summary>The report the snapshot is taken of.</summary>
        public string ReportId { get; set; }

        public string SnapshotName
        {
            get { return txt.Text; }
            // A null name is stored as an empty string in the text box.
            set { txt.Text = value ?? string.Empty; }
        }
        #endregion

        #region Private methods
        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnSnapshotNameChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only input, such as three spaces, counts as empty and keeps OK disabled.
            btnOk.IsEnabled = !string.IsNullOrWhiteSpace(txt.Text);
        }
        #endregion
    }
}
