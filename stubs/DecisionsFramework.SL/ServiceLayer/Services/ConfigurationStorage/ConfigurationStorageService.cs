// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// ConfigurationStorageService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public interface IConfigurationStorageServiceContract
    {
        ElementRegistration GetByID(AbstractUserContext userContext, string id);
        DesignerFolderItem[] SearchDesignerItems(AbstractUserContext userContext, string searchText, string folderId, string[] tags, ElementType[] elementTypes, string subElementType);
        DesignerFolderItem GetDesignerItem(AbstractUserContext userContext, string id);
        byte[] GetThumbnail(AbstractUserContext userContext, string entityId);
        ElementRegistration[] SearchConfigurationsByQuery(AbstractUserContext userContext, BaseElementRegistrationFilter filter);
        string RegisterElementInfoContext(AbstractUserContext userContext, string folderId, ElementType elementType, string templateId, string behaviorType, string subElementType);
        ElementContextInfo GetElementInfoFromContext(AbstractUserContext userContext, string contextId);
        void UnRegisterElementInfoContext(AbstractUserContext userContext, string contextId);
    }

    public class ConfigurationStorageServiceClient : ServiceClientBase<IConfigurationStorageServiceContract>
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

        public string RegisterElementInfoContext(AbstractUserContext userContext, string folderId, ElementType elementType, string templateId, string behaviorType, string subElementType)
        {
            return Invoke("RegisterElementInfoContext", s => s.RegisterElementInfoContext(userContext, folderId, elementType, templateId, behaviorType, subElementType));
        }

        public ElementContextInfo GetElementInfoFromContext(AbstractUserContext userContext, string contextId)
        {
            return Invoke("GetElementInfoFromContext", s => s.GetElementInfoFromContext(userContext, contextId));
        }

        public void UnRegisterElementInfoContext(AbstractUserContext userContext, string contextId)
        {
            Invoke("UnRegisterElementInfoContext", s => s.UnRegisterElementInfoContext(userContext, contextId));
        }
    }
}
