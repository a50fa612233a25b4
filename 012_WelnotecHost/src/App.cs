using System;
using System.Net;
using System.ServiceModel;
using System.Windows;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using Welnotec.Core;
using Welnotec.Host.LocalServices;
using Welnotec.Host.Views;

namespace Welnotec.Host
{
    /// <summary>
    /// The portal's application class, the one the package manifest names. SilverApplication
    /// starts it (settings, session, libraries); this class hands it the portal's local services
    /// and its root: the Page with the Frontend, or a single hosted element.
    /// </summary>
    public class App : SilverApplication
    {
        public App()
        {
            this.ApplicationName = "Welnotec";
            this.RunInPortal = true;
            this.AccountService = LocalServices.AccountService.Instance;
            this.NavigationService = LocalServices.NavigationService.Instance;
            this.CachingService = LocalServices.CachingService.Instance;
            this.PortalSettingsService = LocalServices.PortalSettingsService.Instance;

            // Started with the application and stopped on exit (settings and storage are written
            // back there).
            this.ApplicationLifetimeObjects.Add(ApplicationThreadPool.Instance);
            this.ApplicationLifetimeObjects.Add(LocalServices.LocalSettingsService.Instance);
            this.ApplicationLifetimeObjects.Add(LocalServices.LocalStorageService.Instance);
        }

        /// <summary>
        /// The controller of the portal's main window; null in a hosted plug-in.
        /// </summary>
        public IFrontendController FrontendController { get; private set; }

        public override IDesignerService DesignerService
        {
            get { return LocalServices.DesignerService.Instance; }
        }

        public override IEditObjectService EditObjectService
        {
            get { return LocalServices.EditObjectService.Instance; }
        }

        public override ILocalStorageService LocalStorageService
        {
            get { return LocalServices.LocalStorageService.Instance; }
        }

        public override ILocalSettingsService LocalSettingsService
        {
            get { return LocalServices.LocalSettingsService.Instance; }
        }

        public override ILocalPagesService LocalPagesService
        {
            get { return LocalServices.LocalPagesService.Instance; }
        }

        public override IFormsCacheService FormsCacheService
        {
            get { return LocalServices.FormsCacheService.Instance; }
        }

        public override ILocalTranslationService TranslationService
        {
            get { return LocalServices.TranslationService.Instance; }
        }

        public override ILocalHintsService HintService
        {
            get { return LocalServices.HintsService.Instance; }
        }

        public override IThreadPool ThreadPool
        {
            get { return ApplicationThreadPool.Instance.ThreadPool; }
        }

        public override IThreadPool ReportingThreadPool
        {
            get { return ApplicationThreadPool.Instance.ReportingThreadPool; }
        }

        public override IThreadPool RemoteContextPool
        {
            get { return ApplicationThreadPool.Instance.RemoteContextPool; }
        }

        public override IThreadPool GetNamedPool(string poolName)
        {
            return ApplicationThreadPool.Instance.GetNamedPool(poolName);
        }

        /// <summary>
        /// The full portal: the Page, which builds the Frontend when SilverApplication initializes it
        /// as the root's context.
        /// </summary>
        protected override void CreateRootVisual(Action<UIElement> createRootVisualCallback)
        {
            Page page = new Page();
            this.FrontendController = new FrontendController(page);
            // A restart (impersonation) initializes the same page again for the new user.
            RestartManager.SilverContext = page;
            createRootVisualCallback(page);
        }

        /// <summary>
        /// A plug-in hosted in another page shows one element, of the kind named by the host's
        /// elementType parameter, with the host parameters as its parameters.
        /// </summary>
        protected override void CreateHostedRootVisual(Action<UIElement> createRootVisualCallback)
        {
            string elementType = SilverUtils.GetHostParameter("elementType", string.Empty);
            createRootVisualCallback(new CustomHostContent(elementType, this.InitParameters));
        }

        protected override void OnApplicationInitialized()
        {
            this.PortalInitializationCompleted = true;
        }

        private DisconnectedLayer disconnectedLayer;

        /// <summary>
        /// A failed call to the server means the connection is lost: the disconnected view shows
        /// and retries it. Any other error is shown in the unhandled-error view.
        /// </summary>
        protected override void OnApplicationUnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is CommunicationException || e.ExceptionObject is WebException)
            {
                e.Handled = true;
                this.IsSHMAvailable = false;
                if (this.disconnectedLayer == null || !this.disconnectedLayer.IsShown)
                {
                    this.disconnectedLayer = new DisconnectedLayer { Content = new DisconnectedView() };
                    this.disconnectedLayer.Show();
                }
            }
            else
                SilverUnhandledErrorView.Handle(e);
        }

        /// <summary>
        /// The first call that gets through again (the client events poll) closes the
        /// disconnected view.
        /// </summary>
        protected override void OnSHMAvailableChanged()
        {
            if (this.IsSHMAvailable && this.disconnectedLayer != null)
                SilverDispatcher.Send(() =>
                {
                    if (this.disconnectedLayer.IsShown)
                        this.disconnectedLayer.Close();
                });
        }
    }
}
