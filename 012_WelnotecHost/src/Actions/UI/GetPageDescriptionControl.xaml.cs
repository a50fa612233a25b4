/*
 * User control that gathers a page title, a description, a destination folder and a template
 * element (HTML or page), and checks them when its hosting dialog closes with OK. The folder
 * starts as the components folder and can be changed through a folder browser. The folder label,
 * button and text box are shown only while IsPublicPage is true.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Controls.General.Browser;
using Welnotec.Controls.Helpers;

namespace Welnotec.Host.Actions.UI
{
    public partial class GetPageDescriptionControl : UserControl, IValidableEditor
    {
        private string elementID = string.Empty;
        private string folderID;
        private bool isPublicPage;

        public GetPageDescriptionControl()
        {
            InitializeComponent();
            tbTitle.Loaded += tbTitle_Loaded;
            tbFolder.Text = "Designer Elements";
            selector.ElementRegistrationTypes = new[] { ElementType.HTML, ElementType.PAGE };
            // With this default, the folder check in Validate fails only if the user picks a
            // folder whose ID is empty.
            folderID = "COMPONENTS FOLDER";
        }

        private void tbTitle_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Focus();
        }

        public string Title
        {
            get { return tbTitle.Text; }
            set { tbTitle.Text = value; }
        }

        public string Description
        {
            get { return tbDescription.Text; }
            set { tbDescription.Text = value; }
        }

        public string FolderID
        {
            get { return folderID; }
        }

        public string TemplateId
        {
            // Returns an empty string when no template is selected, so callers never get null.
            get { return selector.ElementId ?? string.Empty; }
        }

        public bool IsPublicPage
        {
            get { return isPublicPage; }
            set
            {
                // Only visibility changes here; a folder chosen earlier is kept even when the
                // folder controls are hidden.
                isPublicPage = value;

                VisibilityHelper.SetVisible(lbFolder, isPublicPage);
                VisibilityHelper.SetVisible(bnSelectFolder, isPublicPage);
                VisibilityHelper.SetVisible(tbFolder, isPublicPage);
            }
        }

        public string ElementID
        {
            get { return elementID; }
        }

        /// <summary>
        /// Returns null when the dialog result is not OK or when every check passes. Otherwise it
        /// moves focus and returns one message, checking the title before the folder. A title made
        /// only of spaces passes the check, because only null or empty is rejected.
        /// </summary>
        public string[] Validate(bool? dialogResult)
        {
            if (dialogResult == true)
            {
                if (string.IsNullOrEmpty(Title))
                {
                    tbTitle.Focus();
                    return new[] { "Page Title is empty." };
                }

                if (string.IsNullOrEmpty(FolderID))
                {
                    tbDescription.Focus();
                    return new[] { "Please select folder." };
                }
            }
            return null;
        }

        private void bnSelectFolder_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OKCancelDialog();
            var folderBrowser = new FolderBrowser();
            dialog.SetupDialog("Please select folder", "Folder to save Page", folderBrowser);
            folderBrowser.DisplayFolders("COMPONENTS FOLDER", false, false, false);

            // The folder ID and displayed name change only when the browser is closed with OK;
            // cancelling keeps the previous choice.
            dialog.Closed += (o, args) =>
                {
                    if (dialog.DialogResult == true)
                    {
                        folderID = folderBrowser.SelectedFolder.FolderID;
                        tbFolder.Text = folderBrowser.SelectedFolder.EntityName;
                    }
                };
            dialog.Show();
        }
    }
}
