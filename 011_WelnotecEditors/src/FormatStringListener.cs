using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

namespace Welnotec.Editors
{
    /// <summary>
    /// The attached property the format editors bind to their control's FormatString: its change
    /// callback runs the write-back of the control's editor. It is registered once (a name is
    /// registered once per owner type) and finds the editor through the control.
    /// </summary>
    internal static class FormatStringListener
    {
        private static readonly ConditionalWeakTable<DependencyObject, Action> writeBacks = new ConditionalWeakTable<DependencyObject, Action>();
        private static readonly DependencyProperty listener = DependencyProperty.RegisterAttached("ListenAttachedFormatString", typeof(string), typeof(FormatStringListener),
            new PropertyMetadata((d, args) =>
            {
                Action writeBack;
                if (writeBacks.TryGetValue(d, out writeBack))
                    writeBack();
            }));

        internal static void Listen(FrameworkElement control, Binding formatString, Action writeBack)
        {
            writeBacks.Add(control, writeBack);
            control.SetBinding(listener, formatString);
        }
    }
}
