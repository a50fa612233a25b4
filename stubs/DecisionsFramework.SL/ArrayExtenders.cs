// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): array helpers offered as
// extension methods in the root namespace.
using System.Collections.Generic;

namespace DecisionsFramework
{
    public static partial class ArrayExtenders
    {
        /// <summary>True when <paramref name="array"/> begins with every element of <paramref name="prefix"/>, in order.</summary>
        public static bool StartsWith<T>(this T[] array, T[] prefix)
        {
            if (array == null || prefix == null || prefix.Length > array.Length) return false;
            for (int i = 0; i < prefix.Length; i++)
                if (!EqualityComparer<T>.Default.Equals(array[i], prefix[i])) return false;
            return true;
        }
    }
}
