/*
 * Shows a knowledge-base folder or node name in the tbKB box and lets the user pick another one
 * from a tree in the popup popTree. Picking a tree item stores it, closes the popup, writes its
 * label into tbKB and raises SelectedNodeChanged. Setting SelectedFolder or SelectedNode from code
 * instead looks the folder name up through the folder service, and keeps the result in a
 * dictionary that every instance shares. bnOpen toggles the popup, sizing it and placing it under
 * the box, and a click anywhere else in the root visual closes it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.Controls.Timber;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Core;
using Welnotec.Core.Helpers;
using Welnotec.Controls.Helpers;

namespace Welnotec.Components.Page.KnowledgeBase
{
    public partial class KnowledgeBaseFolderSelector : UserControl
    {
        private string folderId;
        private KnowledgeBaseFolder selectedFolder;
        private KnowledgeBaseNode selectedNode;
        /// <summary>
        /// Static, so a name fetched by one selector is reused by all of them. Keys are folder
        /// labels in the SelectedFolder path and folder IDs in the SelectedNode path, and entries
        /// are only ever added.
        /// </summary>
        private static readonly Dictionary<string, string> cache = new Dictionary<string, string>();

        public string FolderID { get { return folderId; } set { folderId = value; } }
        public KnowledgeBaseFolderSelector()
        {
            InitializeComponent();
            // Registered with handledEventsToo set to true, so OnLBMouseClick sees left clicks
            // even after another control has handled them.
            SilverApplication.Current.RootVisual.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnLBMouseClick), true);
            tree.SelectedNodeChanged += new SilverTreeNodeEventHandler(tree_SelectedNodeChanged);
        }

        
        public KnowledgeBaseFolder SelectedFolder
        {
            get { return this.selectedFolder; }
            set { this.selectedFolder = value; this.UpdateSelectionState(); }
        }

        public KnowledgeBaseNode SelectedNode
        {
            get { return this.selectedNode; }
            set { this.selectedNode = value; this.UpdateSelectionState(); }
        }

        /// <summary>
        /// Each branch reads the cache first and calls FolderService.GetByID only on a miss. A
        /// cached folder name returns at once and skips the node branch. A miss starts the lookup
        /// and falls through, so with both properties set the node's name can arrive last and
        /// replace the folder's name.
        /// </summary>
        private void UpdateSelectionState()
        {
            if(this.SelectedFolder != null)
            {
                if(cache.ContainsKey(this.SelectedFolder.Label))
                {
                    SilverInvoker.SafeExecuteUI(delegate {
                        this.tbKB.Text = cache[this.SelectedFolder.Label];
                    });
                    return;
                }
                else
                {
                    SilverInvoker.SafeExecuteAsync(delegate {
                        Folder kbFolder = NorbeTix.UI.SilverServices.FolderService.GetByID(NorbeTix.UI.SilverServices.Context, this.SelectedFolder.FolderID);

                        SilverInvoker.SafeExecuteUI(delegate
                        {
                            // Only a folder that was found is cached and shown. On null the box
                            // keeps its old text, and the next call looks the folder up again.
                            if(kbFolder != null) cache[this.SelectedFolder.Label] = this.tbKB.Text = kbFolder.EntityName;
                        });
                    });
                }
            }
            if(this.SelectedNode != null && !string.IsNullOrEmpty(this.SelectedNode.KnowledgeBaseFolderID))
            {
                if(cache.ContainsKey(this.SelectedNode.KnowledgeBaseFolderID))
                {
                    SilverInvoker.SafeExecuteUI(delegate
                    {
                        this.tbKB.Text = cache[this.SelectedNode.KnowledgeBaseFolderID];
                    });
                }
                else
                {
                    SilverInvoker.SafeExecuteAsync(delegate {
                        Folder kbFolder = NorbeTix.UI.SilverServices.FolderService.GetByID(NorbeTix.UI.SilverServices.Context, this.SelectedNode.KnowledgeBaseFolderID);

                        SilverInvoker.SafeExecuteUI(delegate
                        {
                            if(kbFolder != null) cache[this.SelectedNode.KnowledgeBaseFolderID] = this.tbKB.Text = kbFolder.EntityName;
                        });
                    });
                }
            }
        }
        
        void tree_SelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            if (args.Node.NodeData is KnowledgeBaseFolder)
            {
                this.SelectedFolder = args.Node.NodeData as KnowledgeBaseFolder;
                // A folder whose ID is "FAV" is stored but leaves the popup open, raises no event
                // and does not change the box.
                if (SelectedFolder.FolderID != "FAV")
                {
                    this.InvokeSelectedNodeChanged(new SilverTreeNodeEventArgs());
                    this.popTree.IsOpen = false;
                    // Caches the label under itself, so a later UpdateSelectionState for this
                    // folder takes the label from the cache without a lookup.
                    cache[SelectedFolder.Label] = this.tbKB.Text = selectedFolder.Label;
                }
            }

            if (args.Node.NodeData is KnowledgeBaseNode)
            {
                // Sets the field, not the property, so UpdateSelectionState and its folder lookup
                // do not run for a picked node.
                this.selectedNode = args.Node.NodeData as KnowledgeBaseNode;
                this.InvokeSelectedNodeChanged(new SilverTreeNodeEventArgs());
                this.popTree.IsOpen = false;
                var node = args.Node.NodeData as KnowledgeBaseNode;
                // Shows the node's label. The folder-ID cache holds folder names only, so it is
                // not written here.
                this.tbKB.Text = node.Label;
            }
        }
        public event SilverTreeNodeEventHandler SelectedNodeChanged;
        private void InvokeSelectedNodeChanged(SilverTreeNodeEventArgs args)
        {
            SilverTreeNodeEventHandler handler = this.SelectedNodeChanged;
            if (handler != null) handler(this, args);
        }

        private void CloseTree()
        {
            this.popTree.IsOpen = false;
        }
        private void SetPopupPosition(Popup popup)
        {
            // Cleared first so the transform below is measured without the previous offset.
            // Otherwise each opening would add to the last one.
            popup.RenderTransform = null;

            GeneralTransform popupTransform = popup.TransformToVisual(this.tbKB);

            // Maps the point one pixel below the control's height through the popup-to-tbKB
            // transform and uses the result as the popup's offset. For example, it maps (0, 25)
            // when ActualHeight is 24.
            Point point = popupTransform.Transform(new Point(0, 1 + this.ActualHeight));
            popup.RenderTransform = new TranslateTransform()
            {
                X = point.X,
                Y = point.Y
            };
        }
        private void bnOpen_Click(object sender, RoutedEventArgs e)
        {
            // On every click, before the open-or-close choice, the tree is widened to span both
            // the box and the button, e.g. 200 + 24 = 224.
            this.tree.Width = this.tbKB.ActualWidth + this.bnOpen.ActualWidth;
            if(!this.popTree.IsOpen)
            {
                this.SetPopupPosition(this.popTree);
                this.tree.ExpandAll();
                this.popTree.IsOpen = true;
                this.tree.Focus();
            }
            else
            {
                this.popTree.IsOpen = false;
            }
        }
        private void OnLBMouseClick(object sender, MouseButtonEventArgs e)
        {
            // A click on bnOpen is excluded here so that bnOpen_Click can toggle the popup on its
            // own. Without this, the popup would close here and then reopen.
            // The popup's tree is tested itself: on WPF its visual parents stop at the popup's root.
            if (this.popTree.IsOpen
                    && e.OriginalSource != this.tree && !this.tree.IsInControlTree(e.OriginalSource as UIElement)
                    && !this.bnOpen.IsInControlTree(e.OriginalSource as UIElement))
            {
                this.CloseTree();
            }
        }
    }
}
