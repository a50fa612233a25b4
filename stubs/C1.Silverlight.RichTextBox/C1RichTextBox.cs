// Stands in for ComponentOne's C1.Silverlight.RichTextBox.C1RichTextBox editor control. It holds the HTML and text it is
// given, a document tree that follows the HTML plainly (a paragraph of text per block), a selection and the settings.
// It shows its plain text in a text box; typed text becomes the HTML (a paragraph a line). It lays out nothing else.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.Silverlight.RichTextBox.Documents;
using C1.Silverlight.SpellChecker;

namespace C1.Silverlight.RichTextBox
{
    public partial class C1RichTextBox : Control
    {
        public static readonly DependencyProperty HtmlProperty =
            DependencyProperty.Register("Html", typeof(string), typeof(C1RichTextBox), new PropertyMetadata(string.Empty, OnContentChanged));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(C1RichTextBox), new PropertyMetadata(string.Empty, OnContentChanged));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(C1RichTextBox), new PropertyMetadata(false));

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(C1RichTextBox), new PropertyMetadata(TextWrapping.Wrap));

        private readonly C1Document document = new C1Document();
        private readonly DocumentHistory documentHistory = new DocumentHistory();
        private readonly HtmlFilter htmlFilter = new HtmlFilter();
        private readonly C1TextViewManager viewManager = new C1TextViewManager();
        private C1TextRange selection;

        public C1RichTextBox()
        {
            selection = new C1TextRange(document.ContentStart, document.ContentStart);
            FrameworkElementFactory box = new FrameworkElementFactory(typeof(TextBox));
            box.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("Text") { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent, Mode = System.Windows.Data.BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            box.SetBinding(TextBox.IsReadOnlyProperty, new System.Windows.Data.Binding("IsReadOnly") { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            box.SetBinding(TextBox.TextWrappingProperty, new System.Windows.Data.Binding("TextWrapping") { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            box.SetValue(TextBox.AcceptsReturnProperty, true);
            box.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            Template = new ControlTemplate(typeof(C1RichTextBox)) { VisualTree = box };
            Focusable = false;
        }

        public event EventHandler<C1TextChangedEventArgs> TextChanged;
        public event EventHandler<ClipboardEventArgs> ClipboardPasting;

        public string Html
        {
            get { return (string)GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        public C1SpellChecker SpellChecker { get; set; }

        public C1Document Document
        {
            get { return document; }
        }

        public C1TextRange Selection
        {
            get { return selection; }
            set { selection = value ?? new C1TextRange(document.ContentStart, document.ContentStart); }
        }

        public DocumentHistory DocumentHistory
        {
            get { return documentHistory; }
        }

        public HtmlFilter HtmlFilter
        {
            get { return htmlFilter; }
        }

        public C1TextViewManager ViewManager
        {
            get { return viewManager; }
        }

        public double HorizontalOffset { get; set; }

        public double VerticalOffset { get; set; }

        /// <summary>The HTML in the given encoding; the stand-in keeps one form of it.</summary>
        public string GetHtml(HtmlEncoding encoding)
        {
            return Html;
        }

        /// <summary>Without a layout every point maps to the start of the document.</summary>
        public C1TextPointer GetPositionFromPoint(Point point)
        {
            return document.ContentStart;
        }

        private bool loadingHtml;

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1RichTextBox box = (C1RichTextBox)d;
            if (box.loadingHtml)
                return;
            if (e.Property == HtmlProperty)
            {
                // The plain text follows the HTML (its paragraphs, one a line); one TextChanged is raised.
                box.loadingHtml = true;
                box.SetCurrentValue(TextProperty, box.LoadHtml((string)e.NewValue));
                box.loadingHtml = false;
            }
            else if (e.Property == TextProperty)
            {
                // Typed text becomes the HTML: a paragraph a line.
                string text = (string)e.NewValue ?? string.Empty;
                string html = text.Length == 0 ? string.Empty : string.Concat(Regex.Split(text, "\r?\n").Select(line => "<p>" + WebUtility.HtmlEncode(line) + "</p>"));
                box.loadingHtml = true;
                box.SetCurrentValue(HtmlProperty, html);
                box.LoadHtml(html);
                box.loadingHtml = false;
            }
            if (box.TextChanged != null)
                box.TextChanged(box, new C1TextChangedEventArgs());
        }

        /// <summary>
        /// Rebuilds the document from the HTML: each block (paragraph, div, heading, list item, table row or
        /// line break) with text becomes a paragraph holding that text; HTML without text leaves no blocks.
        /// Returns the paragraphs' texts, one a line.
        /// </summary>
        private string LoadHtml(string html)
        {
            List<string> texts = new List<string>();
            document.Children.Clear();
            string body = Regex.Replace(html ?? string.Empty, @"<(head|style|script)\b.*?</\1\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (string block in Regex.Split(body, @"<\s*/?\s*(?:p|div|h[1-6]|li|tr|br)\b[^>]*>", RegexOptions.IgnoreCase))
            {
                string text = Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(block, "<[^>]*>", string.Empty)), @"\s+", " ").Trim();
                if (text.Length == 0)
                    continue;
                C1Paragraph paragraph = new C1Paragraph();
                paragraph.Inlines.Add(new C1Run { Text = text });
                document.Blocks.Add(paragraph);
                texts.Add(text);
            }
            selection = new C1TextRange(document.ContentStart, document.ContentStart);
            return string.Join(Environment.NewLine, texts);
        }
    }

    public class C1TextChangedEventArgs : EventArgs
    {
    }

    public class ClipboardEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    /// <summary>Maps between screen points and document positions. With no layout there are no element boxes.</summary>
    public class C1TextViewManager
    {
        public Point GetPointFromMouseEvent(UIElement relativeTo, MouseEventArgs e)
        {
            return e.GetPosition(relativeTo);
        }

        public C1TextElement GetElementFromPoint(Point point)
        {
            return null;
        }

        public Rect GetRectFromPosition(C1TextPointer position)
        {
            return new Rect();
        }
    }
}
