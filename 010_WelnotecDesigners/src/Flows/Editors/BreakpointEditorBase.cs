/*
 * Base for object editors that run one breakpoint service call on a flow step. Execute resolves
 * the flow id and step id, throws when either is missing, and queues a simple slave on the flow
 * designer. When the slave runs, ExecuteAsync calls the subclass's ExecuteServiceAction, clears
 * both ids, refreshes the designer's selected component on the UI thread and signals completion.
 */
using System;
using DecisionsFramework;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Service.Debugging;
using NorbeTix.UI.Contexts;
using NorbeTix.UI;

namespace Welnotec.Designers.Flows.Editors
{
    public abstract class BreakpointEditorBase : BaseObjectEditor, IObjectEditorCustomUI
    {
        /// <summary>
        /// Both ids are cleared after each run, so a run with no new Execute returns early.
        /// </summary>
        private string flowId = null;
        private string flowStepId = null;
        private Action refreshAction = null;
        private string slaveLabel;

        protected BreakpointEditorBase(string slaveLabel)
        {
            this.slaveLabel = slaveLabel;
        }

        #region IObjectEditor Members

        /// <summary>
        /// Values from FlowStepEditorInformation take precedence; without it, the designer
        /// information supplies the registration id and the current step.
        /// </summary>
        public void Execute(ISilverContext context)
        {
            FlowDesignerInformation designerInfo = context.DesignerInformation as FlowDesignerInformation;
            FlowDesigner designer = context as FlowDesigner;
            if (designer == null || designerInfo == null)
                throw new InvalidOperationException("Invalid context type for this editor.");

            FlowStepEditorInformation editorInfo = this.EditorInformation as FlowStepEditorInformation;

            this.flowId = editorInfo == null ?
                ((NorbeTix.UI.Contexts.DesignerInformation)designerInfo).ElementRegistrationId :
                editorInfo.FlowId;

            if (String.IsNullOrWhiteSpace(this.flowId))
                throw new InvalidOperationException("No flow information found.");

            this.flowStepId = editorInfo == null ?
                designerInfo.CurrentFlowStepId :
                editorInfo.FlowStepId;

            if (String.IsNullOrWhiteSpace(this.flowStepId))
                throw new InvalidOperationException("No step information found.");

            this.refreshAction = () => designer.RefreshSelectedComponent();

            // add a simple slave action to run the breakpoint action.
            designer.EnqueueSlave(new FlowDesignerSimpleSlave(slaveLabel, this.ExecuteAsync, this.flowStepId));
        }

        /// <summary>
        /// Returns without signalling completion when either id is blank.
        /// </summary>
        private void ExecuteAsync()
        {
            if (string.IsNullOrWhiteSpace(this.flowId) ||
                string.IsNullOrWhiteSpace(this.flowStepId))
                return;

            this.ExecuteServiceAction(this.flowId, this.flowStepId);

            this.flowId = string.Empty;
            this.flowStepId = string.Empty;

            if (this.refreshAction != null)
                SilverDispatcher.Send(this.refreshAction);

            this.OnCompleted();
        }
        
        /// <summary>
        /// Runs on the slave's thread and gets ids that are already checked as non-blank.
        /// </summary>
        protected abstract void ExecuteServiceAction(string flowId, string flowStepId);

        #endregion
    }
}
