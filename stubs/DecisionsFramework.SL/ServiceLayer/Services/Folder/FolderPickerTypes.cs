// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): folder data the folder
// service hands to pickers and browsers (data only, the members the client parts read).
using System;

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    /// <summary>One entity type a picker lists, with the optional extension type it must carry.</summary>
    public class EntityTypeInfo
    {
        public string EntityTypeName { get; set; }
        public string ExtensionTypeName { get; set; }
    }

    /// <summary>A folder as shown in a tree.</summary>
    public partial class FolderForTree
    {
        public string FolderID { get; set; }
        public bool HasSubFolders { get; set; }
        public string FolderName { get; set; }
        /// <summary>Id of the folder that holds this one.</summary>
        public string EntityFolderID { get; set; }
        public bool Hidden { get; set; }
        public bool ShowInTree { get; set; }
        public string FullPath { get; set; }
        public string EntityDescription { get; set; }
        public string FolderBehaviorType { get; set; }
        public string State { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOnDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
    }

    /// <summary>A user's favourite: the referenced entity and the name it was pinned under.</summary>
    public partial class FavoriteReturn
    {
        public string ReferenceId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>The well-known folders the server resolves to ids (GetSystemFolderID).</summary>
    public enum SystemFolder
    {
        RootFolder,
        Shared,
        Forms,
        Images,
        ImageLibrary,
        Shapes,
        Templates,
        TemplatesRoot,
        CrossTenantAsset,
        Settings
    }
}
