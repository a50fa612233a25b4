using DecisionsFramework.SL;
using NorbeTix.UI.Core;

namespace NorbeTix.UI.LocalServices
{
	/// <summary>
	/// The local services of the running application (ISilverApplication), for code that has no
	/// reference to it. Every member is null (or false) when no silver application runs.
	/// </summary>
	public static class LocalServicesHelper
	{
		public static ISilverApplication SilverApplication
		{
			get { return SilverUtils.SilverApplication; }
		}

		private static T Get<T>(System.Func<ISilverApplication, T> service) where T : class
		{
			ISilverApplication app = SilverApplication;
			return app == null ? null : service(app);
		}

		public static IAccountService AccountService { get { return Get(a => a.AccountService); } }
		public static IPortalSettingsService PortalSettingsService { get { return Get(a => a.PortalSettingsService); } }
		public static IDesignerSettingsService DesignerSettingsService { get { return Get(a => a.DesignerSettingsService); } }
		public static IDesignerService DesignerService { get { return Get(a => a.DesignerService); } }
		public static INavigationService NavigationService { get { return Get(a => a.NavigationService); } }
		public static ICachingService CachingService { get { return Get(a => a.CachingService); } }
		public static IEditObjectService EditObjectService { get { return Get(a => a.EditObjectService); } }
		public static ILocalStorageService LocalStorageService { get { return Get(a => a.LocalStorageService); } }
		public static ILocalSettingsService LocalSettingsService { get { return Get(a => a.LocalSettingsService); } }
		public static ILocalPagesService LocalPagesService { get { return Get(a => a.LocalPagesService); } }
		public static IFormsCacheService FormsCacheService { get { return Get(a => a.FormsCacheService); } }
		public static ILocalTranslationService TranslationService { get { return Get(a => a.TranslationService); } }
		public static ILocalHintsService HintService { get { return Get(a => a.HintService); } }
		public static IThreadPool ThreadPool { get { return Get(a => a.ThreadPool); } }
		public static IThreadPool ReportingThreadPool { get { return Get(a => a.ReportingThreadPool); } }
		public static IThreadPool RemoteContextPool { get { return Get(a => a.RemoteContextPool); } }
		public static ApplicationManifestInfo ApplicationManifest { get { return Get(a => a.ApplicationManifest); } }

		/// <summary>
		/// Whether the application still runs in its page: it has started and is not shutting down
		/// (the log writers write to the isolated storage only then).
		/// </summary>
		public static bool IsApplicationConnected
		{
			get { return SilverApplication != null && !SilverUtils.IsApplicationShutingDown; }
		}
	}
}
