// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): service operations that part 012's
// handlers and views call (folder, configuration storage, account, hints, common actions, print export, database
// integration). Each operation reaches the implementation registered with ServiceClientFactory (no server here).

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial interface IFolderServiceContract
    {
        void AddFolderToFavorites(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID);
        bool EnsureFolderName(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, string answer, bool isRootFolder);
        bool FolderInFavorites(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID);
        string GetDescriptionForAnyEntity(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityClassName, string entityId);
        global::DecisionsFramework.ServiceLayer.Services.Folder.Folder GetFolderByPathIfHaveAccess(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderPath);
        global::DecisionsFramework.ServiceLayer.Services.Folder.Folder[] GetFoldersByBehaviorType(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string selectedFolderId, string folderBehaviorTypeName);
        global::DecisionsFramework.ServiceLayer.Services.Folder.SubFolderData[] GetFoldersByPath(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string textToSearch);
        global::DecisionsFramework.ServiceLayer.Services.Folder.FolderViewData GetFolderViewData(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, global::DecisionsFramework.ServiceLayer.Actions.EntityActionType[] actionTypes);
        global::DecisionsFramework.ServiceLayer.Actions.BaseActionType[] GetGlobalActions(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityActionType[] actionTypes);
        string GetMyDefaultFolderID(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext);
        global::DecisionsFramework.ServiceLayer.Services.Folder.FolderForTree[] GetMyFavoritesForTree(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext);
        global::DecisionsFramework.ServiceLayer.Services.Folder.FolderForTree[] GetMyRecentFoldersForTree(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext);
        void RemoveFolderFromFavorites(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID);
    }

    public partial class FolderServiceClient
    {
        public void AddFolderToFavorites(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID)
        {
            Invoke("AddFolderToFavorites", s => s.AddFolderToFavorites(userContext, entityID));
        }

        public bool EnsureFolderName(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, string answer, bool isRootFolder)
        {
            return Invoke("EnsureFolderName", s => s.EnsureFolderName(userContext, entityID, answer, isRootFolder));
        }

        public bool FolderInFavorites(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID)
        {
            return Invoke("FolderInFavorites", s => s.FolderInFavorites(userContext, entityID));
        }

        public string GetDescriptionForAnyEntity(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityClassName, string entityId)
        {
            return Invoke("GetDescriptionForAnyEntity", s => s.GetDescriptionForAnyEntity(userContext, entityClassName, entityId));
        }

        public global::DecisionsFramework.ServiceLayer.Services.Folder.Folder GetFolderByPathIfHaveAccess(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderPath)
        {
            return Invoke("GetFolderByPathIfHaveAccess", s => s.GetFolderByPathIfHaveAccess(userContext, folderPath));
        }

        public global::DecisionsFramework.ServiceLayer.Services.Folder.Folder[] GetFoldersByBehaviorType(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string selectedFolderId, string folderBehaviorTypeName)
        {
            return Invoke("GetFoldersByBehaviorType", s => s.GetFoldersByBehaviorType(userContext, selectedFolderId, folderBehaviorTypeName));
        }

        public global::DecisionsFramework.ServiceLayer.Services.Folder.SubFolderData[] GetFoldersByPath(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string textToSearch)
        {
            return Invoke("GetFoldersByPath", s => s.GetFoldersByPath(userContext, textToSearch));
        }

        public global::DecisionsFramework.ServiceLayer.Services.Folder.FolderViewData GetFolderViewData(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, global::DecisionsFramework.ServiceLayer.Actions.EntityActionType[] actionTypes)
        {
            return Invoke("GetFolderViewData", s => s.GetFolderViewData(userContext, folderId, actionTypes));
        }

        public global::DecisionsFramework.ServiceLayer.Actions.BaseActionType[] GetGlobalActions(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityActionType[] actionTypes)
        {
            return Invoke("GetGlobalActions", s => s.GetGlobalActions(userContext, actionTypes));
        }

        public string GetMyDefaultFolderID(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext)
        {
            return Invoke("GetMyDefaultFolderID", s => s.GetMyDefaultFolderID(userContext));
        }

        public global::DecisionsFramework.ServiceLayer.Services.Folder.FolderForTree[] GetMyFavoritesForTree(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext)
        {
            return Invoke("GetMyFavoritesForTree", s => s.GetMyFavoritesForTree(userContext));
        }

        public global::DecisionsFramework.ServiceLayer.Services.Folder.FolderForTree[] GetMyRecentFoldersForTree(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext)
        {
            return Invoke("GetMyRecentFoldersForTree", s => s.GetMyRecentFoldersForTree(userContext));
        }

        public void RemoveFolderFromFavorites(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID)
        {
            Invoke("RemoveFolderFromFavorites", s => s.RemoveFolderFromFavorites(userContext, entityID));
        }


    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial interface IConfigurationStorageServiceContract
    {
        string CreateFlow(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string subFolderId, string elementName);
        string CreateFlowFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId);
        void RemoveUserCustomPage(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string elementId);
        void SaveWithConfigurationData(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementRegistration elementRegister, byte[] dataForm);
        void SetConfigurationData(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string registrationId, byte[] configurationData);
        void StoreUserCustomPage(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string elementId, byte[] buffer);
    }

    public partial class ConfigurationStorageServiceClient
    {
        public string CreateFlow(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string subFolderId, string elementName)
        {
            return Invoke("CreateFlow", s => s.CreateFlow(userContext, subFolderId, elementName));
        }

        public string CreateFlowFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateFlowFromTemplate", s => s.CreateFlowFromTemplate(userContext, folderId, name, templateId));
        }

        public void RemoveUserCustomPage(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string elementId)
        {
            Invoke("RemoveUserCustomPage", s => s.RemoveUserCustomPage(userContext, elementId));
        }

        public void SaveWithConfigurationData(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementRegistration elementRegister, byte[] dataForm)
        {
            Invoke("SaveWithConfigurationData", s => s.SaveWithConfigurationData(userContext, elementRegister, dataForm));
        }

        public void SetConfigurationData(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string registrationId, byte[] configurationData)
        {
            Invoke("SetConfigurationData", s => s.SetConfigurationData(userContext, registrationId, configurationData));
        }

        public void StoreUserCustomPage(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string elementId, byte[] buffer)
        {
            Invoke("StoreUserCustomPage", s => s.StoreUserCustomPage(userContext, elementId, buffer));
        }
    }

}

namespace DecisionsFramework.ServiceLayer.Services.Accounts
{
    public partial interface IAccountServiceContract
    {
        void AddAccountToGroups(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string accountID, string[] groupIds);
        global::DecisionsFramework.ServiceLayer.Utilities.SessionUserContext LoginUser(global::DecisionsFramework.ServiceLayer.Utilities.SessionUserContext sessionContext);
        void RemoveAccountFromGroup(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string accountID, string currentGroupID);
        void SetSessionActionsType(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityActionType[] actionTypes);
    }

    public partial class AccountServiceClient
    {
        public void AddAccountToGroups(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string accountID, string[] groupIds)
        {
            Invoke("AddAccountToGroups", s => s.AddAccountToGroups(userContext, accountID, groupIds));
        }

        public global::DecisionsFramework.ServiceLayer.Utilities.SessionUserContext LoginUser(global::DecisionsFramework.ServiceLayer.Utilities.SessionUserContext sessionContext)
        {
            return Invoke("LoginUser", s => s.LoginUser(sessionContext));
        }

        public void RemoveAccountFromGroup(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string accountID, string currentGroupID)
        {
            Invoke("RemoveAccountFromGroup", s => s.RemoveAccountFromGroup(userContext, accountID, currentGroupID));
        }

        public void SetSessionActionsType(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityActionType[] actionTypes)
        {
            Invoke("SetSessionActionsType", s => s.SetSessionActionsType(userContext, actionTypes));
        }
    }

}

namespace DecisionsFramework.Design.Hints
{
    public partial interface IHintsServiceContract
    {
        void HideAllHints(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext);
        void HideHint(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string hintId);
    }

    public partial class HintsServiceClient
    {
        public void HideAllHints(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext)
        {
            Invoke("HideAllHints", s => s.HideAllHints(userContext));
        }

        public void HideHint(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string hintId)
        {
            Invoke("HideHint", s => s.HideHint(userContext, hintId));
        }
    }

}


namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    public partial interface ICommonActionServiceContract
    {
        void DeleteEntityAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        void DeleteMultiEntityAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions);
        global::DecisionsFramework.Data.DataTypes.FileData FetchFileActionFile(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        global::DecisionsFramework.Data.DataTypes.FileData FetchTitleDescriptionAndFileActionFile(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        global::DecisionsFramework.Design.Report.Service.Comunication.ResultData GetEntityBrowseData(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        void MultiPickAccounts(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Services.Accounts.Account[] accounts);
        void MultiPickEntity(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Actions.Common.FolderEntityData data);
        void MultiPickFolder(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string id);
        void MultiPickFolderByBehaviorType(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string selectedFolderId);
        void MultiPickGroups(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Services.Accounts.Group[] grp);
        void MultiReorderItems(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Services.ServiceCatalog.ReorderItemKeyValuePair[] reorderedItems);
        void PickAccounts(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, global::DecisionsFramework.ServiceLayer.Services.Accounts.Account[] accounts);
        void PickEntity(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, global::DecisionsFramework.ServiceLayer.Actions.Common.FolderEntityData data);
        void PickFolder(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string id);
        void PickFolderByBehaviorType(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string selectedFolderId);
        void PickGroups(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, global::DecisionsFramework.ServiceLayer.Services.Accounts.Group[] grp);
        void ProcessApproveAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string notes);
        void ProcessBoolAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, bool answer);
        void ProcessConfirmAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        void ProcessConfirmGoToFolderAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        void ProcessDateTimeAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, global::System.DateTime answer);
        void ProcessDecimalAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, decimal answer);
        string ProcessDisplayMethodReturnAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        global::DecisionsFramework.Data.DataTypes.FileData ProcessDownloadFileAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        global::DecisionsFramework.ServiceLayer.Services.FileReference.FileReference ProcessDownloadFileActionForFileReference(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        void ProcessEditListAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string[] list);
        void ProcessFileAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, global::DecisionsFramework.Data.DataTypes.FileData f);
        void ProcessIntAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, int answer);
        void ProcessMakeMultiSelectionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string[] selectedValues);
        void ProcessMakeSelectionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string selectedValue);
        void ProcessMakeSelectionSearchAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string selectedValue);
        void ProcessMultiApproveAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string notes);
        void ProcessMultiBoolAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, bool answer);
        void ProcessMultiConfirmAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions);
        void ProcessMultiConfirmGoToFolderAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions);
        void ProcessMultiDateTimeAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::System.DateTime answer);
        void ProcessMultiDecimalAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, decimal answer);
        void ProcessMultiFileAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.Data.DataTypes.FileData f);
        void ProcessMultiIntAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, int answer);
        void ProcessMultiMakeMultiSelectionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string[] selectedValues);
        void ProcessMultiMakeSelectionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string selectedValue);
        void ProcessMultiMakeSelectionSearchAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string selectedValue);
        void ProcessMultiNullableDecimalAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, decimal? answer);
        void ProcessMultiRejectAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string notes);
        void ProcessMultiSendEmailAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Actions.Common.SimpleEmail data);
        void ProcessMultiSimpleAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions);
        void ProcessMultiTextAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string answer);
        void ProcessMultiTimespanAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::System.TimeSpan answer);
        void ProcessMultiTitleAndDescriptionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Actions.Common.TitleAndDescription data);
        void ProcessMultiTitleDescriptionAndFileAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Actions.Common.TitleDescriptionAndFile tdf);
        void ProcessNullableDecimalAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, decimal? answer);
        void ProcessRejectAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string notes);
        global::DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionStateInstruction ProcessRunFlowFromInstructionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        void ProcessSendEmailAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, global::DecisionsFramework.ServiceLayer.Actions.Common.SimpleEmail data);
        void ProcessSimpleAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        void ProcessTextAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string answer);
        void ProcessTimespanAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, global::System.TimeSpan answer);
        void ProcessTitleAndDescriptionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, global::DecisionsFramework.ServiceLayer.Actions.Common.TitleAndDescription data);
        void ProcessTitleDescriptionAndFileAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, global::DecisionsFramework.ServiceLayer.Actions.Common.TitleDescriptionAndFile tdf);
        string RegisterAddEntityActionContextID(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        string RegisterEditEntityActionContextID(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID);
        string RegisterEditObjectActionContextID(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName);
        string RegisterEditProviderActionContextID(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName);
        void ReorderItems(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, global::DecisionsFramework.ServiceLayer.Services.ServiceCatalog.ReorderItemKeyValuePair[] reorderedItems);
        global::DecisionsFramework.ServiceLayer.Actions.Common.ActionSelectionItem[] SearchMakeSelectionSearchActionItems(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string searchText);
        void SelectEntitiesAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string selectedEntityid);
        void SelectEntityAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string selectedEntityid);
        void SelectMultipleEntitiesAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string[] selectedEntityid);
        void SendPortalUrl(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, global::DecisionsFramework.ServiceLayer.Actions.Common.SimpleEmail data);
    }

    public partial class CommonActionServiceClient
    {
        public void DeleteEntityAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            Invoke("DeleteEntityAction", s => s.DeleteEntityAction(userContext, actionUniqueName, entityID));
        }

        public void DeleteMultiEntityAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions)
        {
            Invoke("DeleteMultiEntityAction", s => s.DeleteMultiEntityAction(userContext, entityActions));
        }

        public global::DecisionsFramework.Data.DataTypes.FileData FetchFileActionFile(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            return Invoke("FetchFileActionFile", s => s.FetchFileActionFile(userContext, actionUniqueName, entityID));
        }

        public global::DecisionsFramework.Data.DataTypes.FileData FetchTitleDescriptionAndFileActionFile(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            return Invoke("FetchTitleDescriptionAndFileActionFile", s => s.FetchTitleDescriptionAndFileActionFile(userContext, actionUniqueName, entityID));
        }

        public global::DecisionsFramework.Design.Report.Service.Comunication.ResultData GetEntityBrowseData(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            return Invoke("GetEntityBrowseData", s => s.GetEntityBrowseData(userContext, actionUniqueName, entityID));
        }

        public void MultiPickAccounts(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Services.Accounts.Account[] accounts)
        {
            Invoke("MultiPickAccounts", s => s.MultiPickAccounts(userContext, entityActions, accounts));
        }

        public void MultiPickEntity(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Actions.Common.FolderEntityData data)
        {
            Invoke("MultiPickEntity", s => s.MultiPickEntity(userContext, entityActions, data));
        }

        public void MultiPickFolder(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string id)
        {
            Invoke("MultiPickFolder", s => s.MultiPickFolder(userContext, entityActions, id));
        }

        public void MultiPickFolderByBehaviorType(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string selectedFolderId)
        {
            Invoke("MultiPickFolderByBehaviorType", s => s.MultiPickFolderByBehaviorType(userContext, entityActions, selectedFolderId));
        }

        public void MultiPickGroups(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Services.Accounts.Group[] grp)
        {
            Invoke("MultiPickGroups", s => s.MultiPickGroups(userContext, entityActions, grp));
        }

        public void MultiReorderItems(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Services.ServiceCatalog.ReorderItemKeyValuePair[] reorderedItems)
        {
            Invoke("MultiReorderItems", s => s.MultiReorderItems(userContext, entityActions, reorderedItems));
        }

        public void PickAccounts(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, global::DecisionsFramework.ServiceLayer.Services.Accounts.Account[] accounts)
        {
            Invoke("PickAccounts", s => s.PickAccounts(userContext, actionUniqueName, entityID, accounts));
        }

        public void PickEntity(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, global::DecisionsFramework.ServiceLayer.Actions.Common.FolderEntityData data)
        {
            Invoke("PickEntity", s => s.PickEntity(userContext, actionUniqueName, entityID, data));
        }

        public void PickFolder(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string id)
        {
            Invoke("PickFolder", s => s.PickFolder(userContext, actionUniqueName, entityID, id));
        }

        public void PickFolderByBehaviorType(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string selectedFolderId)
        {
            Invoke("PickFolderByBehaviorType", s => s.PickFolderByBehaviorType(userContext, actionUniqueName, entityID, selectedFolderId));
        }

        public void PickGroups(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, global::DecisionsFramework.ServiceLayer.Services.Accounts.Group[] grp)
        {
            Invoke("PickGroups", s => s.PickGroups(userContext, actionUniqueName, entityID, grp));
        }

        public void ProcessApproveAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string notes)
        {
            Invoke("ProcessApproveAction", s => s.ProcessApproveAction(userContext, actionUniqueName, entityID, notes));
        }

        public void ProcessBoolAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, bool answer)
        {
            Invoke("ProcessBoolAction", s => s.ProcessBoolAction(userContext, actionID, entityID, answer));
        }

        public void ProcessConfirmAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            Invoke("ProcessConfirmAction", s => s.ProcessConfirmAction(userContext, actionUniqueName, entityID));
        }

        public void ProcessConfirmGoToFolderAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            Invoke("ProcessConfirmGoToFolderAction", s => s.ProcessConfirmGoToFolderAction(userContext, actionUniqueName, entityID));
        }

        public void ProcessDateTimeAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, global::System.DateTime answer)
        {
            Invoke("ProcessDateTimeAction", s => s.ProcessDateTimeAction(userContext, actionID, entityID, answer));
        }

        public void ProcessDecimalAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, decimal answer)
        {
            Invoke("ProcessDecimalAction", s => s.ProcessDecimalAction(userContext, actionID, entityID, answer));
        }

        public string ProcessDisplayMethodReturnAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            return Invoke("ProcessDisplayMethodReturnAction", s => s.ProcessDisplayMethodReturnAction(userContext, actionUniqueName, entityID));
        }

        public global::DecisionsFramework.Data.DataTypes.FileData ProcessDownloadFileAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            return Invoke("ProcessDownloadFileAction", s => s.ProcessDownloadFileAction(userContext, actionUniqueName, entityID));
        }

        public global::DecisionsFramework.ServiceLayer.Services.FileReference.FileReference ProcessDownloadFileActionForFileReference(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            return Invoke("ProcessDownloadFileActionForFileReference", s => s.ProcessDownloadFileActionForFileReference(userContext, actionUniqueName, entityID));
        }

        public void ProcessEditListAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string[] list)
        {
            Invoke("ProcessEditListAction", s => s.ProcessEditListAction(userContext, actionUniqueName, entityID, list));
        }

        public void ProcessFileAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, global::DecisionsFramework.Data.DataTypes.FileData f)
        {
            Invoke("ProcessFileAction", s => s.ProcessFileAction(userContext, actionID, entityID, f));
        }

        public void ProcessIntAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, int answer)
        {
            Invoke("ProcessIntAction", s => s.ProcessIntAction(userContext, actionID, entityID, answer));
        }

        public void ProcessMakeMultiSelectionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string[] selectedValues)
        {
            Invoke("ProcessMakeMultiSelectionAction", s => s.ProcessMakeMultiSelectionAction(userContext, actionUniqueName, entityID, selectedValues));
        }

        public void ProcessMakeSelectionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string selectedValue)
        {
            Invoke("ProcessMakeSelectionAction", s => s.ProcessMakeSelectionAction(userContext, actionUniqueName, entityID, selectedValue));
        }

        public void ProcessMakeSelectionSearchAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string selectedValue)
        {
            Invoke("ProcessMakeSelectionSearchAction", s => s.ProcessMakeSelectionSearchAction(userContext, actionUniqueName, entityID, selectedValue));
        }

        public void ProcessMultiApproveAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string notes)
        {
            Invoke("ProcessMultiApproveAction", s => s.ProcessMultiApproveAction(userContext, entityActions, notes));
        }

        public void ProcessMultiBoolAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, bool answer)
        {
            Invoke("ProcessMultiBoolAction", s => s.ProcessMultiBoolAction(userContext, entityActions, answer));
        }

        public void ProcessMultiConfirmAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions)
        {
            Invoke("ProcessMultiConfirmAction", s => s.ProcessMultiConfirmAction(userContext, entityActions));
        }

        public void ProcessMultiConfirmGoToFolderAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions)
        {
            Invoke("ProcessMultiConfirmGoToFolderAction", s => s.ProcessMultiConfirmGoToFolderAction(userContext, entityActions));
        }

        public void ProcessMultiDateTimeAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::System.DateTime answer)
        {
            Invoke("ProcessMultiDateTimeAction", s => s.ProcessMultiDateTimeAction(userContext, entityActions, answer));
        }

        public void ProcessMultiDecimalAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, decimal answer)
        {
            Invoke("ProcessMultiDecimalAction", s => s.ProcessMultiDecimalAction(userContext, entityActions, answer));
        }

        public void ProcessMultiFileAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.Data.DataTypes.FileData f)
        {
            Invoke("ProcessMultiFileAction", s => s.ProcessMultiFileAction(userContext, entityActions, f));
        }

        public void ProcessMultiIntAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, int answer)
        {
            Invoke("ProcessMultiIntAction", s => s.ProcessMultiIntAction(userContext, entityActions, answer));
        }

        public void ProcessMultiMakeMultiSelectionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string[] selectedValues)
        {
            Invoke("ProcessMultiMakeMultiSelectionAction", s => s.ProcessMultiMakeMultiSelectionAction(userContext, entityActions, selectedValues));
        }

        public void ProcessMultiMakeSelectionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string selectedValue)
        {
            Invoke("ProcessMultiMakeSelectionAction", s => s.ProcessMultiMakeSelectionAction(userContext, entityActions, selectedValue));
        }

        public void ProcessMultiMakeSelectionSearchAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string selectedValue)
        {
            Invoke("ProcessMultiMakeSelectionSearchAction", s => s.ProcessMultiMakeSelectionSearchAction(userContext, entityActions, selectedValue));
        }

        public void ProcessMultiNullableDecimalAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, decimal? answer)
        {
            Invoke("ProcessMultiNullableDecimalAction", s => s.ProcessMultiNullableDecimalAction(userContext, entityActions, answer));
        }

        public void ProcessMultiRejectAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string notes)
        {
            Invoke("ProcessMultiRejectAction", s => s.ProcessMultiRejectAction(userContext, entityActions, notes));
        }

        public void ProcessMultiSendEmailAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Actions.Common.SimpleEmail data)
        {
            Invoke("ProcessMultiSendEmailAction", s => s.ProcessMultiSendEmailAction(userContext, entityActions, data));
        }

        public void ProcessMultiSimpleAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions)
        {
            Invoke("ProcessMultiSimpleAction", s => s.ProcessMultiSimpleAction(userContext, entityActions));
        }

        public void ProcessMultiTextAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string answer)
        {
            Invoke("ProcessMultiTextAction", s => s.ProcessMultiTextAction(userContext, entityActions, answer));
        }

        public void ProcessMultiTimespanAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::System.TimeSpan answer)
        {
            Invoke("ProcessMultiTimespanAction", s => s.ProcessMultiTimespanAction(userContext, entityActions, answer));
        }

        public void ProcessMultiTitleAndDescriptionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Actions.Common.TitleAndDescription data)
        {
            Invoke("ProcessMultiTitleAndDescriptionAction", s => s.ProcessMultiTitleAndDescriptionAction(userContext, entityActions, data));
        }

        public void ProcessMultiTitleDescriptionAndFileAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, global::DecisionsFramework.ServiceLayer.Actions.Common.TitleDescriptionAndFile tdf)
        {
            Invoke("ProcessMultiTitleDescriptionAndFileAction", s => s.ProcessMultiTitleDescriptionAndFileAction(userContext, entityActions, tdf));
        }

        public void ProcessNullableDecimalAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, decimal? answer)
        {
            Invoke("ProcessNullableDecimalAction", s => s.ProcessNullableDecimalAction(userContext, actionID, entityID, answer));
        }

        public void ProcessRejectAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string notes)
        {
            Invoke("ProcessRejectAction", s => s.ProcessRejectAction(userContext, actionUniqueName, entityID, notes));
        }

        public global::DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionStateInstruction ProcessRunFlowFromInstructionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            return Invoke("ProcessRunFlowFromInstructionAction", s => s.ProcessRunFlowFromInstructionAction(userContext, actionUniqueName, entityID));
        }

        public void ProcessSendEmailAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, global::DecisionsFramework.ServiceLayer.Actions.Common.SimpleEmail data)
        {
            Invoke("ProcessSendEmailAction", s => s.ProcessSendEmailAction(userContext, actionUniqueName, entityID, data));
        }

        public void ProcessSimpleAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            Invoke("ProcessSimpleAction", s => s.ProcessSimpleAction(userContext, actionUniqueName, entityID));
        }

        public void ProcessTextAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string answer)
        {
            Invoke("ProcessTextAction", s => s.ProcessTextAction(userContext, actionUniqueName, entityID, answer));
        }

        public void ProcessTimespanAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, global::System.TimeSpan answer)
        {
            Invoke("ProcessTimespanAction", s => s.ProcessTimespanAction(userContext, actionID, entityID, answer));
        }

        public void ProcessTitleAndDescriptionAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, global::DecisionsFramework.ServiceLayer.Actions.Common.TitleAndDescription data)
        {
            Invoke("ProcessTitleAndDescriptionAction", s => s.ProcessTitleAndDescriptionAction(userContext, actionUniqueName, entityID, data));
        }

        public void ProcessTitleDescriptionAndFileAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionID, string entityID, global::DecisionsFramework.ServiceLayer.Actions.Common.TitleDescriptionAndFile tdf)
        {
            Invoke("ProcessTitleDescriptionAndFileAction", s => s.ProcessTitleDescriptionAndFileAction(userContext, actionID, entityID, tdf));
        }

        public string RegisterAddEntityActionContextID(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            return Invoke("RegisterAddEntityActionContextID", s => s.RegisterAddEntityActionContextID(userContext, actionUniqueName, entityID));
        }

        public string RegisterEditEntityActionContextID(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID)
        {
            return Invoke("RegisterEditEntityActionContextID", s => s.RegisterEditEntityActionContextID(userContext, actionUniqueName, entityID));
        }

        public string RegisterEditObjectActionContextID(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName)
        {
            return Invoke("RegisterEditObjectActionContextID", s => s.RegisterEditObjectActionContextID(userContext, actionUniqueName));
        }

        public string RegisterEditProviderActionContextID(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName)
        {
            return Invoke("RegisterEditProviderActionContextID", s => s.RegisterEditProviderActionContextID(userContext, actionUniqueName));
        }

        public void ReorderItems(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, global::DecisionsFramework.ServiceLayer.Services.ServiceCatalog.ReorderItemKeyValuePair[] reorderedItems)
        {
            Invoke("ReorderItems", s => s.ReorderItems(userContext, actionUniqueName, entityID, reorderedItems));
        }

        public global::DecisionsFramework.ServiceLayer.Actions.Common.ActionSelectionItem[] SearchMakeSelectionSearchActionItems(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string searchText)
        {
            return Invoke("SearchMakeSelectionSearchActionItems", s => s.SearchMakeSelectionSearchActionItems(userContext, actionUniqueName, entityID, searchText));
        }

        public void SelectEntitiesAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.ServiceLayer.Actions.EntityAction[] entityActions, string selectedEntityid)
        {
            Invoke("SelectEntitiesAction", s => s.SelectEntitiesAction(userContext, entityActions, selectedEntityid));
        }

        public void SelectEntityAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string selectedEntityid)
        {
            Invoke("SelectEntityAction", s => s.SelectEntityAction(userContext, actionUniqueName, entityID, selectedEntityid));
        }

        public void SelectMultipleEntitiesAction(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, string entityID, string[] selectedEntityid)
        {
            Invoke("SelectMultipleEntitiesAction", s => s.SelectMultipleEntitiesAction(userContext, actionUniqueName, entityID, selectedEntityid));
        }

        public void SendPortalUrl(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string actionUniqueName, global::DecisionsFramework.ServiceLayer.Actions.Common.SimpleEmail data)
        {
            Invoke("SendPortalUrl", s => s.SendPortalUrl(userContext, actionUniqueName, data));
        }
    }

}

namespace DecisionsFramework.Design.Page
{
    public partial interface IPrintExportServiceContract
    {
        string StartExportJob(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.Design.Page.PrintContext printContext);
    }

    public partial class PrintExportServiceClient
    {
        public string StartExportJob(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, global::DecisionsFramework.Design.Page.PrintContext printContext)
        {
            return Invoke("StartExportJob", s => s.StartExportJob(userContext, printContext));
        }
    }

}

namespace DecisionsFramework.ServiceLayer.Services.DatabaseIntegration
{
    public partial interface IDatabaseProcedureDefinitionServiceContract
    {
        string GetContextId(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId);
        string GetEditContextId(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string procId);
    }

    public partial class DatabaseProcedureDefinitionServiceClient
    {
        public string GetContextId(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetContextId", s => s.GetContextId(userContext, folderId));
        }

        public string GetEditContextId(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string procId)
        {
            return Invoke("GetEditContextId", s => s.GetEditContextId(userContext, folderId, procId));
        }
    }

    public partial interface IQueryDefinitionServiceContract
    {
        void SaveQueryFromContext(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string contextId);
    }

    public partial class QueryDefinitionServiceClient
    {
        public void SaveQueryFromContext(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string contextId)
        {
            Invoke("SaveQueryFromContext", s => s.SaveQueryFromContext(userContext, contextId));
        }
    }

    public partial interface IDatabaseServiceContract
    {
        void Delete(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string dataBaseId);
    }

    public partial class DatabaseServiceClient
    {
        public void Delete(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string dataBaseId)
        {
            Invoke("Delete", s => s.Delete(userContext, dataBaseId));
        }


    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial interface IFolderServiceContract
    {
        string CreateSubFolder(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string newFolderId, string name, string folderBehaviorTypeName, string parentFolderId);
    }

    public partial class FolderServiceClient
    {
        /// <summary>Creates a folder under the parent (with the given behaviour type name, or a plain folder) and returns its id.</summary>
        public string CreateSubFolder(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string newFolderId, string name, string folderBehaviorTypeName, string parentFolderId)
        {
            return Invoke("CreateSubFolder", s => s.CreateSubFolder(userContext, newFolderId, name, folderBehaviorTypeName, parentFolderId));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Theme
{
    public partial interface IThemeServiceContract
    {
        void CreateTheme(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string themeName, ThemeData themeData, string folderId);
        void SaveThemeData(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, ThemeData themeData, string themeId);
    }

    public partial class ThemeServiceClient
    {
        public void CreateTheme(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string themeName, ThemeData themeData, string folderId)
        {
            Invoke("CreateTheme", s => s.CreateTheme(userContext, themeName, themeData, folderId));
        }

        public void SaveThemeData(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, ThemeData themeData, string themeId)
        {
            Invoke("SaveThemeData", s => s.SaveThemeData(userContext, themeData, themeId));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial interface IConfigurationStorageServiceContract
    {
        string CreateFormFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateEndFormFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreatePageFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateRuleFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateTruthTableFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateReportFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId);
    }

    public partial class ConfigurationStorageServiceClient
    {
        /// <summary>Creates a copy of the template element in the folder and returns the new element's id.</summary>
        public string CreateFormFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateFormFromTemplate", s => s.CreateFormFromTemplate(userContext, folderId, name, templateId));
        }

        /// <summary>Creates a copy of the template element in the folder and returns the new element's id.</summary>
        public string CreateEndFormFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateEndFormFromTemplate", s => s.CreateEndFormFromTemplate(userContext, folderId, name, templateId));
        }

        /// <summary>Creates a copy of the template element in the folder and returns the new element's id.</summary>
        public string CreatePageFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreatePageFromTemplate", s => s.CreatePageFromTemplate(userContext, folderId, name, templateId));
        }

        /// <summary>Creates a copy of the template element in the folder and returns the new element's id.</summary>
        public string CreateRuleFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateRuleFromTemplate", s => s.CreateRuleFromTemplate(userContext, folderId, name, templateId));
        }

        /// <summary>Creates a copy of the template element in the folder and returns the new element's id.</summary>
        public string CreateTruthTableFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateTruthTableFromTemplate", s => s.CreateTruthTableFromTemplate(userContext, folderId, name, templateId));
        }

        /// <summary>Creates a copy of the template element in the folder and returns the new element's id.</summary>
        public string CreateReportFromTemplate(global::DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateReportFromTemplate", s => s.CreateReportFromTemplate(userContext, folderId, name, templateId));
        }
    }
}
