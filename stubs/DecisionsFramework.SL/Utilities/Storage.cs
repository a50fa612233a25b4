// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): small mutable holders of two or
// three related values, and lists of them that take the values directly.
using System.Collections.Generic;

namespace DecisionsFramework.Utilities
{
    public class Storage<T1, T2>
    {
        public Storage()
        {
        }

        public Storage(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; set; }
        public T2 Second { get; set; }
    }

    public class Storage<T1, T2, T3> : Storage<T1, T2>
    {
        public Storage()
        {
        }

        public Storage(T1 first, T2 second, T3 third)
            : base(first, second)
        {
            Third = third;
        }

        public T3 Third { get; set; }
    }

    public class StorageList<T1, T2> : List<Storage<T1, T2>>
    {
        public void Add(T1 first, T2 second)
        {
            Add(new Storage<T1, T2>(first, second));
        }
    }

    public class StorageList<T1, T2, T3> : List<Storage<T1, T2, T3>>
    {
        public void Add(T1 first, T2 second, T3 third)
        {
            Add(new Storage<T1, T2, T3>(first, second, third));
        }
    }
}
