// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): actions the server offers
// on entities, their headers, and the message sent when one has run.
namespace DecisionsFramework.ServiceLayer.Actions
{
    /// <summary>What the client refreshes after an action has run.</summary>
    public enum RefreshScope
    {
    }

    /// <summary>Names the client class that handles an action.</summary>
    public partial class SilverLightActionHandler
    {
        public string ClassName { get; set; }
    }

    /// <summary>The short form of an action the server lists for an entity; every action type is one, so handlers may take an action as its header.</summary>
    public partial class ActionHeader
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public int Order { get; set; }
        public string ActionGroupName { get; set; }
        public bool IsDefaultGridAction { get; set; }
        public bool AllowSingleActions { get; set; }
        public string InvokeEntityId { get; set; }
        public string InvokeEntityType { get; set; }
        public SilverLightActionHandler SilverLightActionHandler { get; set; }
        public string ActionUniqueName { get; set; }
        public RefreshScope RefreshScope { get; set; }
        public bool RequiresLeaseCheck { get; set; }
        public bool IsViewElementPreviewAction { get; set; }
        public bool IsAddRootFolderWithBehavior { get; set; }
        public bool IsAddSubFolderWithBehavior { get; set; }
    }

    public partial class BaseActionType : ActionHeader
    {
    }

    /// <summary>An entity an action runs on, as the server takes it.</summary>
    public partial class EntityAction
    {
        public string ActionUniqueName { get; set; }
        public string EntityId { get; set; }
        public string EntityTypeName { get; set; }
        public string EntityFolderId { get; set; }
    }

    /// <summary>Sent on the actions bus when an action has run.</summary>
    public partial class ActionMessage
    {
        public string FolderID { get; set; }
        public RefreshScope RefreshScope { get; set; }
        public string ActionName { get; set; }
        public string ActionTypeName { get; set; }
        public bool RequiresLeaseCheck { get; set; }
        public string ActionUniqueName { get; set; }
        public DecisionsFramework.Utilities.Messaging.EntityActionInfo[] Entities { get; set; }
    }

    public enum NavigateType
    {
        NewWindow,
        Popup,
        /// <summary>Opens the folder in a window: the same as Popup, which the portal's handler opens in a window.</summary>
        Window = Popup,
        /// <summary>Navigates inside the current folder view.</summary>
        Folder
    }

    /// <summary>The header of an action that opens a folder.</summary>
    public partial class NavigateActionHeader : ActionHeader
    {
        public string FolderId { get; set; }
        public NavigateType NavigationType { get; set; }
    }

    /// <summary>An action that opens a folder.</summary>
    public partial class NavigateToFolderAction : BaseActionType
    {
        public string FolderId { get; set; }
        public NavigateType NavigationType { get; set; }
    }

    /// <summary>An action offered for several selected entities at once, with the entities it applies to.</summary>
    public partial class GroupAction
    {
        public string Name { get; set; }
        public BaseActionType Action { get; set; }
        public EntityAction[] Entities { get; set; }
    }
}

namespace DecisionsFramework.Utilities.Messaging
{
    /// <summary>An entity an action runs on, as the client knows it.</summary>
    public partial class EntityActionInfo
    {
        public string FolderID { get; set; }
        public string EntityClassName { get; set; }
        public string EntityID { get; set; }
        public string ActionID { get; set; }
    }
}
