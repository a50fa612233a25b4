/*
 * Sends components that a quick-add item adds on to a wizard step's AddComponent, together with
 * the pressed button's name and the original context, instead of to the original context's action.
 */
namespace Welnotec.Designers.Forms.QuickAdd
{
    using NorbeTix.UI.Controls.MiniWizard;
    using NorbeTix.UI.Core.FormDesignerModel;
    using NorbeTix.UI.Forms;
    public class FormQuickAddContextWrapper : FormQuickAddContext
    {
        public FormQuickAddContextWrapper(FormQuickAddContext context, string button, QuickAddContentStepBase step)
            : base(context.SilverContext, null)
        {
            // The base is built with a null action, and this wrapper method is put in its place.
            base.AddComponentAction = AddComponentWrapper;
            this.step = step;
            this.wrappedContext = context;
            this.button = button;
        }

        private void AddComponentWrapper(ISilverFormComponent component)
        {
            this.step.AddComponent(this.button, this.wrappedContext, component);
        }

        private QuickAddContentStepBase step;
        private FormQuickAddContext wrappedContext;
        private string button;
    }
}
