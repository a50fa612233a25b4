using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Workers;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Portal;
using Welnotec.Core;
using Welnotec.Host.LocalServices;

namespace Welnotec.Host
{
    /// <summary>
    /// What the portal (App) and the small hosts (action host, property editor host, theme tester)
    /// share on SilverApplication: the portal's local services. Startup reads the settings, caches
    /// the libraries in the storage and sets the session's actions through the account service; the
    /// action handlers, designers and editors the hosts show reach the others (designers and their
    /// settings, portal settings, navigation, caches, hints, thread pools) through LocalServicesHelper.
    /// </summary>
    public abstract class WelnotecApplication : SilverApplication
    {
        protected WelnotecApplication()
        {
            this.ApplicationName = "Welnotec";
            this.AccountService = LocalServices.AccountService.Instance;
            // The storage starts before the settings, which are read from it (and stops after them).
            this.ApplicationLifetimeObjects.Add(LocalServices.LocalStorageService.Instance);
            this.ApplicationLifetimeObjects.Add(LocalServices.LocalSettingsService.Instance);
            this.ApplicationLifetimeObjects.Add(ApplicationThreadPool.Instance);
            this.ApplicationLifetimeObjects.Add(PortalStateCheck.Instance);
            this.CachingService = LocalServices.CachingService.Instance;
            this.NavigationService = LocalServices.NavigationService.Instance;
            this.PortalSettingsService = LocalServices.PortalSettingsService.Instance;
            this.DesignerSettingsService = LocalServices.DesignerSettingsService.Instance;
        }

        public override IDesignerService DesignerService
        {
            get { return LocalServices.DesignerService.Instance; }
        }

        public override IEditObjectService EditObjectService
        {
            get { return LocalServices.EditObjectService.Instance; }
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

        public override ILocalStorageService LocalStorageService
        {
            get { return LocalServices.LocalStorageService.Instance; }
        }

        public override ILocalSettingsService LocalSettingsService
        {
            get { return LocalServices.LocalSettingsService.Instance; }
        }

        /// <summary>
        /// Loads the user's portal set-up, which the portal and designer settings are read from. ActionHelper
        /// sends a finished action's message on its actions bus and broadcasts it to the other
        /// sessions under its event id; here that event id is mapped to the same bus, so the actions
        /// bus listeners also hear of actions finished in other sessions.
        /// </summary>
        protected override void InitializeFurther(IBackgroundWorker worker)
        {
            this.UserPortalSetupInfo = new PortalSettingsServiceClient().GetPortalSetupInfo(SilverServices.Context);
            LocalServices.PortalSettingsService.Instance.Load(this.UserPortalSetupInfo);
            LocalServices.AccountService.Instance.InitializeService(this.UserPortalSetupInfo);
            ClientEventsHandler.Register(ActionHelper.ACTIONS_EVENT_ID, ActionHelper.ACTIONS_NOTIFICATION_BUS);
            base.InitializeFurther(worker);
        }

        protected override void OnApplicationInitialized()
        {
            this.PortalInitializationCompleted = true;
        }
    }
}
