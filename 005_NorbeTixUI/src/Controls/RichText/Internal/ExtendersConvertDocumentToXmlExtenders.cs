/*
 * Writes a BlockCollection out as the html/body/p/span markup that ConvertXmlToDocumentExtenders
 * reads. Each Paragraph becomes a p, and each Run becomes a span holding its text. An
 * InlineUIContainer whose child is an IRichUIElement becomes that element's own XML, and other
 * blocks and inlines are skipped. Formatting goes into a style attribute through
 * RichTextAttributes, and a document with no non-empty paragraph gives an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Documents;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    internal static class ExtendersConvertDocumentToXmlExtenders
    {
        internal static string ConvertToXml(this BlockCollection blocks)
        {
            // If there are no paragraphs at all, All is true, so a collection holding only
            // non-paragraph blocks also returns "". Paragraphs that contain only spaces give ""
            // too.
            if (blocks == null || blocks.Count == 0 || blocks.OfType<Paragraph>().All(p => IsEmpty(p)))
                return string.Empty;

            var doc = new XElement("html");
            var body = new XElement("body");
            doc.Add(body);

            if (blocks != null)
                foreach (var block in blocks)
                {
                    var element = block.ConvertToXml();
                    if (element == null) continue;
                    body.Add(element);
                }

            return doc.ToString(SaveOptions.OmitDuplicateNamespaces);
        }

        private static bool IsEmpty(this Block block)
        {
            if (block == null)
                return true;

            if (!(block is Paragraph))
                return true;

            Paragraph paragraph = (Paragraph)block;

            // A paragraph counts as empty when it has no inlines or every inline is empty.
            return paragraph.Inlines == null
                || paragraph.Inlines.Count == 0
                || paragraph.Inlines.All(i => i.IsEmpty());
        }

        private static bool IsEmpty(this Inline inline)
        {
            if (inline == null)
                return true;

            // Only a Run whose text is null or whitespace counts as empty. UI containers and any
            // other inline type count as content, so a paragraph holding just a LineBreak is kept.
            if (inline is Run)
            {
                var run = (Run)inline;
                return string.IsNullOrWhiteSpace(run.Text);
            }

            if (inline is InlineUIContainer)
            {
                return false;
            }

            return false;
        }

        private static XElement ConvertToXml(this Block block)
        {
            // Non-paragraph blocks return null, and the caller skips them.
            if (!(block is Paragraph))
                return null;

            var element = new XElement("p");

            Paragraph paragraph = (Paragraph)block;
            foreach (var inline in paragraph.Inlines)
            {
                var e = inline.ConvertToXml();

                if (e == null) continue;

                element.Add(e);
            }

            return element;
        }

        /// <summary>
        /// Yields XML lazily for each inline that converts. A null collection yields nothing.
        /// </summary>
        public static IEnumerable<XElement> ConvertToXml(this InlineCollection inlines)
        {
            if (inlines != null)
                foreach (var inline in inlines)
                {
                    var element = inline.ConvertToXml();
                    if (element != null)
                        yield return element;
                }
        }

        private static XElement ConvertToXml(this Inline inline)
        {
            if (inline is Run)
            {
                Run run = (Run)inline;
                // XElement escapes characters such as < and & in the run text when the XML is
                // written.
                XElement element = new XElement("span", run.Text);

                return element.ApplySettings(inline);
            }

            if (inline is InlineUIContainer)
            {
                InlineUIContainer container = (InlineUIContainer)inline;
                // A container whose child is not an IRichUIElement falls through and produces
                // nothing.
                var ruiContainer = container.Child as IRichUIElement;
                if (ruiContainer != null)
                {
                    return ruiContainer.GetElement().ApplySettings(inline);
                }
            }

            return null;
        }


        private static XElement ApplySettings(this XElement element, TextElement text)
        {
            // No style attribute is written when the RichTextAttributes string is blank, so
            // unformatted runs stay as bare spans.
            RichTextAttributes attrs = RichTextAttributes.FillFrom(text);

            var styleAttr = attrs.ToString();

            if (!string.IsNullOrWhiteSpace(styleAttr))
                element.SetAttributeValue("style", styleAttr);

            return element;
        }
    }
}
