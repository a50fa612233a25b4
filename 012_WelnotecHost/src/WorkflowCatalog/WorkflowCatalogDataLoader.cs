/*
 * Loads service catalog data for the workflow catalog picker from ServiceCatalogService. The
 * portal setting RootWorkflowCatalogItems names a default catalog whose items are fetched directly
 * as root items. That catalog is also left out of the visible catalog folders, while the other
 * catalogs with items are shown as folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.ServiceCatalog;
using NorbeTix.UI.LocalServices;
using static NorbeTix.UI.SilverServices;
using SilverServices = NorbeTix.UI.SilverServices;
using Welnotec.Controls;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer.Services.LegacyContent;
namespace Welnotec.Host.WorkflowCatalog
{
    public class WorkflowCatalogDataLoader : EntityPickerDataLoader
    {
        /// <summary>
        /// Restricts the loader to ServiceCatalogItem entities, with no filter names.
        /// </summary>
        public WorkflowCatalogDataLoader(EntityPickerSettings settings)
            : base(new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = (typeof(ServiceCatalogItem).FullName) } }, null, settings)
        {

        }

        internal IEnumerable<EntityHeaderData> GetDefaultCatalogItems()
        {
            string defaultCatalog = GetDefaultCatalog();
            // A null or empty setting gives an empty sequence without calling the service.
            if (!String.IsNullOrEmpty(defaultCatalog))
                return FetchEntities(defaultCatalog);
            return new EntityHeaderData[] { };
        }

        private string GetDefaultCatalog()
        {
            return LocalServicesHelper.PortalSettingsService.PortalSettings.RootWorkflowCatalogItems;
        }

        public override EntityHeaderData[] FetchEntities(string folderId)
        {
            return SilverServices.ServiceCatalogService.GetHeadersForCatalogItems(SilverServices.Context, folderId);
        }

        internal IEnumerable<FolderForTree> GetVisibleWorkflowCatalogs()
        {
            var catalogs = SilverServices.ServiceCatalogService.GetCatalogsWithItemsForTree(SilverServices.Context);
            // For example, with catalogs A and B and default A, only B is returned; with no
            // default set, both are returned.
            if (catalogs.Count() > 0 && !String.IsNullOrEmpty(GetDefaultCatalog()))
            {
                catalogs = catalogs.Where(f => f.FolderID != GetDefaultCatalog()).ToArray();
            }
            return catalogs;
        }

        internal bool IsVisibleWorkflowCatalog(string folderId)
        {
            // Re-reads the catalog list from the service on each call.
            return GetVisibleWorkflowCatalogs().Any(f => f.FolderID == folderId);
        }

        /// <summary>
        /// Unlike the visible list, this also counts the default catalog, so a default catalog with
        /// items makes the result false.
        /// </summary>
        internal static bool IsEmpty()
        {
            var catalogs = SilverServices.ServiceCatalogService.GetCatalogsWithItemsForTree(SilverServices.Context);
            return DecisionsFramework.Utilities.ArrayUtilities.IsEmpty(catalogs);
        }

    }
}
