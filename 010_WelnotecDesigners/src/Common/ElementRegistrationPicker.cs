/*
 * A dialog window that lets the user either pick an existing element registration from a tree or
 * create a new one in a folder. When the window loads, the create button is disabled while a
 * background thread finds the target folder, builds its display path, stores the folder id in the
 * create button's Tag and then enables the button. The tree is rooted on a node model built from
 * the element type and the parent id. The dialog neither creates nor picks anything itself; it
 * raises CreateRegistration or PickRegistration to whoever subscribed, passing itself as the
 * window.
 */
using System;
using System.Linq;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System.Windows;
using DecisionsFramework.SL;
using Welnotec.Controls;
using Welnotec.Editors.Pickers;

namespace Welnotec.Designers.Common
{
    /// <summary>
    /// ElementRegistrationPicker
    /// </summary>
    public partial class ElementRegistrationPicker : SilverChildWindow
    {
        private ElementType elementType;
        private string parentRegistrationId;

        /// <summary>
        /// An empty parent id makes LoadFlowFolderId fall back to the system Shapes folder.
        /// </summary>
        public ElementRegistrationPicker(ElementType elementType) 
            : this(elementType, string.Empty)
        {
        }

        public ElementRegistrationPicker(ElementType elementType, string parentRegistrationId)
        {
            InitializeComponent();
            this.parentRegistrationId = parentRegistrationId;
            // Folder lookup and tree population wait until the window has loaded.
            this.Loaded += OnEditorLoaded;

            this.elementType = elementType;
            this.decoratorPick.Title = string.Format("Pick a {0}", elementType);
            this.decoratorCreate.Title = string.Format("Create a {0} in:", elementType);
            this.btnPickForm.Content = string.Format("Pick {0}", elementType);

            this.lblFormName.Text = string.Format("{0} name:", elementType);
            this.btnCreateForm.Content = string.Format("Create {0}", elementType);
            WindowTitle = string.Format("Pick or Create {0}", elementType);

            this.DefaultWindowSize = new Size(350, 400);
        }

        private void OnEditorLoaded(object sender, RoutedEventArgs e)
        {
            // Create stays disabled until the background lookup has stored a folder id in the
            // button's Tag.
            btnCreateForm.IsEnabled = false;
            SilverDispatcher.StartThread(LoadFlowFolderId);

            var rootNode = new ElementRegistrationRootNodeModel(elementType, this.parentRegistrationId);
            tvwForms.RootModelNode = rootNode;
        }

        private void LoadFlowFolderId()
        {
            string folderId = string.Empty;
            // A whitespace-only parent id counts as absent, and so does one that does not resolve
            // or has an empty EntityFolderID. In each of these cases the Shapes system folder is
            // used.
            if (!string.IsNullOrWhiteSpace(this.parentRegistrationId))
            {
                var parentRegistration = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, this.parentRegistrationId);
                if (parentRegistration != null)
                    folderId = parentRegistration.EntityFolderID;
            }

            if (string.IsNullOrWhiteSpace(folderId))
            {
                folderId = SilverServices.FolderService.GetSystemFolderID(SilverServices.Context, SystemFolder.Shapes);
            }

            var FolderViewData = SilverServices.FolderService.GetFolderViewData(SilverServices.Context, folderId, new EntityActionType[1]);
            var folder = SilverServices.FolderService.GetByID(SilverServices.Context, folderId);
            // The folder name is put first and the parent names after it, then the whole list is
            // reversed, so the last parent comes first. For example, folder "Forms" with Parents
            // ["Designs", "Root"] gives "Root\Designs\Forms". Null Parents gives just "Forms".
            var path = string.Join("\\",
                                   new[] {folder.EntityName}
                                                 .Concat((FolderViewData.Parents ?? new ParentFolderData[0]).Select(parent => parent.FolderDisplayName))
                                                 .Reverse().ToArray());

            // This method runs on the thread started in OnEditorLoaded, so control updates are
            // sent back through the dispatcher.
            SilverDispatcher.Send(() =>
                                  {
                                      lblFolder.Text = path;
                                      btnCreateForm.Tag = folderId;
                                      btnCreateForm.IsEnabled = true;
                                  });
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnCreateFormButtonClick(object sender, RoutedEventArgs e)
        {
            InvokeCreateRegistration();
        }

        private void OnPickFormButtonClick(object sender, RoutedEventArgs e)
        {
            InvokePickRegistration();
        }

        #region Event: CreateRegistration
        /// <summary>
        /// Handlers receive this window, the folder id and the typed name. This class does not
        /// close the window after raising the event.
        /// </summary>
        internal event Action<ISilverWindow, string, string> CreateRegistration;
        /// <summary>
        /// Invokes the <see cref="CreateRegistration"/> of this class.
        /// </summary>
        private void InvokeCreateRegistration()
        {
            var folderId = btnCreateForm.Tag as string;
            // An empty Tag means the folder lookup has not finished, so the click is ignored
            // without any message.
            if (string.IsNullOrEmpty(folderId)) return;

            // A name made only of spaces passes this check.
            if (string.IsNullOrEmpty(txtFormName.Text))
            {
                MessageDialog.Warn(string.Format("You must fill in a {0} name.", elementType.ToString().ToLower()));
                return;
            }

            if (this.CreateRegistration != null)
                this.CreateRegistration(this, folderId, txtFormName.Text);
        }
        #endregion

        #region Event: PickRegistration
        /// <summary>
        /// Handlers receive this window and the RegistrationId of the selected node.
        /// </summary>
        internal event Action<ISilverWindow, string> PickRegistration;
        /// <summary>
        /// Invokes the <see cref="PickRegistration"/> of this class.
        /// </summary>
        private void InvokePickRegistration()
        {
            var selectedNode = tvwForms.SelectedNode;
            var nodeData = selectedNode == null ? null : selectedNode.NodeData as ElementRegistrationNodeModel;
            // Only nodes whose data is an ElementRegistrationNodeModel can be picked. Any other
            // node is treated as no selection.
            if (selectedNode == null || nodeData == null)
            {
                MessageDialog.Show(string.Format("No {0} definition selected.", elementType.ToString().ToLower()), MessageDialogIcon.Information);
                return;
            }

            if (this.PickRegistration != null)
                this.PickRegistration(this, nodeData.RegistrationId);
        }
        #endregion

        private void OnSelectedFormNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            // Uses the same test as InvokePickRegistration, so the pick button shows only when a
            // pick can succeed.
            btnPickForm.Visibility = args.Node != null && args.Node.NodeData != null && 
                                     args.Node.NodeData is ElementRegistrationNodeModel
                                         ? Visibility.Visible
                                         : Visibility.Collapsed;
        }


    }
}
