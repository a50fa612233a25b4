// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): data of folders as the
// client shows them (the view data of a folder, the page of a folder), and the messages sent when folders
// change.
namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    /// <summary>What the client shows of a folder: its name, description, header, pages and actions.</summary>
    public partial class FolderViewData
    {
        public string FolderName { get; set; }
        public string FolderDescription { get; set; }
        /// <summary>HTML shown above the folder's contents.</summary>
        public string HeaderDisplay { get; set; }
        public string DefaultPageName { get; set; }
        public bool ShowBrowseView { get; set; }
        public ViewPageData[] Pages { get; set; }
        /// <summary>The folders above this one, nearest first.</summary>
        public ParentFolderData[] Parents { get; set; }
        public DecisionsFramework.ServiceLayer.Actions.BaseActionType[] FolderActions { get; set; }
    }

    /// <summary>A page a folder can be viewed with.</summary>
    public partial class ViewPageData
    {
        public string ViewPageName { get; set; }
    }

    /// <summary>A page of the portal shown in a folder.</summary>
    public partial class SilverlightPortalPage : ViewPageData
    {
        /// <summary>Position among the folder's pages.</summary>
        public int Order { get; set; }
    }

    public partial class FolderChangedMessage
    {
    }

    public partial class FolderAddedMessage
    {
    }

    public partial class FolderRemovedMessage
    {
    }

    public partial class FolderDataChangedMessage
    {
    }

    public partial class FolderEntitiesChangedMessage
    {
    }
}
