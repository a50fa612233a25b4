/*
 * Base for quick-add wizard steps whose content is a tree. The constructor makes a stretched
 * SilverTree the step's content and wires selection and double-click, and subclasses set the root
 * node. Selecting a node sets the buttons and validity. Submit then opens the node's next step or
 * runs its action, with a context that routes added components back through this step.
 */
using NorbeTix.UI.Forms;
using System;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls.MiniWizard;

namespace Welnotec.Designers.Forms.QuickAdd
{
    public abstract class TreeStepBase : QuickAddContentStepBase
    {
        public TreeStepBase(FormQuickAddContext context)
        {
            this.Context = context;
            this.Content = this.Tree = new SilverTree();
            this.Tree.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.Tree.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.Tree.SelectedNodeChanged += this.OnSelectedNodeChanged;
            // Wired in the base constructor, so a subclass override of OnSelectedNodeChanged
            // receives the events.
            this.Tree.DoubleClicked += this.OnTreeDoubleClicked;
        }

        /// <summary>
        /// Gets the tree control
        /// </summary>
        protected SilverTree Tree { get; private set; }
        /// <summary>
        /// Gets the context
        /// </summary>
        protected FormQuickAddContext Context { get; private set; }

        /// <summary>
        /// If the tree control is double clicked, mimic "Next" click
        /// </summary>
        private void OnTreeDoubleClicked(object sender, EventArgs e)
        {
            this.Submit("Next");
        }

        /// <summary>
        /// Called when [selected node changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="NorbeTix.UI.Controls.Timber.SilverTreeNodeEventArgs"/> instance containing the event data.</param>
        protected virtual void OnSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            // Wizard-step nodes offer Next and hide Advanced; every other node does the reverse.
            if (args.NodeModel is IQuickAddWizardStepNode)
            {
                this.HasAdvancedButton = false;
                this.HasNextStep = true;
            }
            else
            {
                this.HasAdvancedButton = true;
                this.HasNextStep = false;
            }
            // A node of neither quick-add type leaves the step invalid.
            this.IsValid = (args.NodeModel is IQuickAddActionNode || args.NodeModel is IQuickAddWizardStepNode);
        }

        /// <summary>
        /// Actual handler of Submit
        /// </summary>
        public override void Submit(string button)
        {
            var context = new FormQuickAddContextWrapper(this.Context, button, this);
            var node = (this.Tree.SelectedNode?.NodeData as ISilverNodeModel);
            // A node implementing both interfaces takes the wizard-step path, since that test
            // comes first. For action nodes, completion is left to the node, which gets a callback
            // that calls InvokeCompleted with the button.
            if (node != null && node is IQuickAddWizardStepNode)
            {
                try
                {
                    // A null step is turned into an exception, so it is reported by the same popup
                    // as any exception from GetStep and no next step is opened.
                    var step = ((IQuickAddWizardStepNode)node).GetStep(context);
                    if (step != null)
                        this.InvokeMoveNext(step);
                    else if (step == null)
                        throw new InvalidOperationException("Null step returned.");
                }
                catch (Exception ex)
                {
                    NorbeTix.UI.Controls.SilverErrorPopup.ShowException("Error retrieving next wizard step", ex.Message, ex);
                }
            }
            else if (node != null && node is IQuickAddActionNode)
            {
                ((IQuickAddActionNode)node).PerformAction(context, () => this.InvokeCompleted(button));
            }
        }

        protected override void Reset()
        {
            base.Reset();
            // After the base reset, collapses the tree and clears its selection.
            if (this.Tree != null)
            {
                this.Tree.CollapseAll();
                this.Tree.SelectedNode = null;
            }
        }
    }
}
