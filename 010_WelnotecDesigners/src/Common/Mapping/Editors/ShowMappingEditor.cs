/*
 * Opens a mapping editor window for one flow step and signals completion to the base editor when
 * the window closes. Initialize must run before Execute, because it stores the step information
 * that Execute reads. Execute wraps the supplied context in an IMappingContext and clears its
 * current step while the window is open. For a flow designer this is a FlowMappingContext; for a
 * provided context it is a TempMappingContext. On close the initial step is restored and
 * OnCompleted is called.
 */
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Data;
using Welnotec.Designers.Flows;
using System;
using System.Windows;

namespace Welnotec.Designers.Common.Mapping.Editors
{
    public sealed class ShowMappingEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        /// <summary>
        /// This is set by Initialize. Execute dereferences it, so calling Execute first fails with
        /// a null reference.
        /// </summary>
        private FlowStepEditorInformation editorInfo = null;

        #region ctor
        public ShowMappingEditor()
            : base()
        { }
        #endregion

        #region BaseObjectEditor
        public override void Initialize(ISilverContext context, IContextProvider provider, EditorInformation information)
        {
            // Initialize the base editor
            base.Initialize(context, provider, information);
            // Make sure that this is a valid editor information
            this.editorInfo = information as FlowStepEditorInformation;
            // Any other information type, including null, is rejected here rather than failing
            // later inside Execute.
            if (this.editorInfo == null)
            {
                throw new System.InvalidOperationException("Invalid editor information.");
            }
        }
        #endregion

        #region IObjectEditorCustomUI
        public void Execute(NorbeTix.UI.Contexts.ISilverContext context)
        {
            // Check editor context
            if (context == null || !(context is FlowDesigner) && !(context is IProvider<IMappingContext>))
            {
                throw new ArgumentException("Received context was null or not a valid mapping context.", "context");
            }
            // Create the mapping context
            IMappingContext mappingContext = context is FlowDesigner
                ? new FlowMappingContext((FlowDesigner)context, this.editorInfo.FlowStepId != ((FlowDesigner)context).SelectedFlowStepId ? editorInfo.FlowStepId : null)
                : new TempMappingContext((context as IProvider<IMappingContext>).GetProvidedStuff(), this.editorInfo.FlowStepId);
            // Make sure that we have a valid step id
            string flowStepId = mappingContext.InitialStepId;
            // A designer context is pinned only when the step differs from the selection. With
            // selection "A" and step "B" it is pinned to "B"; with both "A" it follows the
            // selection. A blank initial id means there is nothing to edit.
            if (string.IsNullOrWhiteSpace(flowStepId))
            {
                MessageDialog.Show("Invalid or no step selected.", MessageDialogIcon.Exclamation);
                return;
            }
            // OPEN THE MAPPING EDITOR
            mappingContext.CurrentStepId = null; // Temporarily switch
            // A FlowMappingContext pinned to another step ignores this assignment. Otherwise the
            // null reaches the designer or the wrapped context while the window is open.
            MappingEditor editor = new MappingEditor(mappingContext, context) { WindowTitle = "Mapping Editor" };
            // The editor drops its context when it closes (its own handler runs first), so the
            // step is selected again through this one.
            editor.Closed += (s, e) => mappingContext.CurrentStepId = mappingContext.InitialStepId;
            // The later removal with a new delegate works because delegates compare by target and
            // method. This handler restores the step through the editor's own context, then calls
            // OnCompleted.
            editor.Closed += new EventHandler(OnMappingEditorClosed);
            editor.Show();
        }
        #endregion

        #region Mapping Editor Events
        private void OnMappingEditorClosed(object sender, EventArgs e)
        {
            MappingEditor editor = sender as MappingEditor;
            if (editor != null)
            {
                editor.Closed -= new EventHandler(OnMappingEditorClosed);
                IMappingContext mappingContext = editor.MappingContext;
                if (mappingContext != null)
                {
                    mappingContext.CurrentStepId = mappingContext.InitialStepId;
                }
                base.OnCompleted(); // Finish waiting...
            }
        }
        #endregion
    }
}
