/*
 * Dialog that collects a name for a new element registration and an optional selected element,
 * then passes folder ID, name and element ID to a callback supplied by the caller. The constructor
 * rejects a null callback or an empty folder, and limits the selector to the given element type
 * plus pages within that folder. An empty or whitespace-only name keeps the dialog open with a
 * warning.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.UI.Rule;
using Welnotec.Editors.Controls;

namespace Welnotec.Host.Actions.UI
{
    public partial class CreateElementRegistrationDialog : SilverChildWindow
    {
        private Action<string, string, string> processAction;
        private string folderId;

        public CreateElementRegistrationDialog(Action<string, string, string> processAction, string folderId, ElementType elementType)
        {
            if (processAction == null)
                throw new ArgumentNullException("processAction");
            if (string.IsNullOrEmpty(folderId))
                throw new ArgumentNullException("folderId");

            InitializeComponent();
            this.processAction = processAction;
            this.folderId = folderId;
            txtName.Loaded += txtName_Loaded;

            selector.ElementRegistrationTypes = new[] { elementType, ElementType.PAGE };
            selector.CurrentFolderId = this.folderId;
        }

        private void txtName_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Focus();
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            string name = txtName.Text.Trim();
            if (string.IsNullOrEmpty(name))
            {
                MessageDialog.Warn("You must enter a name for this entity.");
            }
            else
            {
                // If no element is selected, an empty string is passed instead of null. The
                // callback runs before DialogResult is set, so if it throws, the dialog is not
                // closed.
                processAction(folderId, name, selector.ElementId ?? string.Empty);
                DialogResult = true;
            }
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            string key = Convert.ToString(e.Key);

            // Enter goes through the same path as the OK button, including the empty-name warning.
            if (key == "Enter" || e.Key == Key.Enter)
                OnOkButtonClick(this, e);
        }
    }
}
