/*
 * Rule item that holds child rule items, answers position queries, and raises events carrying the
 * collection and the item when children are added or removed.
 */
using System;
using System.Collections.Generic;

namespace Welnotec.Designers.Rules.Models
{
    public interface IRuleCollection : IRuleItem
    {
        IEnumerable<IRuleItem> Children { get; }
        IEnumerable<IRuleItem> AllChildren { get; }

        Boolean IsLast(IRuleItem item);
        Boolean IsFirst(IRuleItem item);

        int IndexOf(IRuleItem item);
        event Action<IRuleCollection, IRuleItem> ItemAdded;
        event Action<IRuleCollection, IRuleItem> ItemRemoved;
    }
}
