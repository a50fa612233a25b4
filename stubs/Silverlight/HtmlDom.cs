// Stand-in for Silverlight's System.Windows.Browser HTML DOM (called members only): elements with an id and
// children, created by the document, and found by tag name below the document element. The hosting page, like a
// browser's, starts with a head and a body. A form component adds its popup script to the head through it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Windows.Browser
{
    public class ScriptObjectCollection : ReadOnlyCollection<ScriptObject>
    {
        public ScriptObjectCollection(IList<ScriptObject> list)
            : base(list)
        {
        }
    }

    public partial class HtmlElement
    {
        private readonly List<ScriptObject> children = new List<ScriptObject>();

        public string Id { get; set; }

        public string TagName { get; set; }

        public HtmlElement Parent { get; private set; }

        public ScriptObjectCollection Children
        {
            get { return new ScriptObjectCollection(children.ToArray()); }
        }

        public void AppendChild(HtmlElement element)
        {
            if (element.Parent != null)
                element.Parent.children.Remove(element);
            children.Add(element);
            element.Parent = this;
        }

        public void RemoveChild(HtmlElement element)
        {
            if (children.Remove(element))
                element.Parent = null;
        }

        internal void CollectByTagName(string tagName, List<ScriptObject> found)
        {
            foreach (ScriptObject child in children)
            {
                HtmlElement element = child as HtmlElement;
                if (element == null)
                    continue;
                if (string.Equals(element.TagName, tagName, StringComparison.OrdinalIgnoreCase))
                    found.Add(element);
                element.CollectByTagName(tagName, found);
            }
        }
    }

    public partial class HtmlDocument
    {
        private bool hasPageElements;

        public HtmlElement CreateElement(string tagName)
        {
            return new HtmlElement { TagName = tagName };
        }

        /// <summary>The elements of the tag below the document element, in document order.</summary>
        public ScriptObjectCollection GetElementsByTagName(string tagName)
        {
            EnsurePageElements();
            List<ScriptObject> found = new List<ScriptObject>();
            if (string.Equals(DocumentElement.TagName, tagName, StringComparison.OrdinalIgnoreCase))
                found.Add(DocumentElement);
            DocumentElement.CollectByTagName(tagName, found);
            return new ScriptObjectCollection(found);
        }

        private void EnsurePageElements()
        {
            if (hasPageElements)
                return;
            hasPageElements = true;
            DocumentElement.TagName = DocumentElement.TagName ?? "html";
            if (DocumentElement.Children.Count == 0)
            {
                DocumentElement.AppendChild(CreateElement("head"));
                DocumentElement.AppendChild(CreateElement("body"));
            }
        }
    }
}
