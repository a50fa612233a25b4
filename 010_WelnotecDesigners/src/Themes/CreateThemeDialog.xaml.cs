using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Workers;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Themes
{
    /// <summary>
    /// Dialog for specifying a name and base theme for a new theme to create.
    /// </summary>
    public partial class CreateThemeDialog : SilverChildWindow
    {
        private readonly Action<string, string, string> processAction;
        private readonly string folderId;

        /// <summary>
        /// Constructs a new Create Theme dialog.
        /// </summary>
        /// <param name="processAction">The action to process when the OK button is clicked.
        ///  The first argument is the resource folder id in which to save the theme, the second argument
        /// is the new theme name, and the third argument is the base theme name.</param>
        /// <param name="folderId">The resource folder id in which to save the theme.</param>
        public CreateThemeDialog(Action<string, string, string> processAction, string folderId)
        {
            if (processAction == null) throw new ArgumentNullException("processAction");
            // An empty folder id is rejected because processAction always receives it as its first
            // argument.
            if (string.IsNullOrEmpty(folderId)) throw new ArgumentNullException("folderId");

            InitializeComponent();

            this.processAction = processAction;
            this.folderId = folderId;

            // Focus is set on Loaded because a TextBox cannot take focus before it is in the
            // visual tree.
            txtName.Loaded += OnTxtNameLoaded;
        }

        public void InitializeAsync(IBackgroundWorker worker)
        {
            // Runs on a background worker; only the ItemsSource assignment is sent to the UI
            // thread.
            var availableThemes = NorbeTix.UI.Themes.ThemeDefinition.GetAvailableThemes();

            SilverDispatcher.Send(() => cboBaseThemes.ItemsSource = availableThemes);
        }

        private void OnTxtNameLoaded(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            string key = Convert.ToString(e.Key);
            // Enter submits through the same validation as the OK button; the key event args stand
            // in as the routed args.
            if (key == "Enter" || e.Key == Key.Enter) OnOkButtonClick(this, e);
            
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            // Trimmed so a name made only of spaces fails the empty check below.
            string name = txtName.Text.Trim();
            // SelectedItem is null until the user picks a theme, which the empty check below
            // catches.
            string baseTheme = (string) cboBaseThemes.SelectedItem;

            if (string.IsNullOrEmpty(name))
            {
                MessageDialog.Warn("You must enter a name for new theme.");
                return;
            }

            if (string.IsNullOrEmpty(baseTheme))
            {
                MessageDialog.Warn("You must select a base theme.");
                return;
            }

            // The action runs before the dialog closes, so an exception from it leaves the dialog
            // open.
            processAction.Invoke(this.folderId, name, baseTheme);

            DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
