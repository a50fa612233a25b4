/*
 * The application-wide access point for the portal: host start-up parameters, named services,
 * thread pools, system and manifest information, and portal-level operations such as locking,
 * logout and sizing. Through its base interfaces it also acts as an assembly resolver and a thread
 * pool provider. Callers read services from its properties rather than creating them.
 */
using System.Collections.Generic;
using System.Windows;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Utilities;

namespace NorbeTix.UI.Core
{
	public interface ISilverApplication : IAssemblyResolver, IThreadPoolProvider
	{
		/// <summary>
		/// Name-to-value parameters supplied by the host at start-up.
		/// </summary>
		IDictionary<string, string> InitParameters { get; }

		string ElementRegistrationIdKey { get; }

		string FolderIdKey { get; }

		string ApplicationName { get; }

		IDesignerService DesignerService { get; }

		IPortalSettingsService PortalSettingsService { get; }

		IDesignerSettingsService DesignerSettingsService { get; }

		IAccountService AccountService { get; }

		INavigationService NavigationService { get; }

		ICachingService CachingService { get; }

		/// <summary>
		/// Reporting work has its own pool, separate from RemoteContextPool, so that one kind of
		/// work does not share threads with the other.
		/// </summary>
		IThreadPool ReportingThreadPool { get; }

		IThreadPool RemoteContextPool { get; }

		IEditObjectService EditObjectService { get; }

		ILocalStorageService LocalStorageService { get; }

		ILocalSettingsService LocalSettingsService { get; }

		ILocalPagesService LocalPagesService { get; }

		IFormsCacheService FormsCacheService { get; }

		bool RunInPortal { get; }

		/// <summary>
		/// True for a plug-in hosted in another page (the isHosted host parameter), which reloads
		/// its page's URL instead of restarting the portal.
		/// </summary>
		bool IsHosted { get; }

		ILocalTranslationService TranslationService { get; }

		ILocalHintsService HintService { get; }

		bool UseIsolatedStorage { get; }

		SystemInformation SystemInformation { get; }

		/// <summary>
		/// Settable, unlike most members here, so its availability can be set after the application
		/// starts.
		/// </summary>
		bool IsSHMAvailable { get; set; }

		bool IsShutingDown { get; }

		ApplicationManifestInfo ApplicationManifest { get; }

		/// <summary>
		/// Sets the minimum width and height of the surface; useZoomFactor says whether the zoom
		/// factor applies to them.
		/// </summary>
		void UpdateSurfaceConstraints(double minWidth, double minHeight, bool useZoomFactor);

		void LockPortal();

		void Logout();

		/// <summary>
		/// Returns the rectangle of the application's content area.
		/// </summary>
		Rect GetApplicationContentRect();
	}
}
