// Stands in for ComponentOne's C1.Silverlight.RichTextBox.Documents positions and ranges (C1TextPointer, C1TextRange).
// A position is an element and an offset in it; positions compare in document order.
using System;
using System.Collections.Generic;
using System.Windows.Documents;

namespace C1.Silverlight.RichTextBox.Documents
{
    public class C1TextPointer : IComparable<C1TextPointer>
    {
        public C1TextPointer(C1TextElement element, int offset)
            : this(element, offset, LogicalDirection.Forward)
        {
        }

        public C1TextPointer(C1TextElement element, int offset, LogicalDirection direction)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            Element = element;
            Offset = offset;
            LogicalDirection = direction;
        }

        public C1TextElement Element { get; private set; }

        public int Offset { get; private set; }

        public LogicalDirection LogicalDirection { get; private set; }

        /// <summary>The caret position nearest to this one: the offset kept inside the element.</summary>
        public C1TextPointer ClosestCaret
        {
            get { return new C1TextPointer(Element, Math.Max(0, Math.Min(Offset, Element.ContentLength)), LogicalDirection); }
        }

        /// <summary>Inserts the inline at this position (see EditExtensions.InsertInline).</summary>
        public void InsertInline(C1Inline inline)
        {
            Tools.EditExtensions.InsertInline(this, inline);
        }

        public int CompareTo(C1TextPointer other)
        {
            if (other == null)
                return 1;
            if (other.Element == Element)
                return Offset.CompareTo(other.Offset);
            if (IsAncestorOf(Element, other.Element))
                return Offset <= ChildIndexOnPath(Element, other.Element) ? -1 : 1;
            if (IsAncestorOf(other.Element, Element))
                return ChildIndexOnPath(other.Element, Element) < other.Offset ? -1 : 1;
            int index = 0, mine = -1, theirs = -1;
            foreach (C1TextElement element in Element.Root.EnumerateTree())
            {
                if (element == Element) mine = index;
                if (element == other.Element) theirs = index;
                index++;
            }
            return mine.CompareTo(theirs);
        }

        private static bool IsAncestorOf(C1TextElement ancestor, C1TextElement element)
        {
            for (C1TextElement e = element.Parent; e != null; e = e.Parent)
                if (e == ancestor)
                    return true;
            return false;
        }

        private static int ChildIndexOnPath(C1TextElement ancestor, C1TextElement element)
        {
            while (element.Parent != ancestor)
                element = element.Parent;
            return ancestor.Children.IndexOf(element);
        }

        public static bool operator <(C1TextPointer a, C1TextPointer b)
        {
            return a.CompareTo(b) < 0;
        }

        public static bool operator >(C1TextPointer a, C1TextPointer b)
        {
            return a.CompareTo(b) > 0;
        }

        public static bool operator <=(C1TextPointer a, C1TextPointer b)
        {
            return a.CompareTo(b) <= 0;
        }

        public static bool operator >=(C1TextPointer a, C1TextPointer b)
        {
            return a.CompareTo(b) >= 0;
        }
    }

    public class C1TextRange
    {
        public C1TextRange(C1TextPointer start, C1TextPointer end)
        {
            Start = start;
            End = end;
        }

        public C1TextRange(C1TextElement element)
            : this(element.ContentStart, element.ContentEnd)
        {
        }

        public C1TextPointer Start { get; private set; }

        public C1TextPointer End { get; private set; }

        public bool IsEmpty
        {
            get { return Start.CompareTo(End) == 0; }
        }

        /// <summary>The ranges that edits apply to; a plain range is one edit range.</summary>
        public IEnumerable<C1TextRange> EditRanges
        {
            get { yield return this; }
        }

        /// <summary>Keeps both ends inside the content of their elements.</summary>
        public void TrimRuns()
        {
            Start = Start.ClosestCaret;
            End = End.ClosestCaret;
        }
    }

    public enum HtmlEncoding
    {
        Inline,
        Portable,
        Document
    }
}
