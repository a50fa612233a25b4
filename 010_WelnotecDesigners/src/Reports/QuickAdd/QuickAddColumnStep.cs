/*
 * Wizard step that shows a tree of report columns and calculated columns for one report context,
 * then hands the chosen leaf to a caller-supplied handler. Selection changes decide whether the
 * step is valid. Submit passes the selected node's data to the handler together with a flag that
 * is true for a calculated column, and then always completes the step.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using Welnotec.Designers.Reports.ToolBox;
using Welnotec.Designers.Resources;

namespace Welnotec.Designers.Reports.QuickAdd
{
    public class QuickAddColumnStep : ContentStepBase
    {
        private SilverTree tree = null;

        private Action<string, bool> addcolumnHandler;
        public QuickAddColumnStep(string reportContextId, Action<string, bool> addColumnHandler)
            : base()
        {
            this.addcolumnHandler = addColumnHandler;


            tree = new SilverTree()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };

            this.Content = tree;

            tree.RootModelNode = new QuickAddColumnsNodeModel(reportContextId);
            tree.SelectedNodeChanged += OnTreeSelectedNodeChanged;

            // The step starts invalid and stays so until a selection makes it valid.
            this.IsValid = false;
            this.NextStepButtons = new [] { Labels.Create };
        }

        private void OnTreeSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            // Only leaf nodes count: a node with children, or a missing handler, leaves the step
            // invalid.
            this.IsValid = this.addcolumnHandler != null && (!args.Node.HasChildren);
        }


        public override void Submit(string button)
        {
            try
            {
                if (this.IsValid)
                {
                    // The selection is read again here; a leaf that is neither kind of toolbox
                    // node adds nothing.
                    object nodeData = this.tree.SelectedNode != null ? this.tree.SelectedNode.NodeData : null;
                    if (nodeData is ReportColumnToolboxNode)
                    {
                        var reportColumn = (ReportColumnToolboxNode)nodeData;
                        this.addcolumnHandler(reportColumn.NodeData, false);
                    }
                    else if (nodeData is CalcColumnToolboxNode)
                    {
                        var calcColumn = (CalcColumnToolboxNode)nodeData;
                        this.addcolumnHandler(calcColumn.NodeData, true);
                    }
                }
            }
            finally
            {
                // Completion is invoked even when the step was invalid or the handler threw, so
                // the wizard still receives the pressed button.
                this.InvokeCompleted(button);
            }
        }
    }
}
