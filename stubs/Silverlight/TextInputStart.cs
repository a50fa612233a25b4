// Stand-in for Silverlight's UIElement.TextInputStart event (raised when text input begins, before the text is
// entered). WPF has no such event; it stands here as a C# 14 extension property whose handlers are attached to
// WPF's PreviewTextInput, which WPF raises at the same moment.
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace System.Windows
{
    public static class TextInputStartEvent
    {
        private sealed class Holder
        {
            public TextCompositionEventHandler Handler;
        }

        private static readonly ConditionalWeakTable<UIElement, Holder> holders = new ConditionalWeakTable<UIElement, Holder>();

        extension(UIElement element)
        {
            public TextCompositionEventHandler TextInputStart
            {
                get
                {
                    Holder holder;
                    return holders.TryGetValue(element, out holder) ? holder.Handler : null;
                }
                set
                {
                    Holder holder = holders.GetOrCreateValue(element);
                    if (holder.Handler != null)
                        element.PreviewTextInput -= holder.Handler;
                    holder.Handler = value;
                    if (value != null)
                        element.PreviewTextInput += value;
                }
            }
        }
    }
}
