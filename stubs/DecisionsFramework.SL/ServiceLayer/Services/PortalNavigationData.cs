// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the portal set-up service's
// contract and client (which reaches the implementation registered with ServiceClientFactory; no server here),
// and the folder data the portal's navigation tree is built from.
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    public partial interface IPortalSettingsServiceContract
    {
        UserPortalSetupInfo GetPortalSetupInfo(AbstractUserContext userContext);
    }

    public partial class PortalSettingsServiceClient : ServiceClientBase<IPortalSettingsServiceContract>
    {
        /// <summary>What the portal needs of the signed-in user at start: account, impersonations, settings.</summary>
        public UserPortalSetupInfo GetPortalSetupInfo(AbstractUserContext userContext)
        {
            return Invoke("GetPortalSetupInfo", s => s.GetPortalSetupInfo(userContext));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    /// <summary>How a folder appears in its parent's sub-menu.</summary>
    public enum SubMenuBehavior
    {
        Default,
        GroupByName,
        NonNavigable
    }

    /// <summary>A sub-folder as a folder's view lists it.</summary>
    public partial class SubFolderViewData
    {
        public string FolderId { get; set; }
        public string FolderDisplayName { get; set; }
        public bool HasSubFolders { get; set; }
        public SubMenuBehavior SubMenuBehavior { get; set; }
        public string SubMenuGroupName { get; set; }
        public bool IsFavorite { get; set; }
    }

    /// <summary>A parent of a folder, as a folder's view lists them (nearest first).</summary>
    public partial class ParentFolderData : SubFolderData
    {
        public string FolderDisplayName { get; set; }
        public bool ShowInTree { get; set; }
        public bool IsFavorite { get; set; }
    }

    /// <summary>A problem met while loading a folder's children.</summary>
    public partial class FolderMessage
    {
        public string FolderId { get; set; }
        public string Message { get; set; }
    }
}
