// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// ConfigurationStorageService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial interface IConfigurationStorageServiceContract
    {
        ElementRegistration GetByID(AbstractUserContext userContext, string id);
        DesignerFolderItem[] SearchDesignerItems(AbstractUserContext userContext, string searchText, string folderId, string[] tags, ElementType[] elementTypes, string subElementType);
        DesignerFolderItem GetDesignerItem(AbstractUserContext userContext, string id);
        byte[] GetThumbnail(AbstractUserContext userContext, string entityId);
        ElementRegistration[] SearchConfigurationsByQuery(AbstractUserContext userContext, BaseElementRegistrationFilter filter);
        string RegisterElementInfoContext(AbstractUserContext userContext, string folderId, ElementType elementType, string templateId, string behaviorType, string subElementType, string defaultName);
        ElementContextInfo GetElementInfoFromContext(AbstractUserContext userContext, string contextId);
        void UnRegisterElementInfoContext(AbstractUserContext userContext, string contextId);
        string CreateElementRegistrationFromContext(AbstractUserContext userContext, string contextId);
        DecisionsFramework.ServiceLayer.Services.Folder.Folder[] FindRootFoldersWithConfigurations(AbstractUserContext userContext, ElementType elementType);
        DecisionsFramework.ServiceLayer.Services.Folder.Folder[] FindSubFoldersWithConfigurations(AbstractUserContext userContext, string folderId, ElementType elementType);
        DecisionsFramework.ServiceLayer.Services.Folder.Folder[] FindRootFoldersWithConfigurationsByQuery(AbstractUserContext userContext, BaseElementRegistrationFilter filter);
        DecisionsFramework.ServiceLayer.Services.Folder.Folder[] FindSubFoldersWithConfigurationsByQuery(AbstractUserContext userContext, string folderId, BaseElementRegistrationFilter filter);
        ElementRegistration[] FindConfigurationsInFolderByQuery(AbstractUserContext userContext, string folderId, BaseElementRegistrationFilter filter);
        ElementForTree[] GetElementsForTree(AbstractUserContext userContext, string[] folderIds, bool includeFavorites, bool includeEmptyFolders, ElementType[] elementTypes, BaseElementRegistrationFilter filter);
        ElementForTree[] GetSubElementsForTree(AbstractUserContext userContext, string folderId, bool includeEmptyFolders, ElementType[] elementTypes, BaseElementRegistrationFilter filter);
    }

    public partial class ConfigurationStorageServiceClient : ServiceClientBase<IConfigurationStorageServiceContract>
    {
        public ElementRegistration GetByID(AbstractUserContext userContext, string id)
        {
            return Invoke("GetByID", s => s.GetByID(userContext, id));
        }

        public DesignerFolderItem[] SearchDesignerItems(AbstractUserContext userContext, string searchText, string folderId, string[] tags, ElementType[] elementTypes, string subElementType)
        {
            return Invoke("SearchDesignerItems", s => s.SearchDesignerItems(userContext, searchText, folderId, tags, elementTypes, subElementType));
        }

        public DesignerFolderItem GetDesignerItem(AbstractUserContext userContext, string id)
        {
            return Invoke("GetDesignerItem", s => s.GetDesignerItem(userContext, id));
        }

        public byte[] GetThumbnail(AbstractUserContext userContext, string entityId)
        {
            return Invoke("GetThumbnail", s => s.GetThumbnail(userContext, entityId));
        }

        public ElementRegistration[] SearchConfigurationsByQuery(AbstractUserContext userContext, BaseElementRegistrationFilter filter)
        {
            return Invoke("SearchConfigurationsByQuery", s => s.SearchConfigurationsByQuery(userContext, filter));
        }

        public string RegisterElementInfoContext(AbstractUserContext userContext, string folderId, ElementType elementType, string templateId, string behaviorType, string subElementType, string defaultName)
        {
            return Invoke("RegisterElementInfoContext", s => s.RegisterElementInfoContext(userContext, folderId, elementType, templateId, behaviorType, subElementType, defaultName));
        }

        public ElementContextInfo GetElementInfoFromContext(AbstractUserContext userContext, string contextId)
        {
            return Invoke("GetElementInfoFromContext", s => s.GetElementInfoFromContext(userContext, contextId));
        }

        public void UnRegisterElementInfoContext(AbstractUserContext userContext, string contextId)
        {
            Invoke("UnRegisterElementInfoContext", s => s.UnRegisterElementInfoContext(userContext, contextId));
        }

        public string CreateElementRegistrationFromContext(AbstractUserContext userContext, string contextId)
        {
            return Invoke("CreateElementRegistrationFromContext", s => s.CreateElementRegistrationFromContext(userContext, contextId));
        }

        public DecisionsFramework.ServiceLayer.Services.Folder.Folder[] FindRootFoldersWithConfigurations(AbstractUserContext userContext, ElementType elementType)
        {
            return Invoke("FindRootFoldersWithConfigurations", s => s.FindRootFoldersWithConfigurations(userContext, elementType));
        }

        public DecisionsFramework.ServiceLayer.Services.Folder.Folder[] FindSubFoldersWithConfigurations(AbstractUserContext userContext, string folderId, ElementType elementType)
        {
            return Invoke("FindSubFoldersWithConfigurations", s => s.FindSubFoldersWithConfigurations(userContext, folderId, elementType));
        }

        public DecisionsFramework.ServiceLayer.Services.Folder.Folder[] FindRootFoldersWithConfigurationsByQuery(AbstractUserContext userContext, BaseElementRegistrationFilter filter)
        {
            return Invoke("FindRootFoldersWithConfigurationsByQuery", s => s.FindRootFoldersWithConfigurationsByQuery(userContext, filter));
        }

        public DecisionsFramework.ServiceLayer.Services.Folder.Folder[] FindSubFoldersWithConfigurationsByQuery(AbstractUserContext userContext, string folderId, BaseElementRegistrationFilter filter)
        {
            return Invoke("FindSubFoldersWithConfigurationsByQuery", s => s.FindSubFoldersWithConfigurationsByQuery(userContext, folderId, filter));
        }

        public ElementRegistration[] FindConfigurationsInFolderByQuery(AbstractUserContext userContext, string folderId, BaseElementRegistrationFilter filter)
        {
            return Invoke("FindConfigurationsInFolderByQuery", s => s.FindConfigurationsInFolderByQuery(userContext, folderId, filter));
        }

        public ElementForTree[] GetElementsForTree(AbstractUserContext userContext, string[] folderIds, bool includeFavorites, bool includeEmptyFolders, ElementType[] elementTypes, BaseElementRegistrationFilter filter)
        {
            return Invoke("GetElementsForTree", s => s.GetElementsForTree(userContext, folderIds, includeFavorites, includeEmptyFolders, elementTypes, filter));
        }

        public ElementForTree[] GetSubElementsForTree(AbstractUserContext userContext, string folderId, bool includeEmptyFolders, ElementType[] elementTypes, BaseElementRegistrationFilter filter)
        {
            return Invoke("GetSubElementsForTree", s => s.GetSubElementsForTree(userContext, folderId, includeEmptyFolders, elementTypes, filter));
        }
    }
}
