/*
 * Adds seven more clients used by the portal to SilverServices. They go through the same Client<T>
 * cache, so each is built on its first read and dropped along with all the others when Initialize
 * clears it.
 */
namespace NorbeTix.UI
{
	/// <summary>
	/// The service clients the portal's action handlers use (page, service catalog, import/export,
	/// installer, hosting instances, web pages, server instances), created on first use like the others.
	/// </summary>
	public static partial class SilverServices
	{
		/// <summary>
		/// A reference kept from before Initialize still points at the old client, while the
		/// property then builds and returns a new one. Read the property each time to get the
		/// current one.
		/// </summary>
		public static DecisionsFramework.Design.Page.PageServiceClient PageService { get { return Client<DecisionsFramework.Design.Page.PageServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.ServiceCatalog.ServiceCatalogServiceClient ServiceCatalogService { get { return Client<DecisionsFramework.ServiceLayer.Services.ServiceCatalog.ServiceCatalogServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.ImportExport.ImportExportServiceClient ImportExportService { get { return Client<DecisionsFramework.ServiceLayer.Services.ImportExport.ImportExportServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.ServiceManagement.InstallerServiceClient InstallerService { get { return Client<DecisionsFramework.ServiceLayer.Services.ServiceManagement.InstallerServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Hosting.InstanceServiceClient InstanceService { get { return Client<DecisionsFramework.ServiceLayer.Services.Hosting.InstanceServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Folder.WebPageServiceClient WebPageService { get { return Client<DecisionsFramework.ServiceLayer.Services.Folder.WebPageServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.ServerManagement.ServerInstanceServiceClient ServerInstanceService { get { return Client<DecisionsFramework.ServiceLayer.Services.ServerManagement.ServerInstanceServiceClient>(); } }
	}
}
