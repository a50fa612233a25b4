/*
 * Turns stored markup into the paragraphs of a BlockCollection. FillFromXml clears the collection
 * first. Input that does not start with "<html>" becomes one plain-text paragraph. Otherwise the
 * markup is parsed as XML, and each p under body becomes a Paragraph through ParseParagraph and
 * AddElementToParagraph. These walk the nodes recursively: text becomes styled Runs, spans are
 * flattened into the same paragraph, br becomes a LineBreak and other elements go to
 * RichUIElementFactory. Markup that is not well-formed XML, or has no body, leaves the collection
 * empty.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Windows.Documents;
using System.Windows;
using System.IO;
using System.Xml;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    internal static class ConvertXmlToDocumentExtenders
    {
        internal static void FillFromXml(this BlockCollection blocks, string xml, bool runtime)
        {
            blocks.Clear();

            if (string.IsNullOrWhiteSpace(xml))
                return;


            // The check is case-sensitive and needs "<html>" at the very start. Leading whitespace
            // or attributes on the html tag therefore make the whole string one literal run.
            if (!xml.StartsWith("<html>"))
            {
                // just raw text...
                Paragraph paragraph = new Paragraph();


                paragraph.Inlines.Add(new Run
                {
                    Text = xml
                });
                blocks.Add(paragraph);
            }
            else
            {
                // html...

                // regex necessary to preserve all blank space inside span tags
                xml = Regex.Replace(xml, @"(?<=<span[^>]*?>)\s*(?=</span>)", 
                               match => match.Value.Replace(" ", "&#160;"), RegexOptions.IgnoreCase);

                // "&nbsp;" is not a defined XML entity and "<br>" is not closed, so both are
                // rewritten before parsing.
                TextReader reader = new StringReader(xml.Replace("&nbsp;", " ").Replace("<br>", "<br/>")); //Must close all tags
   

                XElement body = null;
                try
                {
                    // Element("body") looks only at direct children of the root element. A parse
                    // error is caught and handled the same way as a missing body.
                    body = XElement.Load(reader, LoadOptions.PreserveWhitespace).Element("body");
                }
                catch (XmlException)
                {
                    body = null;
                }

                if (body == null) return; // no main xml body element

                // A body with no child elements becomes a single paragraph of its text. When child
                // elements exist, only top-level p elements are used, and text sitting directly in
                // body is dropped.
                if (body.HasElements)
                {
                    foreach (var item in body.Elements())
                    {
                        if (item.Name != "p")
                            continue;

                        blocks.Add(ParseParagraph(item, runtime));
                    }
                }
                else
                {
                    blocks.Add(ParseParagraph(body, runtime));
                }
            }
        }

        private static Paragraph ParseParagraph(this XElement root, bool runtime)
        {
            Paragraph paragraph = new Paragraph();

            AddElementToParagraph(paragraph, root, runtime);

            return paragraph;
        }

        private static void AddElementToParagraph(Paragraph paragraph, XElement root, bool runtime)
        {
            foreach (var node in root.Nodes())
            {
                // Each text node is styled from the style attribute of its parent element, so a
                // span's formatting reaches the text inside it.
                if (node.NodeType == XmlNodeType.Text)
                {
                    XText textElm = node as XText;

                    // Empty text nodes add no run, but whitespace-only ones still do.
                    if (!string.IsNullOrEmpty(textElm.Value))
                    {
                        Run run = new Run
                        {
                            Text = textElm.Value.Unescape()
                        };

                        paragraph.Inlines.Add(run.ApplyAttributes(textElm.Parent));
                    }

                    continue;
                }

                if (node.NodeType == XmlNodeType.Element)
                {
                    XElement element = node as XElement;

                    if (element.Name == "p") {
                        AddElementToParagraph(paragraph, element, runtime);
                    }
                    if (element.Name == "span")
                    {
                        // A span adds no inline of its own; its children are added straight into
                        // the current paragraph.
                        AddElementToParagraph(paragraph, element, runtime);
                    }
                    else if (element.Name == "br")
                    {
                        paragraph.Inlines.Add(new LineBreak());
                    }
                    else // our weird stuff
                    {
                        // The factory's result is added to the paragraph so such elements show up
                        // in the document; unknown tags (null) add nothing.
                        UIElement uiElement = RichUIElementFactory.Create(element);
                        if (uiElement != null)
                            paragraph.Inlines.Add(uiElement);
                    }
                }
            }
        }

        private static Inline ApplyAttributes(this Inline inline, XElement element)
        {
            // The element's style attribute is read into RichTextAttributes and copied onto the
            // inline. The same inline is returned so it can be added in one expression.
            RichTextAttributes attrs = RichTextAttributes.FillFrom(element, "style");
            attrs.Fill(inline);

            return inline;
        }

        private static string Unescape(this string text)
        {
            // Turns the lt_ and gt_ placeholders back into angle brackets; for example "a lt_ b"
            // becomes "a < b".
            var result = text.Replace("lt_", "<");
            result = result.Replace("gt_", ">");

            return result;
        }
    }
}
