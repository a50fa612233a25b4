/*
 * Lazy depth-first enumerators over a rule collection's item tree.
 */
using System.Collections.Generic;

namespace Welnotec.Designers.Rules.Models
{
	internal static class RuleModelExtenders
	{
        /// <summary>
        /// Yields the collection itself before its descendants, and a null collection yields
        /// nothing.
        /// </summary>
        internal static IEnumerable<IRuleItem> DescendantsAndSelf(this IRuleCollection group) {
            if (group == null) yield break;
            yield return group;
            foreach (var child in Descendants(group)) yield return child;
        }

        /// <summary>
        /// Walks the tree in pre-order: each child from AllChildren is yielded, then its subtree if
        /// it is itself a collection. A null child list counts as empty.
        /// </summary>
        internal static IEnumerable<IRuleItem> Descendants(this IRuleCollection group)
        {
            if (group == null) yield break;
            foreach (var item in group.AllChildren ?? new IRuleItem[0]) {
                yield return item;
                if (item is IRuleCollection)
                    foreach(var child in Descendants((IRuleCollection)item)) yield return child;
            }
        }
    }
}
