/*
 * Quick-add entry that, when run, calls a supplied function with a parameter fixed at construction
 * and passes the returned component to the context's add-component action.
 */
using System;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Designers.Forms.QuickAdd
{
    public class PageAddKnownItem<T> : QuickAddSyncItemActionBase
    {
        public PageAddKnownItem(string label, Func<T,ISilverFormComponent> componentGetter, T param)
            : base(label)
        {
            // A null getter is rejected here, at construction.
            if (componentGetter == null)
                throw new ArgumentNullException(nameof(componentGetter));
            this.componentGetter = componentGetter;
            this.param = param;
        }
        private Func<T, ISilverFormComponent> componentGetter;
        private T param;
        /// <summary>
        /// Overrides method to provide behavior
        /// </summary>
        /// <param name="context"></param>
        public override void Execute(FormQuickAddContext context)
        {
            if (componentGetter != null &&
                context != null &&
                context.AddComponentAction != null)
            {
                // The getter runs on each Execute with the same stored parameter; a null result
                // adds nothing.
                ISilverFormComponent component = componentGetter(param);
                if (component != null)
                {
                    context.AddComponentAction(component);
                }
            }
        }
    }
}
