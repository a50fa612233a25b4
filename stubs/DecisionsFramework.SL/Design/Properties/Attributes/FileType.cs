// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the kind of file a file picker
// accepts.
namespace DecisionsFramework.Design.Properties.Attributes
{
    public enum FileType
    {
        Binary,
        Image,
        Audio,
        File,
        Unknown
    }
}
