// Stands in for ComponentOne's C1.Silverlight.RichTextBox HTML filter: the HTML node classes and the conversion
// events that let callers replace how a node or element is converted. The stand-in raises none (the rich text box
// turns its HTML into plain paragraphs itself).
using System;
using System.Collections.Generic;
using C1.Silverlight.RichTextBox.Documents;

namespace C1.Silverlight.RichTextBox
{
    public abstract class C1HtmlNode
    {
        public C1HtmlElement Parent { get; internal set; }
    }

    public class C1HtmlText : C1HtmlNode
    {
        public C1HtmlText(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }

    public class C1HtmlElement : C1HtmlNode
    {
        private readonly List<C1HtmlNode> children = new List<C1HtmlNode>();
        private readonly Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public C1HtmlElement(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public Dictionary<string, string> Attributes
        {
            get { return attributes; }
        }

        public IList<C1HtmlNode> Children
        {
            get { return children; }
        }

        public void Add(C1HtmlNode node)
        {
            if (node.Parent != null)
                node.Parent.Remove(node);
            node.Parent = this;
            children.Add(node);
        }

        public void Remove(C1HtmlNode node)
        {
            if (children.Remove(node))
                node.Parent = null;
        }
    }

    public class ConvertingHtmlNodeEventArgs : EventArgs
    {
        public ConvertingHtmlNodeEventArgs(C1HtmlNode htmlNode, C1TextElement parent)
        {
            HtmlNode = htmlNode;
            Parent = parent;
        }

        public C1HtmlNode HtmlNode { get; private set; }

        public C1TextElement Parent { get; private set; }

        public bool Handled { get; set; }
    }

    public class ConvertingTextElementEventArgs : EventArgs
    {
        public ConvertingTextElementEventArgs(C1TextElement textElement, C1HtmlElement parent)
        {
            TextElement = textElement;
            Parent = parent;
        }

        public C1TextElement TextElement { get; private set; }

        public C1HtmlElement Parent { get; private set; }

        public bool Handled { get; set; }
    }

    public class ConvertedTextElementEventArgs : EventArgs
    {
        public ConvertedTextElementEventArgs(C1TextElement textElement, IEnumerable<C1HtmlNode> htmlNodes)
        {
            TextElement = textElement;
            HtmlNodes = htmlNodes;
        }

        public C1TextElement TextElement { get; private set; }

        public IEnumerable<C1HtmlNode> HtmlNodes { get; private set; }
    }

    public class HtmlFilter
    {
        public event EventHandler<ConvertingHtmlNodeEventArgs> ConvertingHtmlNode;
        public event EventHandler<ConvertingTextElementEventArgs> ConvertingTextElement;
        public event EventHandler<ConvertedTextElementEventArgs> ConvertedTextElement;
    }
}
