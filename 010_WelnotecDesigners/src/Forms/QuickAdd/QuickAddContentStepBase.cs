using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.MiniWizard;
using DecisionsFramework.ServiceLayer;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Core;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.QuickAdd
{
    public abstract class QuickAddContentStepBase : ContentStepBase
    {
        /// <summary>
        /// Advanced opens the advanced step to edit properties before adding; any other button adds
        /// the component at once and completes with that button.
        /// </summary>
        internal virtual void AddComponent(String button, FormQuickAddContext context, ISilverFormComponent component)
        {
            if (component == null) throw new ArgumentNullException("component");
            if (context == null) throw new ArgumentNullException("context");

            if (button == AdvancedButtonName)
            {
                InvokeMoveNext(new AdvancedStep(context, component));
            }
            else
            {
                context.AddComponentAction(component);
                InvokeCompleted(button);
            }
        }
    }
}
