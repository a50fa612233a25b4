/*
 * Shows the merge field tree inside the owner's drop-down and keeps it in step with the owner's
 * selection. It roots the tree at the owner's DataModelRoot. Once that model has initialized, it
 * finds, expands and scrolls to the node for SelectedFieldName. Selecting a node that is not a
 * category sends its DataField and FullLabel back through the owner's UpdateSelection. Clicking
 * such a node, or pressing Escape, closes the owner.
 */
using C1.Silverlight;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText.Internal;
using NorbeTix.UI.Controls.Timber;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NorbeTix.UI.Tree;
using DecisionsFramework.SL;
namespace Welnotec.Editors.Controls
{
    public class MergeFieldSelectorDialog : ContentControl
    {
        SilverTree tree;
        MergeFieldSelector owner;
        RootMergeEditorNodeModel rootNodeModel;
        /// <summary>
        /// Set after the first successful EnsureSelection; from then on EnsureSelection returns at
        /// once, so later owner selections are not re-shown in this dialog's tree.
        /// </summary>
        bool isNodeSelected = false;
        public MergeFieldSelector Owner { get => owner; set => owner = value; }

        public MergeFieldSelectorDialog(MergeFieldSelector owner)
        {
            this.Owner = owner;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unhooks a tree from an earlier template before taking the new one.
            if (tree != null)
                ResetTree();
            this.tree = (MergeFieldTree)GetTemplateChild("PART_Tree");
            if (tree != null)
                InitializeTree();
        }

        private void InitializeTree()
        {
            EnsureModel();
            // The current field can only be found once the model has nodes, so selection waits for
            // initialization; the handler removes itself so it runs once.
            rootNodeModel.Model.Initialized += OnTreeModelInitialized;

            this.tree.RootModelNode = rootNodeModel;
            this.tree.SelectedNodeChanged += OnTreeSelectionChanged;
            this.tree.DoubleClicked += OnTreeDoubleClick;
            this.tree.NodeClicked += OnTreeNodeClicked;
            this.tree.KeyUp += OnTreeKeyUp;
        }

        internal void EnsureModel()
        {
            if (this.rootNodeModel == null)
            {
                this.rootNodeModel = Owner.DataModelRoot;
            }
        }

        void OnTreeModelInitialized(object sender, EventArgs e)
        {
            if (sender is ISilverTreeAsyncModel)
                ((ISilverTreeAsyncModel)sender).Initialized -= this.OnTreeModelInitialized;
            SilverDispatcher.SafeSend(() =>
            {
                        EnsureSelection();
            });
        }

        /// <summary>
        /// Used as the FindNode predicate, and it also expands nodes on the way: for
        /// SelectedFieldName "Order.Customer.Name", "Order" and "Order.Customer" are expanded and
        /// return false, and "Order.Customer.Name" returns true.
        /// </summary>
        bool IsCurrentNode(ISilverNodeModel node)
        {
            if (node is MergeEditorNodeModel nodeModel)
            {
                string nodePath = nodeModel.DataField;
                if (nodePath == Owner.SelectedFieldName)
                {
                    return true;
                }
                else
                {
                    // The dot keeps "Order" from matching "OrderLines.Total"; the tree node is
                    // looked up by DataField to expand it.
                    if (Owner.SelectedFieldName.StartsWith(nodePath + "."))
                    {
                        SilverNode parentNode = tree.FindNode(model => ((MergeEditorNodeModel)model).DataField == nodeModel.DataField);
                        parentNode.Expanded = true;
                    }

                    return false;
                }
            }

            return false;
        }

        internal void EnsureSelection()
        {
            if (isNodeSelected)
            {
                return;
            }

            // These early returns leave isNodeSelected false, so a later call, such as the next
            // drop-down open, can try again.
            if (String.IsNullOrWhiteSpace(Owner.SelectedFieldName))
                return;
            if (rootNodeModel == null)
                return;
            if (!this.rootNodeModel.Model.IsInitialized)
                return;
            if (tree == null)
                return;

            SilverNode node = tree.FindNode(IsCurrentNode);

            if (node == null)
                return;

            this.tree.SelectedNode = node;


            // Expands collapsed ancestors upward, stopping at the first one already expanded.
            while ((node.ParentNode != null) && (!node.ParentNode.Expanded))
            {
                node = node.ParentNode;
                node.Expanded = true;
            }

            tree.ScrollNodeIntoView(tree.SelectedNode);

            isNodeSelected = true;
        }


        void ResetTree()
        {
            this.tree.DoubleClicked -= OnTreeDoubleClick;
            this.tree.NodeClicked -= OnTreeNodeClicked;
            this.tree.KeyUp -= OnTreeKeyUp;
            this.tree.SelectedNodeChanged -= OnTreeSelectionChanged;
            this.tree.RootModelNode = null;
        }


        void OnTreeDoubleClick(object sender, EventArgs e)
        {
            // A node that is not a valid field, such as a category, toggles its expansion on
            // double-click instead of being chosen.
            if (!IsAValidNodeSelected(tree) && tree.SelectedNode != null)
            {
                tree.SelectedNode.Expanded = !tree.SelectedNode.Expanded;
            }
        }

        void OnTreeNodeClicked(object sender, SilverTreeNodeEventArgs args)
        {
            // Closing does not update the owner; OnTreeSelectionChanged passes the selection on.
            if (!IsAValidNodeSelected(tree))
                return;

            ((IClosable)this.Owner).Close();
        }

        void OnTreeKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Handled)
                return;
            if (e.Key == Key.Escape)
                ((IClosable)Owner)?.Close();
        }


        void OnTreeSelectionChanged(object sender, SilverTreeNodeEventArgs args)
        {
            if (!IsAValidNodeSelected(tree))
                return;

            if (args.NodeModel == null)
                return;

            if (!(args.NodeModel is MergeEditorNodeModel model))
                return;

            // The tree passes FullLabel as the title, while the owner's suggestion list uses
            // Label.
            Owner.UpdateSelection(model.DataField, model.FullLabel);
        }

        bool IsAValidNodeSelected(SilverTree tree)
        {
            if (tree.SelectedNode == null)
                return false;
            if (tree.SelectedNode.NodeData == null)
                return false;

            ISilverNodeModel dataObj = (ISilverNodeModel)tree.SelectedNode.NodeData;
            if (dataObj == null)
                return false;

            // Valid means a MergeEditorNodeModel whose NodeType is not Category.
            if ((dataObj is MergeEditorNodeModel model) && (model.NodeType != MergeEditorNodeType.Category))
                return true;
            return false;

        }
    }
}
