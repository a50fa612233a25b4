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
            // The portal's (012) local services: startup reads the settings, caches the libraries
            // in the storage and sets the session's actions through the account service.
            this.AccountService = Welnotec.Host.LocalServices.AccountService.Instance;
            this.ApplicationLifetimeObjects.Add(Welnotec.Host.LocalServices.LocalSettingsService.Instance);
            this.ApplicationLifetimeObjects.Add(Welnotec.Host.LocalServices.LocalStorageService.Instance);
        }

        public override NorbeTix.UI.LocalServices.ILocalStorageService LocalStorageService
        {
            get { return Welnotec.Host.LocalServices.LocalStorageService.Instance; }
        }

        public override NorbeTix.UI.LocalServices.ILocalSettingsService LocalSettingsService
        {
            get { return Welnotec.Host.LocalServices.LocalSettingsService.Instance; }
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
