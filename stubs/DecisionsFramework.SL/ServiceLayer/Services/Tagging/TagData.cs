// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a tag on an entity, and the
// event the server sends when tags are added or deleted.
namespace DecisionsFramework.ServiceLayer.Services.Tagging
{
    public partial class TagData
    {
        public string Tag { get; set; }
        public string TagNote { get; set; }
    }

    public enum TagEventType
    {
        NewTag,
        Deleted,
        DeleteAll
    }

    public partial class TagEvent
    {
        public TagEventType EventType { get; set; }
        public string Tag { get; set; }
    }
}
