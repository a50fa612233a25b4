/*
 * Quick-add entry that, when run, creates an instance of a fixed control type and passes it to the
 * context's add-component action.
 */
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Forms;
using System;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Designers.Forms.QuickAdd
{
    public class FormQuickAddItem : QuickAddSyncItemActionBase
    {
        public FormQuickAddItem(string label, Type controlType)
            : base(label)
        {
            this.controlType = controlType;
        }
        private Type controlType;
        /// <summary>
        /// Overrides method to provide behavior
        /// </summary>
        /// <param name="context"></param>
        public override void Execute(FormQuickAddContext context)
        {
            if (context != null &&
                context.AddComponentAction != null &&
                controlType != null)
            {
                // Activator.CreateInstance needs a public parameterless constructor. A type that
                // is not an ISilverFormComponent yields null from the cast, so nothing is added.
                ISilverFormComponent component = Activator.CreateInstance(controlType) as ISilverFormComponent;
                if (component != null)
                {
                    context.AddComponentAction(component);
                }
            }
        }
    }
}
