/*
 * Shows a link to the folder referenced by the page folder's EntityFolderID when that folder's
 * type is "Process Data", and opens it in "Process View" when clicked. InitializePart records the
 * page folder id. In Preview or Runtime it looks both folders up on a background thread and then
 * updates the link on the UI thread; in Design it shows fixed text and disables hit testing. Two
 * designer properties position the link through the OnPropertyChanged override.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Components.Page
{
    public partial class NavigateToParentProcessPart : SilverPart
    {
        private string folderId;
        private string parentFolderId;
        /// <summary>
        /// Only a folder whose FolderTypeName equals this text becomes the link target.
        /// </summary>
        private const string FOLDER_TYPE_NAME = "Process Data";
        private LabelAlignment alignment = LabelAlignment.None;
        private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.None;

        [DecisionsFramework.Design.Properties.PropertyClassification(0, "Alignment", new string[] { "Common" })]
        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        public LabelAlignment LabelAlignment
        {
            // None reads as Left, so an unset value still reports a concrete alignment while the
            // field itself keeps None.
            get
            {
                if (alignment == LabelAlignment.None)
                    return LabelAlignment.Left;
                return alignment;
            }
            set
            {
                alignment = value;
                this.OnPropertyChanged("LabelAlignment");
            }
        }

        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        [DecisionsFramework.Design.Properties.PropertyClassification(1, " Vertical Alignment", new string[] { "Common" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                // None reads as Center, mirroring the horizontal default above.
                if (labelVerticalAlignment == LabelVerticalAlignment.None)
                    return LabelVerticalAlignment.Center;
                return labelVerticalAlignment;
            }
            set
            {
                labelVerticalAlignment = value;
                this.OnPropertyChanged("LabelVerticalAlignment");
            }
        }
        public NavigateToParentProcessPart()
        {
            InitializeComponent();
            this.HideTitleBar = true;
        }

        /// <summary>
        /// Alignment is applied to the link only when a change notification arrives, so until a
        /// setter runs the link keeps the alignment it was created with. Horizontally, Left and
        /// Right map directly and any other value centers; vertically, Top and Bottom map directly
        /// and anything else centers.
        /// </summary>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "LabelAlignment")
            {
                switch (this.LabelAlignment)
                {
                    case Welnotec.Components.LabelAlignment.Left:
                        this.link.HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                    case Welnotec.Components.LabelAlignment.Right:
                        this.link.HorizontalAlignment = HorizontalAlignment.Right;
                        break;
                    default:
                        this.link.HorizontalAlignment = HorizontalAlignment.Center;
                        break;
                }
            }
            else if (e.PropertyName == "LabelVerticalAlignment")
            {
                switch (this.LabelVerticalAlignment)
                {
                    case Welnotec.Components.LabelVerticalAlignment.Top:
                        this.link.VerticalAlignment = VerticalAlignment.Top;
                        break;
                    case Welnotec.Components.LabelVerticalAlignment.Bottom:
                        this.link.VerticalAlignment = VerticalAlignment.Bottom;
                        break;
                    default:
                        this.link.VerticalAlignment = VerticalAlignment.Center;
                        break;
                }
            }
        }
        public override void InitializePart(PageContext context)
        {
            base.InitializePart(context);
            // Stored before the state switch because the background lookup in IntializePart reads
            // it.
            folderId = context.FolderId;

            // Preview and runtime query folders; design and any other state show a fixed
            // inert label.
            switch (EnvironmentState)
            {
                case SilverEnvironmentState.Preview:
                case SilverEnvironmentState.Runtime:
                    this.IntializePart();
                    break;
                case SilverEnvironmentState.Design:
                default:
                    this.link.Content = "Parent Process";
                    // Disabling hit testing in design means the placeholder link cannot be
                    // clicked.
                    this.LayoutRoot.IsHitTestVisible = false;
                    break;
            }
        }
        private void IntializePart()
        {
            // An empty folder id skips the lookup entirely, leaving the link content unchanged.
            if (!string.IsNullOrEmpty(folderId))
            {
                SilverDispatcher.StartThread(() =>
                {
                    Folder parentFolder = null;
                    // Blocking service calls run on the StartThread worker. parentFolder stays
                    // null if the page folder is not found or has no EntityFolderID.
                    var folder = SilverServices.FolderService.GetByID(SilverServices.Context, folderId);
                    if (folder != null && !string.IsNullOrEmpty(folder.EntityFolderID))
                    {
                        // the folder that we are looking for is the parent folder of the parent folder
                        parentFolder = SilverServices.FolderService.GetByID(SilverServices.Context, folder.EntityFolderID);
                    }
                    // Link changes go through Send so the controls are touched only on the UI
                    // thread.
                    SilverDispatcher.Send(() =>
                    {
                        if (parentFolder != null && 
                            parentFolder.FolderTypeName == NavigateToParentProcessPart.FOLDER_TYPE_NAME)
                        {
                            parentFolderId = parentFolder.FolderID;
                            this.link.Content = parentFolder.EntityName;
                            // The click handler is attached only when a matching folder is found,
                            // so a page without one never navigates.
                            this.link.Click += new RoutedEventHandler(link_Click);
                        }
                        else
                        {
                            this.link.Content = null;
                        }
                    });
                });
            }
        }
        private void link_Click(object sender, RoutedEventArgs e)
        {
            // parentFolderId is set only by a successful lookup, so a click before that does
            // nothing. Navigation passes an empty data pair array.
            if (!string.IsNullOrEmpty(parentFolderId))
            {
                LocalServicesHelper.NavigationService.OpenFolder(parentFolderId, "Process View", new DataPair[] { });
            }
        }
    }
}
