// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the hook the writer calls on
// an IWritable object before its values are saved (beside IBeforeRead / IReadComplete).
namespace DecisionsFramework.Design.ConfigurationStorage
{
    /// <summary>Called before an object's values are written.</summary>
    public partial interface IBeforeWrite
    {
        void BeforeWrite();
    }
}
