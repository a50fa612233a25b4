// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// CommonActionService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    public partial interface ICommonActionServiceContract
    {
        string TryLease(AbstractUserContext userContext, string actionUniqueName);
        void BreakLease(AbstractUserContext userContext, string actionUniqueName);
        ActionHeader[] GetActionHeadersForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string entityTypeName, string entityId);
        FolderForTree GetFolderForTreeByID(AbstractUserContext userContext, string folderId);
        FolderForTree[] FindRootFoldersForTreeWithConfigForUser(AbstractUserContext userContext, ElementType[] elementTypes);
        FolderForTree[] FindSubFoldersForTreeWithConfigForUser(AbstractUserContext userContext, string folderId, ElementType[] elementTypes);
        FolderForTree[] GetRootFoldersForTree(AbstractUserContext userContext);
        EntityHeaderData[] GetAllEntities(AbstractUserContext userContext, string folderId);
        ActionHeader[] GetGlobalActionHeaders(AbstractUserContext userContext, EntityActionType[] actionTypes);
        Group GetByGroupName(string groupName);
        ElementRegistration[] SearchConfigurations(AbstractUserContext userContext, string searchText, ElementType[] elementTypes);
        EntityHeaderData[] SearchEntities(AbstractUserContext userContext, string searchText, EntityTypeInfo[] types, bool includeSubFolders, bool onlyMine, string[] createdBy, string[] modifiedBy, bool includeDeleted, bool includeHidden, string[] states, string[] extensionTypes, string[] tags, string folderId, FolderSearchType folderSearchType);
        EntitySearchReturn GetElementRegistrationEntitiesForFolder(AbstractUserContext userContext, string folderId, EntityTypeInfo[] types, ElementType[] elementTypes, int maxCount);
        EntitySearchReturn GetEntitiesForFolder(AbstractUserContext userContext, string folderId, EntityTypeInfo[] types, int maxCount);
    }

    public partial class CommonActionServiceClient : ServiceClientBase<ICommonActionServiceContract>
    {
        public string TryLease(AbstractUserContext userContext, string actionUniqueName)
        {
            return Invoke("TryLease", s => s.TryLease(userContext, actionUniqueName));
        }

        public void BreakLease(AbstractUserContext userContext, string actionUniqueName)
        {
            Invoke("BreakLease", s => s.BreakLease(userContext, actionUniqueName));
        }

        public ActionHeader[] GetActionHeadersForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string entityTypeName, string entityId)
        {
            return Invoke("GetActionHeadersForAnyEntity", s => s.GetActionHeadersForAnyEntity(userContext, actionTypes, entityTypeName, entityId));
        }

        public FolderForTree GetFolderForTreeByID(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetFolderForTreeByID", s => s.GetFolderForTreeByID(userContext, folderId));
        }

        public FolderForTree[] FindRootFoldersForTreeWithConfigForUser(AbstractUserContext userContext, ElementType[] elementTypes)
        {
            return Invoke("FindRootFoldersForTreeWithConfigForUser", s => s.FindRootFoldersForTreeWithConfigForUser(userContext, elementTypes));
        }

        public FolderForTree[] FindSubFoldersForTreeWithConfigForUser(AbstractUserContext userContext, string folderId, ElementType[] elementTypes)
        {
            return Invoke("FindSubFoldersForTreeWithConfigForUser", s => s.FindSubFoldersForTreeWithConfigForUser(userContext, folderId, elementTypes));
        }

        public FolderForTree[] GetRootFoldersForTree(AbstractUserContext userContext)
        {
            return Invoke("GetRootFoldersForTree", s => s.GetRootFoldersForTree(userContext));
        }

        public EntityHeaderData[] GetAllEntities(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetAllEntities", s => s.GetAllEntities(userContext, folderId));
        }

        public ActionHeader[] GetGlobalActionHeaders(AbstractUserContext userContext, EntityActionType[] actionTypes)
        {
            return Invoke("GetGlobalActionHeaders", s => s.GetGlobalActionHeaders(userContext, actionTypes));
        }

        public Group GetByGroupName(string groupName)
        {
            return Invoke("GetByGroupName", s => s.GetByGroupName(groupName));
        }

        public ElementRegistration[] SearchConfigurations(AbstractUserContext userContext, string searchText, ElementType[] elementTypes)
        {
            return Invoke("SearchConfigurations", s => s.SearchConfigurations(userContext, searchText, elementTypes));
        }

        public EntityHeaderData[] SearchEntities(AbstractUserContext userContext, string searchText, EntityTypeInfo[] types, bool includeSubFolders, bool onlyMine, string[] createdBy, string[] modifiedBy, bool includeDeleted, bool includeHidden, string[] states, string[] extensionTypes, string[] tags, string folderId, FolderSearchType folderSearchType)
        {
            return Invoke("SearchEntities", s => s.SearchEntities(userContext, searchText, types, includeSubFolders, onlyMine, createdBy, modifiedBy, includeDeleted, includeHidden, states, extensionTypes, tags, folderId, folderSearchType));
        }

        public EntitySearchReturn GetElementRegistrationEntitiesForFolder(AbstractUserContext userContext, string folderId, EntityTypeInfo[] types, ElementType[] elementTypes, int maxCount)
        {
            return Invoke("GetElementRegistrationEntitiesForFolder", s => s.GetElementRegistrationEntitiesForFolder(userContext, folderId, types, elementTypes, maxCount));
        }

        public EntitySearchReturn GetEntitiesForFolder(AbstractUserContext userContext, string folderId, EntityTypeInfo[] types, int maxCount)
        {
            return Invoke("GetEntitiesForFolder", s => s.GetEntitiesForFolder(userContext, folderId, types, maxCount));
        }
    }
}
