// Stands in for ComponentOne's C1BlockCollection: the block children of a C1Document; changes go to the
// document's Children.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace C1.Silverlight.RichTextBox.Documents
{
    public class C1BlockCollection : IEnumerable<C1Block>
    {
        private readonly C1TextElement owner;

        internal C1BlockCollection(C1TextElement owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return this.Count<C1Block>(); }
        }

        public void Add(C1Block block)
        {
            owner.Children.Add(block);
        }

        public void Clear()
        {
            foreach (C1Block block in this.ToList())
                owner.Children.Remove(block);
        }

        public IEnumerator<C1Block> GetEnumerator()
        {
            foreach (C1TextElement child in owner.Children)
                if (child is C1Block)
                    yield return (C1Block)child;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
