/*
 * Creates a flow step template from a step in two stages. Execute resolves the designer, step id
 * and flow session id, fills a helper with the designer's template folder, and shows the helper in
 * a property-grid window. If that window ends with a true DialogResult, the completion handler
 * stores the helper and queues a slave on the designer. The slave's ExecuteAsync calls the flow
 * edit service with the helper's session, step, folder and name, then asks the designer to update
 * its toolbox on the UI thread. The helper field is the only state passed from the handler to the
 * slave, and it is cleared after each run.
 */
using System;
using DecisionsFramework;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Flow;

namespace Welnotec.Designers.Flows.Editors
{
    /// <summary>
    /// Creates a flow step template from a flow step.
    /// </summary>
    public class CreateFlowStepTemplateEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        #region Types
        /// <summary>
        /// Label passed to the designer slave queued after confirmation.
        /// </summary>
        private const string slaveLabel = "creating template...";

        /// <summary>
        /// Holds what the grid edits: a visible folder and template name in two categories, plus
        /// hidden session, step and designer values that the slave needs later.
        /// </summary>
        [CategoryClassification(10, "Template Information")]
        [CategoryClassification(20, "Folder Information")]
        [ValidationRules]
        public sealed class CreateElementTemplateHelper
        {
            public CreateElementTemplateHelper(
                string flowSessionId,
                string flowStepId,
                FlowDesigner designer)
            {
                this.FlowSessionId = flowSessionId;
                this.FlowStepId = flowStepId;
                this.Designer = designer;
            }

            [PropertyHidden]
            public string FlowSessionId
            {
                get;
                private set;
            }

            [PropertyHidden]
            public string FlowStepId
            {
                get;
                private set;
            }

            [PropertyHidden]
            public FlowDesigner Designer
            {
                get;
                private set;
            }

            /// <summary>
            /// Folder picker rooted at the system root folder; Execute pre-fills it with the
            /// designer's template folder.
            /// </summary>
            [FolderPickerEditor(SystemFolder.RootFolder)]
            [PropertyClassification(10, "Create in Folder", "Folder Information")]
            public string FolderId
            {
                get;
                set;
            }

            /// <summary>
            /// The grid reports a validation issue while this is empty.
            /// </summary>
            [PropertyClassification(10, "Template Name", "Template Information")]
            [RequiredProperty("Template name not specified.")]
            public string TemplateName
            {
                get;
                set;
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Set only when the dialog is confirmed and cleared in ExecuteAsync's finally block, so a
        /// slave run without a new confirmation does nothing.
        /// </summary>
        private CreateElementTemplateHelper helper = null;
        #endregion

        #region Constructors
        public CreateFlowStepTemplateEditor()
        {

        }
        #endregion

        #region Methods

        public void Execute(NorbeTix.UI.Contexts.ISilverContext context)
        {
            // The designer can only be looked up through a DependencyObject, so other context
            // types are rejected.
            if (context == null || !(context is System.Windows.DependencyObject))
                throw new ArgumentException("Received context was null or not a valid mapping context.", "context");

            FlowDesigner designer = ((System.Windows.DependencyObject)context).GetProvidedStuff<FlowDesigner>();
            NorbeTix.UI.Contexts.FlowDesignerInformation designerInfo = 
                designer == null ? 
                    null :
                    designer.DesignerInformation as NorbeTix.UI.Contexts.FlowDesignerInformation;
            // Both the designer and its flow designer information are required, because the step
            // and session ids fall back to that information.
            if (designer == null || designerInfo == null)
                throw new ArgumentException("Flow designer not found.", "context");
                
            FlowStepEditorInformation editorInfo = this.EditorInformation as FlowStepEditorInformation;

            // Values from FlowStepEditorInformation take precedence over the designer's current
            // step and session.
            string stepId = editorInfo == null ? designerInfo.CurrentFlowStepId : editorInfo.FlowStepId;

            if (string.IsNullOrWhiteSpace(stepId))
                throw new InvalidOperationException("No step information found.");

            string flowSessionId = editorInfo == null ? designerInfo.FlowSessionId : editorInfo.FlowSessionId;

            if (string.IsNullOrWhiteSpace(flowSessionId))
                throw new InvalidOperationException("No flow session information found.");

            // create a helper for pgrid
            var helper = new CreateElementTemplateHelper(flowSessionId, stepId, designer);
            helper.FolderId = designer.TemplateFolderId;

            var editor = new ContextEditor();
            editor.ShowOkCancelButtons = true;
            editor.EditorType = PropertyEditorType.Step;

            editor.SetContextBuilder(
                new NorbeTix.UI.Controls.PropertyGrid.KnownContextBuilder(
                    new ReflectionContextProvider(helper)
                )
            );

            // The handler removes this subscription itself, so each window triggers it once.
            editor.EditComplete += this.OnCreateElementTemplateEditorCompleted;

            var window = editor.ShowInWindow("Create Flow Step Template");
        }

        /// <summary>
        /// Unsubscribes, and queues template creation only when the grid reports a true
        /// DialogResult and its target is a helper. Completion is signalled here whether the dialog
        /// was confirmed or not, while the template itself is created later by the slave.
        /// </summary>
        private void OnCreateElementTemplateEditorCompleted(object sender, EventArgs e)
        {
            // Remove event handler.
            var pgrid = sender as ContextEditor;
            if (pgrid != null)
                pgrid.EditComplete -= this.OnCreateElementTemplateEditorCompleted;

            // only create the template when the dialog was confirmed.
            if (pgrid != null && pgrid.Context is ReflectionContextProvider &&
                pgrid.DialogResult == true)
            {
                var creationHelper = ((ReflectionContextProvider)pgrid.Context).Target as CreateElementTemplateHelper;
                if (creationHelper != null)
                {
                    this.helper = creationHelper;
                    creationHelper.Designer.EnqueueSlave(new FlowDesignerSimpleSlave(slaveLabel, this.ExecuteAsync, creationHelper.FlowStepId));
                }
            }

            this.OnCompleted();
        }

        /// <summary>
        /// Returns at once when no helper is stored.
        /// </summary>
        private void ExecuteAsync()
        {
            // no helper
            if (this.helper == null)
                return;

            try
            {
                FlowEditServiceClient client = new FlowEditServiceClient();
                client.CreateFlowStepTemplate(
                    SilverServices.Context,
                    this.helper.FlowSessionId,
                    this.helper.FlowStepId,
                    this.helper.FolderId,
                    this.helper.TemplateName);

                // The toolbox update is sent to the UI thread after the service call returns.
                SilverDispatcher.Send(this.helper.Designer.UpdateToolbox);
            }
            finally
            {
                // reset helper.
                this.helper = null;
            }
        }

        #endregion
    }
}
