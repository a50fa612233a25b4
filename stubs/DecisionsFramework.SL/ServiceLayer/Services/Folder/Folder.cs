// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a folder of the portal.
namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial class Folder
    {
        public string FolderID { get; set; }
        public string FullPath { get; set; }
        /// <summary>Id of the folder that holds this one.</summary>
        public string EntityFolderID { get; set; }
        public bool Hidden { get; set; }
        public bool ShowInTree { get; set; }
    }
}
