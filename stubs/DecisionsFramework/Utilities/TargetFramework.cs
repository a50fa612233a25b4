// Stand-in for the outside framework's target platform enum (DecisionsFramework.Utilities.TargetFramework).
namespace DecisionsFramework.Utilities
{
    /// <summary>
    /// Platform a client assembly is built for. Net and Net40 name the same platform as DotNet,
    /// Silverlight5 the same as Silverlight.
    /// </summary>
    public enum TargetFramework
    {
        DotNet = 0,
        Net = DotNet,
        Net40 = DotNet,
        Silverlight = 1,
        Silverlight5 = Silverlight
    }
}
