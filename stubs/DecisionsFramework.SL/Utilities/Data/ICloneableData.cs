// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): data that can hand out a copy of itself.
namespace DecisionsFramework.Utilities.Data
{
    public partial interface ICloneableData
    {
        object CloneData();
    }
}
