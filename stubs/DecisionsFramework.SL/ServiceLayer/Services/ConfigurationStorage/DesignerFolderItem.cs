// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a designer element as listed in a folder.
using DecisionsFramework.ServiceLayer.Actions;

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial class DesignerFolderItem
    {
        public string Name { get; set; }
        public string EntityId { get; set; }
        public string EntityTypeName { get; set; }
        public string EntityShortTypeName { get; set; }
        public string EntityFolderId { get; set; }
        public string[] ElementType { get; set; }
        public string[] Tags { get; set; }
        public bool HasThumbnail { get; set; }
        public BaseActionType EditAction { get; set; }
    }
}
