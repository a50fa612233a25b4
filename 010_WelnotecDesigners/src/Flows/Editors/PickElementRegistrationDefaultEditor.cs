/*
 * Base for flow-step default editors that let the user create or pick an element of one fixed
 * ElementType and bind it as the target of the current wrapper step. Initialize must run before
 * Execute so that the session id, step id and display data are recorded. Execute shows a
 * create-or-pick dialog whose callbacks run off the UI thread. Each callback sets the step target
 * through the flow edit service and refreshes client events. It then returns to the UI thread
 * either to open the new element's designer or to continue the quick-add connection from the step.
 */
using System;
using System.Collections.Generic;

using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Providers;
using DecisionsFramework.Utilities;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Controls;
using Welnotec.Designers.Common;
using Welnotec.Designers.Flows.QuickAdd;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.Data;

namespace Welnotec.Designers.Flows.Editors
{
    public abstract class PickElementRegistrationDefaultEditor : IFlowStepDefaultEditorCustomUI
    {
        private string flowSessionId;
        private string flowStepId;
        /// <summary>
        /// Set once by the subclass constructor; it picks the kind of element the dialog offers and
        /// appears in titles and messages.
        /// </summary>
        private readonly ElementType elementType;
        /// <summary>
        /// Set by Execute from its untyped argument. It stays null for any other type, and then
        /// OpenDesigner and ContinueQuickAdd do nothing.
        /// </summary>
        private FlowQuickAddContext quickAddContext;
        private StepDisplayData displayData;

        public PickElementRegistrationDefaultEditor(ElementType elementType)
        {
            this.elementType = elementType;
        }

        public void Initialize(string flowSessionId, StepDisplayData displayData)
        {
            this.flowSessionId = flowSessionId;
            this.flowStepId = displayData.StepID;
            this.displayData = displayData;
        }

        public bool Submit() { return true; }

        public void Execute(ISilverContext context, object quickAddContext)
        {
            this.quickAddContext = quickAddContext as FlowQuickAddContext;
            FlowDesignerContent flowContent = context.RootPanel.FindChild<FlowDesignerContent>();

            // These ids are empty when Initialize was not called or the display data had no step
            // id; the user then gets a warning instead of the dialog.
            if (string.IsNullOrWhiteSpace(flowSessionId) || string.IsNullOrWhiteSpace(flowStepId))
                MessageDialog.Show("Invalid or no component selected.", MessageDialogIcon.Warning);
            else
            {
                flowContent.SetAdornedComponent(null, null);
                // The suggested name joins the trimmed step name and the element type, so step "
                // Approve " with type Form gives "Approve Form".
                new CreateOrPickElementDialog(context.DesignerInformation.FolderId, elementType, CreateElement, PickElement,
                    null, null, null, string.Format("{0} {1}", displayData.StepName.Trim(), elementType.ToString()))
                { WindowTitle = string.Format("Create or Pick {0}", elementType) }.Show();
            }
        }

        private bool CreateElement(string elementContextId)
        {
            // The service calls below block until they return, so a call on the UI thread is
            // rejected with an exception before any work is done.
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called on ui thread.");

            try
            {
                if (string.IsNullOrEmpty(elementContextId))
                    throw new ArgumentNullException("elementContextId");

                // Registers the new element from the dialog's context id and returns the
                // registration id that becomes the wrapper step's target.
                string newRegistrationId = SilverServices.ConfigSerivce.CreateElementRegistrationFromContext(SilverServices.Context, elementContextId);

                var flowClient = new DecisionsFramework.Design.Flow.FlowEditServiceClient();
                flowClient.SetWrapperStepTarget(SilverServices.Context, flowSessionId, flowStepId, newRegistrationId);
                ClientEventsHandler.GetNow();

                // Opening the designer is UI work, so it is sent to the UI thread; returning true
                // tells the dialog the operation succeeded.
                SilverDispatcher.Send<string>(OpenDesigner, newRegistrationId);
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged, shown in a popup and reported to the dialog as false
                // instead of being rethrown.
                ex.LogWarning();
                SilverErrorPopup.ShowExeption(string.Format("Create {0}", elementType), ex);
                return false;
            }
        }

        private bool PickElement(string registrationId)
        {
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called on ui thread.");

            try
            {
                // An empty id takes the same log-and-popup path as a service failure, with the
                // type in lower case, as in "No rule specified.".
                if (string.IsNullOrEmpty(registrationId))
                    throw new InvalidOperationException(string.Format("No {0} specified.", elementType.ToString().ToLower()));

                var flowClient = new DecisionsFramework.Design.Flow.FlowEditServiceClient();
                flowClient.SetWrapperStepTarget(SilverServices.Context, flowSessionId, flowStepId, registrationId);
                ClientEventsHandler.GetNow();
                // Picking an existing element continues the quick-add flow rather than opening a
                // designer.
                SilverDispatcher.Send(ContinueQuickAdd);
                return true;
            }
            catch (Exception ex)
            {
                ex.LogWarning();
                SilverErrorPopup.ShowExeption(string.Format("Pick {0}", elementType), ex);
                return false;
            }
        }

        private void OpenDesigner(string registrationId)
        {
            // Without a quick-add host or display data there is nowhere to open the designer, so
            // nothing happens.
            if (quickAddContext == null || quickAddContext.Host == null || displayData == null)
                return;

            quickAddContext.Host.OpenDesigner(displayData, registrationId, elementType, true, GetDesignerParameters());
        }

        /// <summary>
        /// Extra key/value parameters for the opened designer; the base returns null.
        /// </summary>
        protected virtual KeyValuePair<string, string>[] GetDesignerParameters()
        {
            return null;
        }

        private void ContinueQuickAdd()
        {
            if (quickAddContext == null || displayData == null)
                return;

            // The quick-add point is 200 units to the right of the step, so a step at (100, 50)
            // gives (300, 50) relative to the designer.
            var globalPoint = new GlobalPoint(quickAddContext.Designer, new System.Windows.Point(displayData.X + 200, displayData.Y));

            var provider = quickAddContext.Designer.GetProvidedStuff<FlowDesigner>();
            if (provider != null)
            {
                // The step is adorned and then read back as the selected component, so that its
                // connect adorner can be fetched.
                provider.SetAdornedComponent(displayData.StepID);
                var component = provider.SelectedComponent as FlowComponent;
                // Only a step with at least one output path continues, and the quick-add
                // connection is started from its first output path.
                if (component != null && component.DisplayData != null && ArrayUtilities.IsNotEmpty(component.DisplayData.OutputPaths))
                {
                    var adorner = provider.GetCurrentAdorner() as Adorners.ConnectAdorner;
                    if (adorner != null)
                        adorner.FakeQuickAddConnection(component.DisplayData.OutputPaths[0], globalPoint, quickAddContext.FirstPage);
                }
            }
        }
    }
}
