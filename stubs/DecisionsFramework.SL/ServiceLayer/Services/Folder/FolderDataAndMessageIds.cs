// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the folder values a shown form
// takes as parameters, and the folder ids the folder messages carry, as the form preview surface reads them.
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial class FolderViewData
    {
        /// <summary>The named values stored on the folder.</summary>
        public DataPair[] FolderData { get; set; }
    }

    public partial class FolderDataChangedMessage
    {
        public string FolderId { get; set; }
    }

    public partial class FolderAddedMessage
    {
        /// <summary>The folder the new folder was added to.</summary>
        public string ParentFolderId { get; set; }
    }

    public partial class FolderRemovedMessage
    {
        /// <summary>The folder the removed folder was in.</summary>
        public string ParentFolderId { get; set; }
    }
}
