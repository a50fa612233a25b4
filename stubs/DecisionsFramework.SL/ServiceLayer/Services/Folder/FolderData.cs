// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): data of folders as the
// client shows them (the view data of a folder, the page of a folder), and the messages sent when folders
// change.
namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    /// <summary>What the client caches to show a folder.</summary>
    public class FolderViewData
    {
    }

    /// <summary>A page of the portal shown in a folder.</summary>
    public class SilverlightPortalPage
    {
    }

    public class FolderChangedMessage
    {
    }

    public class FolderAddedMessage
    {
    }

    public class FolderRemovedMessage
    {
    }

    public class FolderDataChangedMessage
    {
    }

    public class FolderEntitiesChangedMessage
    {
    }
}
