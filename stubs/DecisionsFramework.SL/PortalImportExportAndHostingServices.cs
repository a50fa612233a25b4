// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): further types and service
// operations that part 012's action handlers and views use (import/export, page, service catalog, hosting
// instance, installer, web page, twitter and OAuth services, search, notifications). Data classes hold their
// values; each operation reaches the implementation registered with ServiceClientFactory (no server here).
using System;
using System.Collections.Generic;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Actions
{
    /// <summary>An action the server hands to a client-side dialog (no data of its own).</summary>
    public partial class SilverlightAction : BaseActionType
    {
    }
}

namespace DecisionsFramework.ServiceLayer.Utilities
{
    /// <summary>One entity an export would write, as listed for the user to choose from.</summary>
    public partial class ExportObjectInfo
    {
        public string EntityName { get; set; }
        public string EntityID { get; set; }
        public string ShortTypeName { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string ModifiedBy { get; set; }
        public string ModuleName { get; set; }
        public string IncludedByEntityName { get; set; }
        public string IncludedByEntityID { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ImportExport
{
    /// <summary>Whether an export takes the entity's sub-entities along, or lets the user select them.</summary>
    public enum ExportSubEntitiesOptions
    {
        Include,
        Exclude,
        Select
    }

    /// <summary>Where imported entities go.</summary>
    public enum ImportOptions
    {
        CreateFolders,
        ImportToSingleFolder,
        ImportWithoutParentToRoot
    }

    public enum ImportResults
    {
        Success,
        UploadCompleted,
        NoImportNecessary
    }

    public partial class ImportResult
    {
        public ImportResults Result { get; set; }
        public string[] Errors { get; set; }
    }

    public partial interface IImportExportServiceContract
    {
        ExportObjectInfo[] GetExportEntityObjectInfo(AbstractUserContext userContext, string entityId, bool changedEntitiesOnly);
        ExportObjectInfo[] GetExportEntitiesObjectInfo(AbstractUserContext userContext, string[] entityIds, bool changedEntitiesOnly);
        FileData ExportEntity(AbstractUserContext userContext, string entityId, bool includeChildren, string moduleName, bool requireApproval, bool changedEntitiesOnly);
        string ExportEntityToServer(AbstractUserContext userContext, string entityId, bool includeChildren, string moduleName, bool requireApproval, bool changedEntitiesOnly);
        string ExportEntitiesToServer(AbstractUserContext userContext, string[] entityIds, bool includeChildren, string moduleName, bool requireApproval, bool changedEntitiesOnly);
        global::DecisionsFramework.ServiceLayer.Services.FileReference.FileReference ExportEntitiesAndGetFileReference(AbstractUserContext userContext, string[] entityIds, bool includeChildren, string moduleName, bool requireApproval, bool changedEntitiesOnly);
        ImportResult Import(AbstractUserContext userContext, FileData[] files, string folderId, ImportOptions options);
    }

    public partial class ImportExportServiceClient : ServiceClientBase<IImportExportServiceContract>
    {
        public ExportObjectInfo[] GetExportEntityObjectInfo(AbstractUserContext userContext, string entityId, bool changedEntitiesOnly)
        {
            return Invoke("GetExportEntityObjectInfo", s => s.GetExportEntityObjectInfo(userContext, entityId, changedEntitiesOnly));
        }

        public ExportObjectInfo[] GetExportEntitiesObjectInfo(AbstractUserContext userContext, string[] entityIds, bool changedEntitiesOnly)
        {
            return Invoke("GetExportEntitiesObjectInfo", s => s.GetExportEntitiesObjectInfo(userContext, entityIds, changedEntitiesOnly));
        }

        public FileData ExportEntity(AbstractUserContext userContext, string entityId, bool includeChildren, string moduleName, bool requireApproval, bool changedEntitiesOnly)
        {
            return Invoke("ExportEntity", s => s.ExportEntity(userContext, entityId, includeChildren, moduleName, requireApproval, changedEntitiesOnly));
        }

        public string ExportEntityToServer(AbstractUserContext userContext, string entityId, bool includeChildren, string moduleName, bool requireApproval, bool changedEntitiesOnly)
        {
            return Invoke("ExportEntityToServer", s => s.ExportEntityToServer(userContext, entityId, includeChildren, moduleName, requireApproval, changedEntitiesOnly));
        }

        public string ExportEntitiesToServer(AbstractUserContext userContext, string[] entityIds, bool includeChildren, string moduleName, bool requireApproval, bool changedEntitiesOnly)
        {
            return Invoke("ExportEntitiesToServer", s => s.ExportEntitiesToServer(userContext, entityIds, includeChildren, moduleName, requireApproval, changedEntitiesOnly));
        }

        public global::DecisionsFramework.ServiceLayer.Services.FileReference.FileReference ExportEntitiesAndGetFileReference(AbstractUserContext userContext, string[] entityIds, bool includeChildren, string moduleName, bool requireApproval, bool changedEntitiesOnly)
        {
            return Invoke("ExportEntitiesAndGetFileReference", s => s.ExportEntitiesAndGetFileReference(userContext, entityIds, includeChildren, moduleName, requireApproval, changedEntitiesOnly));
        }

        public ImportResult Import(AbstractUserContext userContext, FileData[] files, string folderId, ImportOptions options)
        {
            return Invoke("Import", s => s.Import(userContext, files, folderId, options));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    public partial class PortalSettings
    {
        public global::DecisionsFramework.ServiceLayer.Services.ImportExport.ExportSubEntitiesOptions DefaultExportSubEntitiesOption { get; set; }
    }

    /// <summary>The installation's settings as the portal reads them (the address the portal is reached at).</summary>
    public partial class DecisionsSettingInfo
    {
        public string PortalBaseURL { get; set; }
    }

    public partial interface IPortalSettingsServiceContract
    {
        DecisionsSettingInfo GetDecisionsSettingInfo(AbstractUserContext userContext);
    }

    public partial class PortalSettingsServiceClient
    {
        public DecisionsSettingInfo GetDecisionsSettingInfo(AbstractUserContext userContext)
        {
            return Invoke("GetDecisionsSettingInfo", s => s.GetDecisionsSettingInfo(userContext));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Notifications
{
    public partial class NotificationMessage
    {
        /// <summary>Entities the message is about; the client offers their actions with the message.</summary>
        public global::DecisionsFramework.Design.Report.EntityReportAction[] ActionEntities { get; set; }
    }

    public partial interface INotificationServiceContract
    {
        void SendNotificationToServerAdmin(AbstractUserContext userContext, NotificationMessage message);
    }

    public partial class NotificationServiceClient
    {
        public void SendNotificationToServerAdmin(AbstractUserContext userContext, NotificationMessage message)
        {
            Invoke("SendNotificationToServerAdmin", s => s.SendNotificationToServerAdmin(userContext, message));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Document
{
    /// <summary>What the installation knows of a file extension.</summary>
    public partial class DocumentType
    {
        public string Extension { get; set; }
        public bool OpenInInternalViewer { get; set; }
    }

    public partial interface IDocumentService
    {
        DocumentType GetDocumentTypeByExtension(AbstractUserContext userContext, string extension);
    }

    public partial class DocumentServiceClient
    {
        public DocumentType GetDocumentTypeByExtension(AbstractUserContext userContext, string extension)
        {
            return Invoke("GetDocumentTypeByExtension", s => s.GetDocumentTypeByExtension(userContext, extension));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.DatabaseIntegration
{
    /// <summary>A database connection defined in the installation.</summary>
    public partial class DatabaseDefinition
    {
        public string Id { get; set; }
        public string EntityName { get; set; }
    }

    public partial interface IDatabaseServiceContract
    {
        DatabaseDefinition GetByID(AbstractUserContext userContext, string id);
    }

    public partial class DatabaseServiceClient
    {
        public DatabaseDefinition GetByID(AbstractUserContext userContext, string id)
        {
            return Invoke("GetByID", s => s.GetByID(userContext, id));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.Actions
{
    public partial class DeleteDatabaseAction : BaseActionType
    {
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    /// <summary>Asks for a text and opens the REST address built from RestBaseUri and that text.</summary>
    public partial class CallRestApi : global::DecisionsFramework.ServiceLayer.Actions.Common.GetStringAction
    {
        public string RestBaseUri { get; set; }
    }

    /// <summary>A folder view page that shows a web page, as stored.</summary>
    public partial class WebPageReference
    {
        public string Url { get; set; }
        public string EntityName { get; set; }
        public string EntityFolderID { get; set; }
    }

    public partial interface IWebPageServiceContract
    {
        void Save(AbstractUserContext userContext, WebPageReference webPage);
    }

    public partial class WebPageServiceClient : ServiceClientBase<IWebPageServiceContract>
    {
        public void Save(AbstractUserContext userContext, WebPageReference webPage)
        {
            Invoke("Save", s => s.Save(userContext, webPage));
        }
    }

    public partial interface IFolderServiceContract
    {
        EntityHeaderData[] SearchEntities(AbstractUserContext userContext, string searchText, EntityTypeInfo[] types, bool includeFolders, bool includeDescription, DateTime? createdAfter, DateTime? createdBefore, bool onlyMine, bool onlyFavorites, string createdBy, string modifiedBy, DateTime? modifiedAfter, DateTime? modifiedBefore, global::DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.FolderSearchType? searchType);
        PlatformEntityData[] SearchPlatformEntity(AbstractUserContext userContext, string searchText, EntityTypeInfo[] types, bool includeFolders, bool includeDescription, DateTime? createdAfter, DateTime? createdBefore, bool onlyMine, bool onlyFavorites, string createdBy, string modifiedBy, DateTime? modifiedAfter, DateTime? modifiedBefore, global::DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.FolderSearchType? searchType, int limit);
    }

    public partial class FolderServiceClient
    {
        public EntityHeaderData[] SearchEntities(AbstractUserContext userContext, string searchText, EntityTypeInfo[] types, bool includeFolders, bool includeDescription, DateTime? createdAfter, DateTime? createdBefore, bool onlyMine, bool onlyFavorites, string createdBy, string modifiedBy, DateTime? modifiedAfter, DateTime? modifiedBefore, global::DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.FolderSearchType? searchType)
        {
            return Invoke("SearchEntities", s => s.SearchEntities(userContext, searchText, types, includeFolders, includeDescription, createdAfter, createdBefore, onlyMine, onlyFavorites, createdBy, modifiedBy, modifiedAfter, modifiedBefore, searchType));
        }

        public PlatformEntityData[] SearchPlatformEntity(AbstractUserContext userContext, string searchText, EntityTypeInfo[] types, bool includeFolders, bool includeDescription, DateTime? createdAfter, DateTime? createdBefore, bool onlyMine, bool onlyFavorites, string createdBy, string modifiedBy, DateTime? modifiedAfter, DateTime? modifiedBefore, global::DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.FolderSearchType? searchType, int limit)
        {
            return Invoke("SearchPlatformEntity", s => s.SearchPlatformEntity(userContext, searchText, types, includeFolders, includeDescription, createdAfter, createdBefore, onlyMine, onlyFavorites, createdBy, modifiedBy, modifiedAfter, modifiedBefore, searchType, limit));
        }
    }

    public partial class FolderChangedMessage
    {
        public FolderChangedMessage()
        {
        }

        public FolderChangedMessage(string folderId)
        {
            FolderId = folderId;
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    public partial interface ICommonActionServiceContract
    {
        FileData ProcessDownloadFileMultipleAction(AbstractUserContext userContext, string actionUniqueName, EntityAction[] entities);
    }

    public partial class CommonActionServiceClient
    {
        public FileData ProcessDownloadFileMultipleAction(AbstractUserContext userContext, string actionUniqueName, EntityAction[] entities)
        {
            return Invoke("ProcessDownloadFileMultipleAction", s => s.ProcessDownloadFileMultipleAction(userContext, actionUniqueName, entities));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ServiceCatalog
{
    public partial interface IServiceCatalogServiceContract
    {
        EntityHeaderData[] GetHeadersForCatalogItems(AbstractUserContext userContext, string folderId);
        global::DecisionsFramework.ServiceLayer.Services.Folder.FolderForTree[] GetCatalogsWithItemsForTree(AbstractUserContext userContext);
        string CreateFlowServiceCatalogItem(AbstractUserContext userContext, string folderId, string flowId);
        ServiceCatalogItem GetByID(AbstractUserContext userContext, string id);
        void Save(AbstractUserContext userContext, ServiceCatalogItem item);
    }

    public partial class ServiceCatalogServiceClient : ServiceClientBase<IServiceCatalogServiceContract>
    {
        public EntityHeaderData[] GetHeadersForCatalogItems(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetHeadersForCatalogItems", s => s.GetHeadersForCatalogItems(userContext, folderId));
        }

        public global::DecisionsFramework.ServiceLayer.Services.Folder.FolderForTree[] GetCatalogsWithItemsForTree(AbstractUserContext userContext)
        {
            return Invoke("GetCatalogsWithItemsForTree", s => s.GetCatalogsWithItemsForTree(userContext));
        }

        public string CreateFlowServiceCatalogItem(AbstractUserContext userContext, string folderId, string flowId)
        {
            return Invoke("CreateFlowServiceCatalogItem", s => s.CreateFlowServiceCatalogItem(userContext, folderId, flowId));
        }

        public ServiceCatalogItem GetByID(AbstractUserContext userContext, string id)
        {
            return Invoke("GetByID", s => s.GetByID(userContext, id));
        }

        public void Save(AbstractUserContext userContext, ServiceCatalogItem item)
        {
            Invoke("Save", s => s.Save(userContext, item));
        }
    }
}

namespace DecisionsFramework.Design.Page
{
    /// <summary>Server-side editing contexts of a page being created or shown, named by their context id.</summary>
    public partial interface IPageServiceContract
    {
        string RegisterPageContextInfo(AbstractUserContext userContext, string folderId, bool isPublicPage);
        void UnRegisterPageContextInfo(AbstractUserContext userContext, string contextId);
        string CreatePageFromContext(AbstractUserContext userContext, string contextId);
        string RegisterDisplayPageContextInfo(AbstractUserContext userContext, string folderId);
        void DisplayExisitingPageFromContext(AbstractUserContext userContext, string contextId);
        void UnRegisterDisplayPageContextInfo(AbstractUserContext userContext, string contextId);
    }

    public partial class PageServiceClient : ServiceClientBase<IPageServiceContract>
    {
        public string RegisterPageContextInfo(AbstractUserContext userContext, string folderId, bool isPublicPage)
        {
            return Invoke("RegisterPageContextInfo", s => s.RegisterPageContextInfo(userContext, folderId, isPublicPage));
        }

        public void UnRegisterPageContextInfo(AbstractUserContext userContext, string contextId)
        {
            Invoke("UnRegisterPageContextInfo", s => s.UnRegisterPageContextInfo(userContext, contextId));
        }

        public string CreatePageFromContext(AbstractUserContext userContext, string contextId)
        {
            return Invoke("CreatePageFromContext", s => s.CreatePageFromContext(userContext, contextId));
        }

        public string RegisterDisplayPageContextInfo(AbstractUserContext userContext, string folderId)
        {
            return Invoke("RegisterDisplayPageContextInfo", s => s.RegisterDisplayPageContextInfo(userContext, folderId));
        }

        public void DisplayExisitingPageFromContext(AbstractUserContext userContext, string contextId)
        {
            Invoke("DisplayExisitingPageFromContext", s => s.DisplayExisitingPageFromContext(userContext, contextId));
        }

        public void UnRegisterDisplayPageContextInfo(AbstractUserContext userContext, string contextId)
        {
            Invoke("UnRegisterDisplayPageContextInfo", s => s.UnRegisterDisplayPageContextInfo(userContext, contextId));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Hosting
{
    public partial interface IInstanceServiceContract
    {
        EntityHeaderData[] GetContractAccounts(AbstractUserContext userContext, string folderId);
    }

    public partial class InstanceServiceClient : ServiceClientBase<IInstanceServiceContract>
    {
        public EntityHeaderData[] GetContractAccounts(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetContractAccounts", s => s.GetContractAccounts(userContext, folderId));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ServiceManagement
{
    public partial interface IInstallerServiceContract
    {
        void InstallService(AbstractUserContext userContext, string serviceName, string serviceDescription, InstallType installType, FileData file);
        void UninstallService(AbstractUserContext userContext, InstallType installType, string entityId);
    }

    public partial class InstallerServiceClient : ServiceClientBase<IInstallerServiceContract>
    {
        public void InstallService(AbstractUserContext userContext, string serviceName, string serviceDescription, InstallType installType, FileData file)
        {
            Invoke("InstallService", s => s.InstallService(userContext, serviceName, serviceDescription, installType, file));
        }

        public void UninstallService(AbstractUserContext userContext, InstallType installType, string entityId)
        {
            Invoke("UninstallService", s => s.UninstallService(userContext, installType, entityId));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Twitter
{
    /// <summary>A started OAuth authorization: the signed address the user confirms the access at.</summary>
    public partial class OAuthRequest
    {
        public Uri SignedUri { get; set; }
        public string Token { get; set; }
        public string TokenSecret { get; set; }
    }

    /// <summary>Asks the user to authorize the installation's Twitter access.</summary>
    public partial class OAuthAction : BaseActionType
    {
    }

    public partial interface ITwitterServiceContract
    {
        OAuthRequest StartAuthorizationRequest();
        void CompleteAuthorizationSetup(OAuthRequest request, string verifier);
        void Tweet(string message);
    }

    public partial class TwitterServiceClient : ServiceClientBase<ITwitterServiceContract>
    {
        public OAuthRequest StartAuthorizationRequest()
        {
            return Invoke("StartAuthorizationRequest", s => s.StartAuthorizationRequest());
        }

        public void CompleteAuthorizationSetup(OAuthRequest request, string verifier)
        {
            Invoke("CompleteAuthorizationSetup", s => s.CompleteAuthorizationSetup(request, verifier));
        }

        public void Tweet(string message)
        {
            Invoke("Tweet", s => s.Tweet(message));
        }
    }
}

namespace Decisions.OAuth
{
    /// <summary>An OAuth provider the installation knows.</summary>
    public partial class OAuthProvider
    {
        public string Id { get; set; }
        public string EntityName { get; set; }
    }

    /// <summary>Asks the user for a new OAuth token of one of the providers.</summary>
    public partial class CreateOAuthTokenAction : BaseActionType
    {
    }

    public partial interface IOAuthTokenService
    {
        OAuthProvider[] GetAllProviders();
    }

    public partial class OAuthTokenServiceClient
    {
        public OAuthProvider[] GetAllProviders()
        {
            return Invoke("GetAllProviders", s => s.GetAllProviders());
        }
    }
}

namespace DecisionsFramework.SL
{
    public partial class IsolatedFileInfo
    {
        public IsolatedFileInfo(string name, long length, DateTimeOffset lastWriteTime)
        {
            Name = name;
            Length = length;
            LastWriteTime = lastWriteTime;
        }

        public string Name { get; private set; }
        public long Length { get; private set; }
        public DateTimeOffset LastWriteTime { get; private set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial class ViewPageData
    {
        /// <summary>The narrowest content area (in pixels) the page is meant for; 0 suits any width.</summary>
        public double MinContentWidth { get; set; }
    }
}

namespace DecisionsFramework.Design.Hints
{
    public static class HintUtilities
    {
        /// <summary>
        /// The hints worth showing of a found set: those with a text, one per hint id (the first
        /// found), in the order found.
        /// </summary>
        public static IEnumerable<AbstractHintData> GetHintsToShow(IEnumerable<AbstractHintData> hints)
        {
            HashSet<string> seen = new HashSet<string>();
            foreach (AbstractHintData hint in hints ?? new AbstractHintData[0])
            {
                if (hint == null || string.IsNullOrEmpty(hint.Hint)) continue;
                if (hint.HintID != null && !seen.Add(hint.HintID)) continue;
                yield return hint;
            }
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    public partial class PortalSettings
    {
        /// <summary>The folder page shown in a popup at start-up while the user has start-up assignments (null: none).</summary>
        public PopUpFolderPage StartupPopUpPage { get; set; }
    }
}
