// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): kinds of entity actions and how actions are searched.
namespace DecisionsFramework.ServiceLayer.Actions
{
    public enum EntityActionType
    {
        Add,
        RuntimeControlsAction,
        UserActionPage,
        Edit,
        ActionToEntity,
        CALL,
        Folder,
        ReadSingle,
        ReadMultiple,
        Utility
    }

    public enum ActionSearchType
    {
        ActionActive,
        AnyAction,
        ByName,
        NamedAction,
        WithQuery
    }
}
