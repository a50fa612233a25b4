// Stand-in for the outside framework's array helpers (DecisionsFramework.Utilities.ArrayUtilities).
namespace DecisionsFramework.Utilities
{
    public static class ArrayUtilities
    {
        /// <summary>True for a null or zero-length array; callable as an extension.</summary>
        public static bool IsEmpty<T>(this T[] array)
        {
            return array == null || array.Length == 0;
        }
    }
}
