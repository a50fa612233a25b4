// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): how a search text must match.
namespace DecisionsFramework.Data.ORMapper
{
    public enum QueryMatchType
    {
        Contains
    }
}
