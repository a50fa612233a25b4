/*
 * Object editor that lets the user create or pick an element for a flow step from its properties,
 * then binds the result as the wrapper step's target. Initialize requires
 * ElementRegistrationEditorInformation whose registration type parses to an ElementType, and
 * throws otherwise. Execute copies the ids, clears the adornment and shows the create-or-pick
 * dialog. The dialog's callbacks run off the UI thread and call the flow edit service, and
 * creating an element also opens its designer on the UI thread. Closing the dialog signals
 * completion.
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
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Controls;
using Welnotec.Designers.Common;

namespace Welnotec.Designers.Flows.Editors
{
    public sealed class PickElementRegistrationEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        private ElementRegistrationEditorInformation editorInformation;

        private string flowSessionId;
        private string flowStepId;
        private string flowId;
        /// <summary>
        /// Parsed in Initialize and used for the dialog title and error messages.
        /// </summary>
        private ElementType elementType;

        public override void Initialize(ISilverContext context, IContextProvider provider, EditorInformation information)
        {
            base.Initialize(context, provider, information);
            this.editorInformation = information as ElementRegistrationEditorInformation;
            // This parse is case-sensitive, so "Form" succeeds but "form" throws; OpenDesigner
            // parses the same string again, ignoring case.
            if (editorInformation == null || !Enum.TryParse<ElementType>(editorInformation.RegistrationType, out this.elementType))
                throw new InvalidOperationException("Invalid editor information received.");
        }

        public void Execute(ISilverContext context)
        {
            FlowDesignerContent flowContent = context.RootPanel.FindChild<FlowDesignerContent>();

            if (editorInformation == null)
                MessageDialog.Show("Invalid or no component selected.", MessageDialogIcon.Warning);
            else
            {
                // The ids are read on each Execute, so the dialog callbacks, which run later, use
                // the values for this invocation.
                flowId = editorInformation.FlowId;
                flowStepId = editorInformation.FlowStepId;
                flowSessionId = editorInformation.FlowSessionId;

                flowContent.SetAdornedComponent(null, null);
                var dialog = new CreateOrPickElementDialog(context.DesignerInformation.FolderId, elementType, CreateElement, PickElement)
                {
                    WindowTitle = string.Format("Create or Pick {0}", elementType),
                };
                // OnCompleted runs whenever the dialog closes, whatever the user did in it.
                dialog.Closed += (s, a) => OnCompleted();
                dialog.Show();
            }
        }

        private bool CreateElement(string elementContextId)
        {
            // The service calls below block until they return, so calling this on the UI thread
            // throws before any work is done.
            if (SilverDispatcher.IsOnUIThread)
            {
                throw new InvalidOperationException("This method cannot be called on ui thread.");
            }


            try
            {
                if (string.IsNullOrEmpty(elementContextId))
                    throw new ArgumentNullException("elementContextId");

                // The returned registration id of the new element becomes the wrapper step's
                // target.
                string newRegistrationId = SilverServices.ConfigSerivce.CreateElementRegistrationFromContext(SilverServices.Context, elementContextId);

                var flowClient = new DecisionsFramework.Design.Flow.FlowEditServiceClient();
                flowClient.SetWrapperStepTarget(SilverServices.Context, flowSessionId, flowStepId, newRegistrationId);
                ClientEventsHandler.GetNow();

                // Opening the designer is UI work, so it is sent to the UI thread before true is
                // returned to the dialog.
                SilverDispatcher.Send<string>(OpenDesigner, newRegistrationId);
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged, shown in a popup and reported to the dialog as false.
                ex.LogWarning();
                SilverErrorPopup.ShowExeption(string.Format("Create {0}", elementType), ex);
                return false;
            }
        }

        private bool PickElement(string registrationId)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                throw new InvalidOperationException("This method cannot be called on ui thread.");
            }

            try
            {
                // An empty id takes the same error path, with a message such as "No flow
                // specified.".
                if (string.IsNullOrEmpty(registrationId))
                    throw new InvalidOperationException(string.Format("No {0} specified.", elementType.ToString().ToLower()));

                var flowClient = new DecisionsFramework.Design.Flow.FlowEditServiceClient();
                flowClient.SetWrapperStepTarget(SilverServices.Context, flowSessionId, flowStepId, registrationId);
                ClientEventsHandler.GetNow();
                // Picking an existing element opens no designer; the editor completes when the
                // dialog closes.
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
            // Opens the element designer for this step with no extra parameters.
            ElementRegistrationEditHelper.OpenDesigner(
                (ElementType)System.Enum.Parse(typeof(ElementType), editorInformation.RegistrationType, true),
                flowSessionId, flowStepId, registrationId, new KeyValuePair<string, string>[0]);
        }
    }
}
