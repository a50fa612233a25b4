using System;
using System.Windows;

namespace Welnotec.ActionHost
{
    /// <summary>
    /// The application class of the action host. SilverApplication starts it (settings, session,
    /// libraries) and then initializes the RunAction root with its background worker, which runs the
    /// action the host parameters name.
    /// </summary>
    public class App : Welnotec.Host.WelnotecApplication
    {
        protected override void CreateRootVisual(Action<UIElement> createRootVisualCallback)
        {
            createRootVisualCallback(new RunAction());
        }

        protected override void CreateHostedRootVisual(Action<UIElement> createRootVisualCallback)
        {
            this.CreateRootVisual(createRootVisualCallback);
        }
    }
}
