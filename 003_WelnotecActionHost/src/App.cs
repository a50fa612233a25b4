using System;
using System.Windows;
using Welnotec.Core;

namespace Welnotec.ActionHost
{
    /// <summary>
    /// The application class of the action host. SilverApplication starts it (settings, session,
    /// libraries) and then initializes the RunAction root with its background worker, which runs the
    /// action the host parameters name.
    /// </summary>
    public class App : SilverApplication
    {
        public App()
        {
            this.ApplicationName = "Welnotec";
        }

        protected override void CreateRootVisual(Action<UIElement> createRootVisualCallback)
        {
            createRootVisualCallback(new RunAction());
        }

        protected override void CreateHostedRootVisual(Action<UIElement> createRootVisualCallback)
        {
            this.CreateRootVisual(createRootVisualCallback);
        }

        protected override void OnApplicationInitialized()
        {
            this.PortalInitializationCompleted = true;
        }
    }
}
