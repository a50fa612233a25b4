using System;
using System.Windows;

namespace Welnotec.PropertyEditorHost
{
    /// <summary>
    /// The application class of the property editor host. SilverApplication starts it (settings, session,
    /// libraries) and then initializes the Page root with its background worker, which opens the context
    /// the host parameters name (entityId or contextId) in its context editor.
    /// </summary>
    public class App : Welnotec.Host.WelnotecApplication
    {
        protected override void CreateRootVisual(Action<UIElement> createRootVisualCallback)
        {
            createRootVisualCallback(new Page());
        }

        protected override void CreateHostedRootVisual(Action<UIElement> createRootVisualCallback)
        {
            this.CreateRootVisual(createRootVisualCallback);
        }
    }
}
