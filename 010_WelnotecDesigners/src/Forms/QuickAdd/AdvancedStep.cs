/*
 * Quick-add wizard step that shows a property editor for a new component before it is added. The
 * constructor sets up a ContextEditor over the component's properties. When the step runs inside a
 * FormDesigner, it also gives the component the designer's surface. Submit commits the editor's
 * edits, adds the component through the context, and completes the wizard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Designers.Forms.QuickAdd
{
    public class AdvancedStep : QuickAddContentStepBase
    {
        private FormQuickAddContext context = null;
        private ContextEditor editor = null;
        private ISilverFormComponent component = null;

        public AdvancedStep(FormQuickAddContext context, ISilverFormComponent component)
        {
            if (component == null) throw new ArgumentNullException("component");
            if (context == null) throw new ArgumentNullException("context");

            this.context = context;
            this.component = component;

            this.editor = new ContextEditor()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                ShowOkCancelButtons = false,
                DisplayObjectEditors = false,
            };

            // Only a FormDesigner context gives the component a surface and the editor the form.
            // Other contexts edit the component without either.
            if (this.context.SilverContext is FormDesigner)
            {
                component.Surface = ((FormDesigner)this.context.SilverContext).Surface;
                editor.AddProvidedObject<ISilverForm>((FormDesigner)this.context.SilverContext);
            }

            this.Content = editor;

            // Properties are found by reflection over the component instance, so the editor writes
            // to the same object that Submit adds.
            editor.SetContextBuilder(new KnownContextBuilder(new ReflectionContextProvider(component)));

            // The step is valid from the start and is the final step, so the user can finish at
            // once with no further steps.
            this.IsValid = true;
            this.HasAdvancedButton = false;
            this.HasNextStep = false;
        }

        public override void Submit(string button)
        {
            // Edits are committed before the add, so values still being typed reach the component.
            editor.EndEdit(true);
            context.AddComponentAction(this.component);
            InvokeCompleted(button);
        }
    }
}
