// Stand-in for the outside framework's data pair known-type switch (DecisionsFramework.ServiceLayer.Services.ContextData).
namespace DecisionsFramework.ServiceLayer.Services.ContextData
{
    public static class DataPairKnownTypes
    {
        /// <summary>When set, data pairs offer only their static known types (no types found at run time).</summary>
        public static bool DisableDynamicKnownTypes { get; set; }
    }
}
