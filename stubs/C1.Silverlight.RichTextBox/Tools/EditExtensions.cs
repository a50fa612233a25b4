// Stands in for ComponentOne's C1.Silverlight.RichTextBox.Tools.EditExtensions: inserts and deletes in the element tree.
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Silverlight.RichTextBox.Documents;

namespace C1.Silverlight.RichTextBox.Tools
{
    public static class EditExtensions
    {
        /// <summary>
        /// Inserts the inline at the position: inside a run the run is split at the offset, otherwise the
        /// inline goes in as the child at the offset.
        /// </summary>
        public static void InsertInline(C1TextPointer position, C1Inline inline)
        {
            C1TextElement element = position.Element;
            C1Run run = element as C1Run;
            if (run != null && run.Parent != null)
            {
                C1TextElement parent = run.Parent;
                int index = parent.Children.IndexOf(run);
                int offset = Math.Max(0, Math.Min(position.Offset, run.Text.Length));
                if (offset == 0)
                {
                    parent.Children.Insert(index, inline);
                    return;
                }
                if (offset < run.Text.Length)
                {
                    C1Run tail = new C1Run { Text = run.Text.Substring(offset) };
                    run.Text = run.Text.Substring(0, offset);
                    parent.Children.Insert(index + 1, tail);
                }
                parent.Children.Insert(index + 1, inline);
                return;
            }
            int at = Math.Max(0, Math.Min(position.Offset, element.Children.Count));
            element.Children.Insert(at, inline);
        }

        /// <summary>
        /// Deletes the content of the range. An element whose whole content range is given is removed
        /// with it; inside one run only the text between the offsets goes.
        /// </summary>
        public static void Delete(C1TextRange range)
        {
            if (range == null || range.IsEmpty)
                return;
            C1TextElement element = range.Start.Element;
            if (element == range.End.Element)
            {
                if (range.Start.Offset <= 0 && range.End.Offset >= element.ContentLength && element.Parent != null)
                {
                    element.Parent.Children.Remove(element);
                    return;
                }
                C1Run run = element as C1Run;
                if (run != null)
                {
                    int start = Math.Max(0, range.Start.Offset);
                    int end = Math.Min(run.Text.Length, range.End.Offset);
                    if (end > start)
                        run.Text = run.Text.Remove(start, end - start);
                    return;
                }
                for (int i = Math.Min(range.End.Offset, element.Children.Count) - 1; i >= Math.Max(0, range.Start.Offset); i--)
                    element.Children.RemoveAt(i);
                return;
            }
            // Elements lying wholly between the two positions are removed.
            List<C1TextElement> inside = element.Root.EnumerateTree()
                .Where(e => e.Parent != null
                    && new C1TextPointer(e, 0) > range.Start
                    && new C1TextPointer(e, e.ContentLength) < range.End)
                .ToList();
            foreach (C1TextElement e in inside)
                if (e.Parent != null && !inside.Contains(e.Parent))
                    e.Parent.Children.Remove(e);
        }
    }
}
