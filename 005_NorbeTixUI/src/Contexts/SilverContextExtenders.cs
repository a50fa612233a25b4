/*
 * Extension form of SilverContextHelper.GetContext, callable directly on any UIElement.
 */
using System.Windows;

namespace NorbeTix.UI.Contexts
{
    public static class SilverContextExtenders
    {
        public static ISilverContext GetContext(this UIElement element)
        {
            return SilverContextHelper.GetContext(element);
        }
    }
}
