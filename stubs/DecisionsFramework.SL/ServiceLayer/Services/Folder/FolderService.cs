// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// FolderService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial interface IFolderServiceContract
    {
        BaseActionType GetActionByUniqueName(AbstractUserContext userContext, string actionUniqueName);
        BaseActionType[] SearchForActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string entityTypeName, string entityId, string[] searchTexts, ActionSearchType searchType);
        Folder GetByID(AbstractUserContext userContext, string folderId);
        string GetSystemFolderID(AbstractUserContext userContext, SystemFolder systemFolder);
        FavoriteReturn[] GetMyFavoriteEntities(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filters);
        FolderForTree GetFolderForTreeById(AbstractUserContext userContext, string folderId);
        EntityHeaderData GetEntityByID(AbstractUserContext userContext, string entityId);
        FolderForTree[] GetRootFoldersWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filters);
        FolderForTree[] GetSubFoldersWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string[] filters);
        EntityHeaderData[] GetEntitiesWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string[] filters);
        EntityHeaderData[] SearchEntitiesWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string searchText, string[] filters);
        bool FilterEntity(AbstractUserContext userContext, string entityId, string[] filters);
        FolderForTree[] GetSubFoldersForTree(AbstractUserContext userContext, string folderId);
        EntityHeaderData[] GetAllEntities(AbstractUserContext userContext, string folderId);
        BaseActionType[] GetActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string entityTypeName, string entityId);
        EntityDescriptionAndActions GetDescriptionAndActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string entityTypeName, string entityId);
        GroupAction[] GetGroupActionsForEntities(AbstractUserContext userContext, EntityActionType[] actionTypes, EntityTypeAndId[] entities);
        Folder[] SearchSubFolders(AbstractUserContext userContext, string folderName, string rootFolderId, QueryMatchType matchType);
        Folder[] Search(AbstractUserContext userContext, string folderName, QueryMatchType matchType);
        Folder GetFolderByPath(AbstractUserContext userContext, string fullPath);
        Folder[] GetRootFolders(AbstractUserContext userContext);
        Folder[] GetSubFolders(AbstractUserContext userContext, string folderId);
    }

    public partial class FolderServiceClient : ServiceClientBase<IFolderServiceContract>
    {
        public BaseActionType GetActionByUniqueName(AbstractUserContext userContext, string actionUniqueName)
        {
            return Invoke("GetActionByUniqueName", s => s.GetActionByUniqueName(userContext, actionUniqueName));
        }

        public BaseActionType[] SearchForActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string entityTypeName, string entityId, string[] searchTexts, ActionSearchType searchType)
        {
            return Invoke("SearchForActionsForAnyEntity", s => s.SearchForActionsForAnyEntity(userContext, actionTypes, entityTypeName, entityId, searchTexts, searchType));
        }

        public Folder GetByID(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetByID", s => s.GetByID(userContext, folderId));
        }

        public string GetSystemFolderID(AbstractUserContext userContext, SystemFolder systemFolder)
        {
            return Invoke("GetSystemFolderID", s => s.GetSystemFolderID(userContext, systemFolder));
        }

        public FavoriteReturn[] GetMyFavoriteEntities(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filters)
        {
            return Invoke("GetMyFavoriteEntities", s => s.GetMyFavoriteEntities(userContext, types, filters));
        }

        public FolderForTree GetFolderForTreeById(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetFolderForTreeById", s => s.GetFolderForTreeById(userContext, folderId));
        }

        public EntityHeaderData GetEntityByID(AbstractUserContext userContext, string entityId)
        {
            return Invoke("GetEntityByID", s => s.GetEntityByID(userContext, entityId));
        }

        public FolderForTree[] GetRootFoldersWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filters)
        {
            return Invoke("GetRootFoldersWithFilters", s => s.GetRootFoldersWithFilters(userContext, types, filters));
        }

        public FolderForTree[] GetSubFoldersWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string[] filters)
        {
            return Invoke("GetSubFoldersWithFilters", s => s.GetSubFoldersWithFilters(userContext, types, folderId, filters));
        }

        public EntityHeaderData[] GetEntitiesWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string[] filters)
        {
            return Invoke("GetEntitiesWithFilters", s => s.GetEntitiesWithFilters(userContext, types, folderId, filters));
        }

        public EntityHeaderData[] SearchEntitiesWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string searchText, string[] filters)
        {
            return Invoke("SearchEntitiesWithFilters", s => s.SearchEntitiesWithFilters(userContext, types, folderId, searchText, filters));
        }

        public bool FilterEntity(AbstractUserContext userContext, string entityId, string[] filters)
        {
            return Invoke("FilterEntity", s => s.FilterEntity(userContext, entityId, filters));
        }

        public FolderForTree[] GetSubFoldersForTree(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetSubFoldersForTree", s => s.GetSubFoldersForTree(userContext, folderId));
        }

        public EntityHeaderData[] GetAllEntities(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetAllEntities", s => s.GetAllEntities(userContext, folderId));
        }

        public BaseActionType[] GetActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string entityTypeName, string entityId)
        {
            return Invoke("GetActionsForAnyEntity", s => s.GetActionsForAnyEntity(userContext, actionTypes, entityTypeName, entityId));
        }

        public EntityDescriptionAndActions GetDescriptionAndActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string entityTypeName, string entityId)
        {
            return Invoke("GetDescriptionAndActionsForAnyEntity", s => s.GetDescriptionAndActionsForAnyEntity(userContext, actionTypes, entityTypeName, entityId));
        }

        public GroupAction[] GetGroupActionsForEntities(AbstractUserContext userContext, EntityActionType[] actionTypes, EntityTypeAndId[] entities)
        {
            return Invoke("GetGroupActionsForEntities", s => s.GetGroupActionsForEntities(userContext, actionTypes, entities));
        }

        public Folder[] SearchSubFolders(AbstractUserContext userContext, string folderName, string rootFolderId, QueryMatchType matchType)
        {
            return Invoke("SearchSubFolders", s => s.SearchSubFolders(userContext, folderName, rootFolderId, matchType));
        }

        public Folder[] Search(AbstractUserContext userContext, string folderName, QueryMatchType matchType)
        {
            return Invoke("Search", s => s.Search(userContext, folderName, matchType));
        }

        public Folder GetFolderByPath(AbstractUserContext userContext, string fullPath)
        {
            return Invoke("GetFolderByPath", s => s.GetFolderByPath(userContext, fullPath));
        }

        public Folder[] GetRootFolders(AbstractUserContext userContext)
        {
            return Invoke("GetRootFolders", s => s.GetRootFolders(userContext));
        }

        public Folder[] GetSubFolders(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetSubFolders", s => s.GetSubFolders(userContext, folderId));
        }
    }
}
