// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// FolderService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public interface IFolderServiceContract
    {
        BaseActionType GetActionByUniqueName(AbstractUserContext userContext, string actionUniqueName);
        BaseActionType[] SearchForActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string entityTypeName, string entityId, string[] searchTexts, ActionSearchType searchType);
        Folder GetByID(AbstractUserContext userContext, string folderId);
    }

    public class FolderServiceClient : ServiceClientBase<IFolderServiceContract>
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
    }
}
