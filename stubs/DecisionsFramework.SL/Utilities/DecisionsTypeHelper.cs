// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): where the framework finds
// user-defined data types; a change of such a type on the server invalidates what was looked up.
namespace DecisionsFramework.Utilities
{
    public partial interface IDefinedTypeResolver
    {
        /// <summary>Forgets what is known of the named type.</summary>
        void Invalidate(string typeName);
    }

    public static partial class DecisionsTypeHelper
    {
        private static IDefinedTypeResolver resolver;

        public static void RegisterDefinedTypeResolver(IDefinedTypeResolver definedTypeResolver)
        {
            resolver = definedTypeResolver;
        }

        public static void InvalidateDataType(string typeName)
        {
            IDefinedTypeResolver current = resolver;
            if (current != null) current.Invalidate(typeName);
        }
    }
}
