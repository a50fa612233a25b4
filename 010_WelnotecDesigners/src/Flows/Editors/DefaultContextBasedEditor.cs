/*
 * Hosts a ContextEditor built in code for a step's default editing, stretched to fill the whole
 * control. When called on the UI thread, Initialize reruns itself on a background thread and reads
 * the step's default editor data from the flow edit service. If a non-blank ContextId string is
 * present, it sends CreateContextEditor, which creates the editor and points it at a remote
 * context builder. Submit checks validation before submitting the editor's context.
 */
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ContextData;

using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI.Dialogs;
using System.Linq;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions.ContextActions;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Designers.Flows.Editors
{
    public sealed class DefaultContextBasedEditor : ContentControl, IFlowStepDefaultEditor
    {
        public DefaultContextBasedEditor()
        {
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Stretch;
        }

        /// <summary>
        /// Stays null until a ContextId is found; while it is null, Submit accepts without doing
        /// anything.
        /// </summary>
        private ContextEditor editor = null;

        public void Initialize(string flowSessionId, StepDisplayData displayData)
        {
            // Rerunning on a background thread keeps the service call below off the UI thread.
            if (SilverDispatcher.IsOnUIThread) SilverDispatcher.StartSafeThread(this.Initialize, flowSessionId, displayData);
            else
            {
                FlowEditServiceClient client = new FlowEditServiceClient();
                DataPair[] pairs = client.GetDefaultEditorDataForStep(SilverServices.Context, flowSessionId, displayData.StepID);
                // The first pair named ContextId whose value is a non-blank string wins; all other
                // pairs are ignored.
                DataPair contextId = (pairs ?? new DataPair[0]).FirstOrDefault(d => d.Name == "ContextId" && d.OutputValue is string && !string.IsNullOrWhiteSpace((string)d.OutputValue));
                if (contextId != null) SilverDispatcher.Send(CreateContextEditor, (string)contextId.OutputValue);
            }
        }

        private void CreateContextEditor(string contextId)
        {
            // The editor becomes Content before its context builder is set. Its own OK and Cancel
            // buttons are hidden, and submission goes through Submit below.
            editor = new ContextEditor();
            editor.ShowOkCancelButtons = false;
            editor.EditorType = PropertyEditorType.SmallFullFormEditor;
            this.Content = editor;
            
            editor.SetContextBuilder(new RemoteContextBuilder(contextId));
        }

        #region #################################################### IFlowStepDefaultEditor ##############################################

        public bool Submit()
        {
            // Prevents editing-Done if there are validation errors; as in
            // DefaultAssignedCustomFormEditor, the context is submitted only once it validates.

            var validationIssues = this.editor != null ? this.editor.GetCurrentValidationIssues() : null;

            if(validationIssues !=null && validationIssues.Length > 0)
            {
                MessageDialog.Show(string.Format("{0} Validation Issues", validationIssues.Length), Extenders.BuildValidationIssuesMessage(validationIssues));
                return false;
            }

            // Reached only when there are no issues. A missing editor or context skips submission
            // but still returns true.
            if (editor != null && editor.Context != null) editor.Context.Submit();
            return true;
        }

        #endregion
    }
}
