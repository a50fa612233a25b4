// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): helpers for arrays and
// lists: emptiness, element-wise equality, search with a comparer, and the edits that turn one list into
// another.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DecisionsFramework.Utilities
{
    public enum DifferenceType
    {
        Add,
        Remove,
        Change,
        Added = Add,
        Addition = Add,
        Changed = Change,
        Difference = Change,
        FirstOnly = Add,
        SecondOnly = Remove
    }

    /// <summary>One edit: First/FirstIndex refer to the old list, Second/SecondIndex to the new one.</summary>
    public partial class Difference<T>
    {
        public DifferenceType Type { get; set; }
        public T First { get; set; }
        public int FirstIndex { get; set; }
        public T Second { get; set; }
        public int SecondIndex { get; set; }
    }

    public static partial class ArrayUtilities
    {
        public static bool IsEmpty<T>(this T[] array)
        {
            return array == null || array.Length == 0;
        }

        public static bool IsNotEmpty<T>(T[] array)
        {
            return !IsEmpty(array);
        }

        public static bool AreEqual<T>(T[] x, T[] y)
        {
            return AreEqual(x, y, (a, b) => EqualityComparer<T>.Default.Equals(a, b));
        }

        /// <summary>True when both are null, or both have the same length and pairwise equal elements.</summary>
        public static bool AreEqual<T>(T[] x, T[] y, Func<T, T, bool> equals)
        {
            if (x == null || y == null) return x == null && y == null;
            if (x.Length != y.Length) return false;
            for (int i = 0; i < x.Length; i++)
                if (!equals(x[i], y[i])) return false;
            return true;
        }

        /// <summary>Index of the first element matching <paramref name="item"/>, or -1; <paramref name="found"/> is that element.</summary>
        public static int IndexOf<T>(IList<T> list, T item, Func<T, T, bool> equals, out T found)
        {
            for (int i = 0; list != null && i < list.Count; i++)
            {
                if (equals(list[i], item))
                {
                    found = list[i];
                    return i;
                }
            }
            found = default(T);
            return -1;
        }

        /// <summary>
        /// The edits that turn <paramref name="first"/> into <paramref name="second"/>, in an order that can be
        /// applied one by one to a copy of the first list: removals from the end backwards, then insertions
        /// from the front, then changes. Items are matched with <paramref name="same"/> keeping their order
        /// (longest common subsequence); a matched pair for which <paramref name="changed"/> holds is a change.
        /// </summary>
        public static IEnumerable<Difference<T>> GetDifferences<T>(IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> same, Func<T, T, bool> changed)
        {
            T[] a = (first ?? new T[0]).ToArray();
            T[] b = (second ?? new T[0]).ToArray();
            int[,] lcs = new int[a.Length + 1, b.Length + 1];
            for (int i = a.Length - 1; i >= 0; i--)
                for (int j = b.Length - 1; j >= 0; j--)
                    lcs[i, j] = same(a[i], b[j]) ? lcs[i + 1, j + 1] + 1 : Math.Max(lcs[i + 1, j], lcs[i, j + 1]);

            var removes = new List<Difference<T>>();
            var adds = new List<Difference<T>>();
            var changes = new List<Difference<T>>();
            int x = 0, y = 0;
            while (x < a.Length || y < b.Length)
            {
                if (x < a.Length && y < b.Length && same(a[x], b[y]))
                {
                    if (changed(a[x], b[y]))
                        changes.Add(new Difference<T> { Type = DifferenceType.Change, First = a[x], FirstIndex = x, Second = b[y], SecondIndex = y });
                    x++;
                    y++;
                }
                else if (y < b.Length && (x == a.Length || lcs[x, y + 1] >= lcs[x + 1, y]))
                {
                    adds.Add(new Difference<T> { Type = DifferenceType.Add, Second = b[y], SecondIndex = y });
                    y++;
                }
                else
                {
                    removes.Add(new Difference<T> { Type = DifferenceType.Remove, First = a[x], FirstIndex = x });
                    x++;
                }
            }
            removes.Reverse();
            return removes.Concat(adds).Concat(changes).ToArray();
        }
    }

    public static partial class EnumerableExtenders
    {
        /// <summary>The edits between two sequences whose items are matched by <paramref name="same"/> (no change edits).</summary>
        public static IEnumerable<Difference<T>> GetDifferences<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> same)
        {
            return ArrayUtilities.GetDifferences(first, second, same, (a, b) => false);
        }

        /// <summary>The edits between two sequences matched by <paramref name="same"/>; matched pairs for which <paramref name="changed"/> holds are changes.</summary>
        public static IEnumerable<Difference<T>> GetDifferences<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> same, Func<T, T, bool> changed)
        {
            return ArrayUtilities.GetDifferences(first, second, same, changed);
        }
    }
}
