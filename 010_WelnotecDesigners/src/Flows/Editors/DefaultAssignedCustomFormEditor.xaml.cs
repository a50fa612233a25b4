/*
 * Shows a step's assigned form as a property grid built from a remote context, and can offer a
 * link to an integration detail editor. Initialize moves itself off the UI thread and fetches the
 * step's default editor data. If that data holds a non-blank ContextId string, it sends
 * CreateContextEditor, which attaches a one-shot ContextCreated handler before giving the grid its
 * context builder. Submit stops on validation issues and otherwise submits the context.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Flows.Editors
{
    public partial class DefaultAssignedCustomFormEditor : Grid, IFlowStepDefaultEditor
    {
        public DefaultAssignedCustomFormEditor()
        {
            this.InitializeComponent();
        }

        public void Initialize(string flowSessionId, StepDisplayData displayData)
        {
            // When called on the UI thread, the method restarts itself on a background thread, so
            // the service call below always runs off it.
            if (SilverDispatcher.IsOnUIThread) SilverDispatcher.StartSafeThread(Initialize, flowSessionId, displayData);
            else
            {
                FlowEditServiceClient client = new FlowEditServiceClient();
                DataPair[] pairs = client.GetDefaultEditorDataForStep(SilverServices.Context, flowSessionId, displayData.StepID);
                // Only a pair named ContextId with a non-blank string value counts. With none, no
                // editor is created and the grid stays empty.
                DataPair contextId = (pairs ?? new DataPair[0]).FirstOrDefault(d => d.Name == "ContextId" && d.OutputValue is string && !string.IsNullOrWhiteSpace((string)d.OutputValue));
                if (contextId != null) SilverDispatcher.Send(CreateContextEditor, (string)contextId.OutputValue);
            }
        }

        private void CreateContextEditor(string contextId)
        {
            // The handler is attached before the builder is set, so the creation event is not
            // missed.
            pgrid.ContextCreated += OnContextCreated;
            pgrid.SetContextBuilder(new RemoteContextBuilder(contextId));
        }

        private void OnContextCreated(object sender, ContextCreatedEventArgs args)
        {
            // Detached on the first call, so later context creations do not rerun this lookup.
            pgrid.ContextCreated -= OnContextCreated;

            EditorInformation eInfo = null;
            if (args.Context != null)
            {
                ObjectEditorInformation info = args.Context.GetObjectEditors();
                if (info != null && info.Editors != null && info.Editors.Length > 0)
                    eInfo = info.Editors.FirstOrDefault(e => e.Name == "View Integration Detail");
            }
            if (eInfo != null)
            {
                // The link stays hidden unless an editor named View Integration Detail exists. Its
                // Tag carries that editor for the click handler.
                link.Tag = eInfo;
                link.Content = eInfo.Name;
                link.Visibility = Visibility.Visible;
            }
        }

        private void OnIntegrationLinkClick(object sender, RoutedEventArgs e)
        {
            EditorInformation eInfo = link.Tag as EditorInformation;
            if (eInfo != null)
            {
                ObjectEditorHelper.Execute(eInfo, this.GetProvidedStuff<ISilverContext>(), pgrid.Context, null);
            }
        }

        public bool Submit()
        {
            // Without a grid context there is nothing to validate or submit, and the editor is
            // accepted.
            if (pgrid != null && pgrid.Context != null)
            {
                DecisionsFramework.ValidationIssue[] issues = pgrid.GetCurrentValidationIssues();
                if (issues != null && issues.Length > 0)
                {
                    // The title carries the count, e.g. two issues give "2 Validation Issues".
                    // Returning false keeps the form open with nothing submitted.
                    MessageDialog.Show(string.Format("{0} Validation Issues", issues.Length), Extenders.BuildValidationIssuesMessage(issues));
                    return false;
                }
                pgrid.Context.Submit();
            }
            return true;
        }
    }
}
