// Stand-in for the outside framework's action known-type switch (DecisionsFramework.ServiceLayer.Actions).
namespace DecisionsFramework.ServiceLayer.Actions
{
    public static class BaseActionTypeKnownTypes
    {
        /// <summary>When set, actions offer only their static known types (no types found at run time).</summary>
        public static bool DisableDynamicKnownTypes { get; set; }
    }
}
