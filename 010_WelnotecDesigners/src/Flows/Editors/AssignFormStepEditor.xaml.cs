/*
 * Hosts a property grid for a flow step's remote context and, on the custom submit, either opens a
 * form picker or creates a new form and opens its designer. Initialize moves to a background
 * thread, asks the flow edit service for the step's editor data, and binds the grid on the UI
 * thread when a non-blank ContextId is returned. Submit pushes the grid's values, stops on
 * validation issues, and then branches on the "PickType" value. The fields set by Initialize are
 * read later by the submit paths, so Initialize has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Flow;
using NorbeTix.UI.Core;
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls;
using DecisionsFramework;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Logging;
using Welnotec.Designers.Flows.QuickAdd;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Designers.Flows.Editors
{
    public partial class AssignFormStepEditor : Grid, IFlowStepDefaultEditor, IFlowStepDefaultEditorCustomSubmit
    {
        /// <summary>
        /// Set only on the background pass of Initialize, then read by Submit, CreateElement and
        /// OpenDesigner.
        /// </summary>
        private string flowSessionId = null;
        private StepDisplayData displayData = null;

        public AssignFormStepEditor()
        {
            InitializeComponent();
        }

        #region IFlowStepDefaultEditor Members

        /// <summary>
        /// When called on the UI thread this re-invokes itself on a safe thread and returns, so the
        /// blocking service call below always runs off the UI thread and the fields are stored only
        /// on that second pass.
        /// </summary>
        public void Initialize(string flowSessionId, StepDisplayData displayData)
        {
            // move the work off the ui thread.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread) 
            {
                SilverDispatcher.StartSafeThread<string,StepDisplayData>(
                    Initialize, 
                    flowSessionId,
                    displayData);
                return;
            }

            this.flowSessionId = flowSessionId;
            this.displayData = displayData;

            FlowEditServiceClient client = new FlowEditServiceClient();

            
            DataPair[] pairs = client.GetDefaultEditorDataForStep(SilverServices.Context, 
                                                                  flowSessionId, 
                                                                  displayData.StepID);
                
            // Takes the first pair named "ContextId" whose value is a non-blank string; any other
            // pair is ignored.
            DataPair context = pairs.Where(d =>
                                           d.Name == "ContextId"
                                           && d.OutputValue is string
                                           && !String.IsNullOrWhiteSpace(d.OutputValue as string)
                ).FirstOrDefault();

            // With no such pair the grid never gets a context builder, and the null checks in
            // Submit then skip the push. The grid is touched only through Send, which returns to
            // the UI thread.
            if (context != null)
                SilverDispatcher.Send(CreateContextEditor, context.OutputValue as string);
        }

        private void CreateContextEditor(string contextId)
        {
            pgrid.SetContextBuilder(new RemoteContextBuilder(contextId, false));
        }

        #endregion

        #region ISubmitEditor Members

        /// <summary>
        /// Pushes the grid context's values when one is bound; the result is true in every case.
        /// </summary>
        public bool Submit()
        {
            if (pgrid != null && pgrid.Context != null)
                pgrid.Context.Submit();
            return true;
        }

        #endregion

        #region IFlowStepDefaultEditorCustomSubmit Members

        public void Submit(ISilverContext context, object quickAddContext, string buttonKey, UIElement view, Action<bool, bool> callback)
        {
            Submit();

            bool openedDesigner = false;

            var validation = this.pgrid.GetCurrentValidationIssues();
            // Any validation issue shows a warning dialog with the count and returns without
            // calling the callback.
            if (validation != null && validation.Length > 0)
            {
                MessageDialog.Show(string.Format("{0} Validation Issues", validation.Length), validation.BuildValidationIssuesMessage(), MessageDialogButton.OK, MessageDialogIcon.Warning);
                return;
            }

            string pickType = null;
            // A failing lookup is swallowed and leaves pickType null, which reaches the final
            // callback with (false, false).
            try { pickType = this.pgrid.Context.GetValue("Assignment Setup", "PickType") as string; }
            catch { }

            // "Pick" opens the pick-form editor with the same session and step data and reports
            // true for both callback flags.
            if (pickType == "Pick")
            {
                PickFormDefaultEditor editor = new PickFormDefaultEditor();
                editor.Initialize(this.flowSessionId, this.displayData);
                editor.Execute(context, quickAddContext);
                openedDesigner = true;
            }
            else if (pickType == "Create")
            {
                string assignementName = null;

                try { assignementName = this.pgrid.Context.GetValue("Assignment Setup", "AssignmentName") as string; }
                catch { }

                // "Create" returns here at once; the callback is called later from CreateElement
                // on the background thread.
                SilverDispatcher.StartSafeThread<ISilverContext, string, Action<bool,bool>>(this.CreateElement, context, assignementName, callback);
                return;
            }

            // Reached for "Pick" and for any other PickType value, which reports (false, false).
            if (callback != null)
                callback(openedDesigner, openedDesigner);
        }

        /// <summary>
        /// Creates a form, sets it as the step's wrapper target, reports (true, true) through the
        /// callback, then opens the form designer on the UI thread. Throws when called on the UI
        /// thread, because the service calls block.
        /// </summary>
        private void CreateElement(ISilverContext context, string taskName, Action<bool, bool> callback)
        {
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called on ui thread.");

            try
            {
                // With no context or designer information, the form is created with an empty
                // folder id.
                string folderid = context != null && context.DesignerInformation != null ? context.DesignerInformation.FolderId : string.Empty;
                // For example, taskName "Review" gives "Review Form"; a null or blank name gives
                // "Task Form".
                string formName = string.IsNullOrWhiteSpace(taskName) ? "Task Form" : taskName + " Form";

                string formId = SilverServices.ConfigSerivce.CreateForm(
                    SilverServices.Context,
                    folderid,
                    formName);

                FlowEditServiceClient client = new FlowEditServiceClient();
                client.SetWrapperStepTarget(
                    SilverServices.Context,
                    this.flowSessionId,
                    displayData.StepID,
                    formId
                    );

                ClientEventsHandler.GetNow();

                // Invoked from the background thread, before the designer opens.
                if (callback != null)
                    callback(true, true);

                // open the designer.
                SilverDispatcher.Send(this.OpenDesigner, formId);
            }
            catch (Exception exception)
            {
                // On any failure the error is logged and shown, and the callback gets (false,
                // false).
                exception.LogWarning();
                SilverErrorPopup.ShowExeption("Create Form", exception);

                if (callback != null)
                    callback(false,false);
            }
        }

        /// <summary>
        /// Does nothing when no quick-add host is found; otherwise opens the form template designer
        /// with the outcomes-validation parameter set to "ADD_DEFAULT".
        /// </summary>
        private void OpenDesigner(string registrationId)
        {
            var quickAddHost = this.GetQuickAddHost();
            if (quickAddHost == null)
                return;

            quickAddHost.OpenDesigner(this.displayData, registrationId, ElementType.FormTemplate, true,
                new KeyValuePair<string, string>("PARAM_OutcomesValidation", "ADD_DEFAULT"));
        }

        #endregion
    }
}
