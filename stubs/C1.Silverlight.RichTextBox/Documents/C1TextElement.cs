// Stands in for ComponentOne's C1.Silverlight.RichTextBox.Documents element tree (C1TextElement and its kinds).
// Elements hold their values and children; nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace C1.Silverlight.RichTextBox.Documents
{
    public abstract class C1TextElement
    {
        private readonly C1TextElementCollection children;
        private readonly C1TextElementStyle style = new C1TextElementStyle();

        protected C1TextElement()
        {
            children = new C1TextElementCollection(this);
            LineHeight = 1.0;
            FontSize = 11.0;
            IsEditable = true;
        }

        public C1TextElement Parent { get; internal set; }

        public C1TextElementCollection Children
        {
            get { return children; }
        }

        public virtual bool IsRoot
        {
            get { return Parent == null; }
        }

        public string Id { get; set; }

        public double LineHeight { get; set; }

        public double FontSize { get; set; }

        public bool IsEditable { get; set; }

        public Cursor Cursor { get; set; }

        public C1TextElementStyle Style
        {
            get { return style; }
        }

        /// <summary>Number of caret positions inside the element: the text length of a run, else the child count.</summary>
        public virtual int ContentLength
        {
            get { return children.Count; }
        }

        public C1TextRange ContentRange
        {
            get { return new C1TextRange(new C1TextPointer(this, 0), new C1TextPointer(this, ContentLength)); }
        }

        public C1TextPointer ContentStart
        {
            get { return new C1TextPointer(this, 0); }
        }

        public C1TextPointer ContentEnd
        {
            get { return new C1TextPointer(this, ContentLength); }
        }

        /// <summary>The elements of the subtree in document order, this one first.</summary>
        internal IEnumerable<C1TextElement> EnumerateTree()
        {
            yield return this;
            foreach (C1TextElement child in children)
                foreach (C1TextElement element in child.EnumerateTree())
                    yield return element;
        }

        internal C1TextElement Root
        {
            get
            {
                C1TextElement element = this;
                while (element.Parent != null)
                    element = element.Parent;
                return element;
            }
        }
    }

    /// <summary>Child list that keeps each child's Parent in step.</summary>
    public class C1TextElementCollection : Collection<C1TextElement>
    {
        private readonly C1TextElement owner;

        internal C1TextElementCollection(C1TextElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, C1TextElement item)
        {
            if (item.Parent != null)
                item.Parent.Children.Remove(item);
            item.Parent = owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, C1TextElement item)
        {
            this[index].Parent = null;
            item.Parent = owner;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (C1TextElement item in this)
                item.Parent = null;
            base.ClearItems();
        }
    }

    /// <summary>The style values set on an element, by key.</summary>
    public class C1TextElementStyle : Dictionary<string, object>
    {
    }

    public class C1Document : C1TextElement
    {
        public override bool IsRoot
        {
            get { return true; }
        }

        public C1BlockCollection Blocks
        {
            get { return new C1BlockCollection(this); }
        }
    }

    public abstract class C1Block : C1TextElement
    {
    }

    public class C1Paragraph : C1Block
    {
        public C1InlineCollection Inlines
        {
            get { return new C1InlineCollection(this); }
        }
    }

    public abstract class C1Inline : C1TextElement
    {
        /// <summary>Lets a WPF Run be added where a C1 inline is expected, keeping its text.</summary>
        public static implicit operator C1Inline(System.Windows.Documents.Run run)
        {
            return run == null ? null : new C1Run { Text = run.Text };
        }
    }

    public class C1Run : C1Inline
    {
        private string text = string.Empty;

        public string Text
        {
            get { return text; }
            set { text = value ?? string.Empty; }
        }

        public override int ContentLength
        {
            get { return text.Length; }
        }
    }

    public class C1Span : C1Inline
    {
        public C1InlineCollection Inlines
        {
            get { return new C1InlineCollection(this); }
        }
    }

    public class C1Hyperlink : C1Span
    {
        public Uri NavigateUri { get; set; }

        public string TargetName { get; set; }
    }

    public class C1InlineUIContainer : C1Inline
    {
        public UIElement Content { get; set; }

        public override int ContentLength
        {
            get { return 1; }
        }
    }

    /// <summary>The inline children of a span or paragraph; changes go to the owner's Children.</summary>
    public class C1InlineCollection : IEnumerable<C1Inline>
    {
        private readonly C1TextElement owner;

        internal C1InlineCollection(C1TextElement owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return owner.Children.Count; }
        }

        public C1Inline this[int index]
        {
            get { return (C1Inline)owner.Children[index]; }
        }

        public void Add(C1Inline inline)
        {
            owner.Children.Add(inline);
        }

        public void Insert(int index, C1Inline inline)
        {
            owner.Children.Insert(index, inline);
        }

        public bool Remove(C1Inline inline)
        {
            return owner.Children.Remove(inline);
        }

        public void Clear()
        {
            owner.Children.Clear();
        }

        public IEnumerator<C1Inline> GetEnumerator()
        {
            foreach (C1TextElement child in owner.Children)
                if (child is C1Inline)
                    yield return (C1Inline)child;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
