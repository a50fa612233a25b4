using System;
using System.Windows;

namespace Welnotec.ThemeTester
{
    /// <summary>
    /// The application class of the theme tester. SilverApplication starts it (settings, session,
    /// libraries) and then initializes the ThemedUI root with its background worker, which shows the
    /// themed controls for the user the host parameters name.
    /// </summary>
    public class App : Welnotec.Host.WelnotecApplication
    {
        protected override void CreateRootVisual(Action<UIElement> createRootVisualCallback)
        {
            createRootVisualCallback(new ThemedUI());
        }

        protected override void CreateHostedRootVisual(Action<UIElement> createRootVisualCallback)
        {
            this.CreateRootVisual(createRootVisualCallback);
        }
    }
}
