/*
 * Opens a resizable property-grid window for a flow step, using the flow designer found from the
 * context. The step comes from the editor information when it resolves; otherwise the designer's
 * current selection is used. Any edit still pending from an earlier Execute is cancelled before
 * the new window is built. Closing the window signals completion and refreshes the designer's
 * selected component, and errors are shown in a popup and also signal completion.
 */
using System;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Designers.Common.Mapping;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Providers;

namespace Welnotec.Designers.Flows.Editors
{
    /// <summary>
    /// Flow step component editor.
    /// </summary>
    public sealed class ComponentEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        #region Constructors
        public ComponentEditor()
        {

        }
        #endregion

        #region IObjectEditor Members
        public void Execute(NorbeTix.UI.Contexts.ISilverContext context)
        {
            try
            {
                // The designer can only be looked up through a DependencyObject, so other context
                // types are rejected here and reported by the catch below.
                if (context == null || !(context is System.Windows.DependencyObject))
                    throw new ArgumentException("Received context was null or not a valid mapping context.", "context");

                FlowDesigner designer = ((System.Windows.DependencyObject)context).GetProvidedStuff<FlowDesigner>();
                if (designer == null)
                    throw new ArgumentException("Flow designer not found.", "context");

                ISelectableObject component = null;
                string componentId = null;

                if (this.EditorInformation is FlowStepEditorInformation)
                {
                    componentId = ((FlowStepEditorInformation)this.EditorInformation).FlowStepId;
                    component = designer.GetFlowStepById(componentId);
                }

                // The selection is also used when the editor information has an id that does not
                // resolve; in that case componentId is replaced by the selected step's id.
                if (component == null)
                {
                    // we don't have editor information, try the designer.
                    component = designer.SelectedComponent;
                    componentId = designer.SelectedFlowStepId;
                }

                if (component == null)
                    throw new InvalidOperationException("No step information found.");

                // Reset the edit complete event. This can double-up if someone double clicks a component :/
                if (this.ContextProvider != null)
                {
                    // The earlier edit is ended as Cancelled and dropped before the new window is
                    // created.
                    this.ContextProvider.EditComplete(EditCompleteType.Cancelled);
                    this.ContextProvider = null;
                }

                // create a designer for the object.
                var editor = new ContextEditor();
                editor.EditorType = PropertyEditorType.Step;
                editor.ShowOkCancelButtons = true;              
                editor.DisplayObjectEditors = false;
                editor.UseSearch = true;
                // The mapping context is added only when a step id is known.
                if (!string.IsNullOrWhiteSpace(componentId))
                    editor.AddProvidedObject<IMappingContext>(new FlowMappingContext(designer, componentId));
                editor.WindowId = "flow designer.edit";

                var window = new SilverWindow(editor)
                {
                    CanResize = true,
                    Title = this.EditorInformation == null ? "Edit" : this.EditorInformation.Name
                };

                // The grid is bound to the step's own context builder.
                editor.SetContextBuilder(component.ContextBuilder);

                // when the window closes invoke that we finished editing.
                window.Closed += (s, a) => { this.OnCompleted(); designer.RefreshSelectedComponent(); };

                // show the window.
                window.Show();
            }
            catch (Exception e)
            {
                // Completion is also signalled on failure, so each Execute ends with a completion
                // call whether or not a window opened.
                SilverErrorPopup.ShowExeption("Error executing object editor", e);
                this.OnCompleted();
            }
        }
        #endregion
    }
}
