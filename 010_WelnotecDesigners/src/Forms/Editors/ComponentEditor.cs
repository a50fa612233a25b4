/*
 * Opens a property window for one form component. The component comes from the editor information
 * when that is a SilverFormEditorInformation, and otherwise from the designer's current selection.
 * Execute first cancels and drops any pending context provider. It then builds a ContextEditor
 * over a reflection-based context of the component, wraps it in a resizable window and shows it
 * without waiting. Completion is signalled only when the window closes, and at that point the form
 * designer's own context editor is refreshed.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Forms.Editors
{
    public sealed class ComponentEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        #region Functions

        public void Execute(ISilverContext context)
        {
            ISilverFormComponent value = null;
            IFormDesignerContext designer = context as IFormDesignerContext;

            // Explicit component information wins over the selection. With neither a component nor
            // a form designer context, the method returns without opening anything or calling
            // OnCompleted.
            if (this.EditorInformation is SilverFormEditorInformation)
                value = (this.EditorInformation as SilverFormEditorInformation).Component;
            else value = designer == null ? null : designer.SelectedComponent;
            if (value == null) return;

            if (this.ContextProvider != null)
            {
                this.ContextProvider.EditComplete(EditCompleteType.Cancelled);
                this.ContextProvider = null;
            }

            ContextEditor editor = new ContextEditor();
            editor.ShowOkCancelButtons = true;
            editor.EditorType = DecisionsFramework.ServiceLayer.Actions.Common.PropertyEditorType.AllProperties;
            editor.DisplayObjectEditors = false;
            editor.UseSearch = true;
            editor.WindowId = "form designer.edit";

            SilverWindow window = new SilverWindow(editor)
                                {
                                    CanResize = true,
                                    Title = (this.EditorInformation == null ? "Edit" : this.EditorInformation.Name),
                                };

            editor.SetContextBuilder(new KnownContextBuilder(new DecisionsFramework.Design.Properties.ReflectionContextProvider(value)));
            window.Closed += (s,a) =>
                {
                    this.OnCompleted();
                    if (designer != null)
                        designer.RefreshContextEditor();
                };
            window.Show();
        }

        #endregion
    }
}
