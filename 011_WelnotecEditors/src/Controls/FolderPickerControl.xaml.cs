/*
 * Shows a chosen folder's full path in a text box and lets the user choose a new folder or clear
 * it. Clicking open builds a FolderPickerContent for either a root folder id, a SystemFolder or
 * the default root, then shows it in a SilverWindow. The OK handler reads the selection from
 * whichever tab is active and stores it in Folder, which raises FolderChanged. The path text is
 * then filled in by a service lookup that runs on a background thread, with the result handed back
 * through SilverDispatcher.Send.
 */
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using DecisionsFramework.SL;

namespace Welnotec.Editors.Controls
{
    /// <summary>
    /// Allows to select folders by the User
    /// </summary>
    public partial class FolderPickerControl : UserControl
    {
        /// <summary>
        /// Rebuilt on every open click; the OK handler reads its tree, tabs and list through this
        /// field.
        /// </summary>
        private FolderPickerContent folderPickerContent;
        /// <summary>
        /// Kept so the OK and Cancel handlers can set DialogResult on the window that is showing.
        /// </summary>
        private SilverWindow window;

        private Folder folder;
        /// <summary>
        /// Gets the Selected Folder
        /// </summary>
        public Folder Folder
        {
            get { return folder; }
            set
            {
                // FolderChanged is raised on every set, even when the value is unchanged or null.
                folder = value;
                if (FolderChanged != null)
                    FolderChanged(this, folder);
            }
        }

        /// <summary>
        /// Fires whenever the Folder changes.
        /// </summary>
        public event Action<FolderPickerControl, Folder> FolderChanged;

        /// <summary>
        /// Contruct a new FolderPicker Widget
        /// </summary>
        public FolderPickerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set only by the two constructors below; the parameterless constructor leaves them null,
        /// false and null, so bnOpen_Click falls through to the default FolderPickerContent.
        /// </summary>
        readonly string rootFolderId;
        readonly bool searchOption;
        readonly SystemFolder? rootFolder;

        public FolderPickerControl(string rootFolderId, bool showSearch)
        {
            InitializeComponent();
            this.rootFolderId = rootFolderId;
            this.rootFolder = null;
            this.searchOption = showSearch;
        }
        public FolderPickerControl(SystemFolder rootFolder, bool showSearch)
        {
            InitializeComponent();
            this.rootFolderId = null;
            this.rootFolder = rootFolder;
            this.searchOption = showSearch;
        }

        /// <summary>
        /// Clears the displayed Folder and notifies listeners with null
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bnReset_Click(object sender, RoutedEventArgs e)
        {
            txtFolderName.Text = string.Empty;
            // Writes the field rather than the Folder property, so FolderChanged is raised once,
            // by the explicit call below.
            folder = null;

            if (FolderChanged != null)
                FolderChanged(this, null);
        }

        /// <summary>
        /// Open The FolderPickerContent which will allow the User to select a Folder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bnOpen_Click(object sender, RoutedEventArgs e)
        {
            // A non-blank id takes precedence over rootFolder; an id made only of whitespace
            // counts as absent.
            if (!string.IsNullOrWhiteSpace(this.rootFolderId))
                folderPickerContent = new FolderPickerContent(this.rootFolderId, this.searchOption);
            else if (this.rootFolder != null)
                folderPickerContent = new FolderPickerContent(this.rootFolder.Value, this.searchOption);
            else
                folderPickerContent = new FolderPickerContent();

            folderPickerContent.OKClick += (_, _) =>
            {
                // On the browse tab a tree selection is required; if nothing is selected and the
                // browse tab is active, neither branch runs and Folder stays as it was.
                if (folderPickerContent.folderPickerTree.SelectedFolder != null && folderPickerContent.browseTab.IsSelected)
                {
                    Folder = folderPickerContent.folderPickerTree.SelectedFolder;
                    GetFolderFullPath(Folder.FolderID);
                }
                else if (folderPickerContent.searchTab.IsSelected)
                {
                    // An empty search selection sets Folder to null, which still raises
                    // FolderChanged with null but leaves the old path text in place.
                    Folder = (Folder)folderPickerContent.displayfolderList.SelectedItem;
                    if (Folder != null)
                        GetFolderFullPath(Folder.FolderID);
                }
                // Set whichever branch ran, including when no folder was taken.
                window.DialogResult = true;
            };

            folderPickerContent.CancelClick += (_, _) =>
            {
                window.DialogResult = false;
            };

            // Created after the handlers are attached; the handlers read the window field only
            // when clicked, by which time it has been assigned.
            window = new SilverWindow(folderPickerContent)
            {
                CanMaximize = true,
                CanResize = true,
            };
            window.Show();
        }


        /// <summary>
        /// Gets the FullPath of the Selected Folder
        /// </summary>
        public void GetFolderFullPath(string folderId)
        {
            // The folder is fetched by id on a background thread; only the delegate passed to Send
            // updates txtFolderName.
            SilverDispatcher.StartThread(delegate{
                Folder folder = SilverServices.FolderService.GetByID(SilverServices.Context, folderId);

                SilverDispatcher.Send(delegate
                {
                    GetFullPath(folder);
                });
            });
        }

        /// <summary>
        /// Looks a folder up by its path and shows its FullPath; it does not set Folder or raise
        /// FolderChanged.
        /// </summary>
        public void SetFullPath(string fullPath)
        {
            SilverDispatcher.StartThread(delegate
            {
                Folder folder = SilverServices.FolderService.GetFolderByPath(SilverServices.Context, fullPath);

                SilverDispatcher.Send(delegate
                {
                    GetFullPath(folder);
                });
            });
        }

        public void GetFullPath(Folder folder)
        {
            // A failed lookup that returns null clears the text box.
            txtFolderName.Text = folder == null ? string.Empty : folder.FullPath;
        }
    }

}
