using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NorbeTix.UI.Controls.RichText;

namespace Welnotec.Components.CMS
{
    /// <summary>
    /// Editor of one CMS area, bound to a CmsContentEditorTextArea: its label, then a text box for
    /// plain text (or raw HTML), or the rich text editor for an HTML area, with a switch between
    /// the rich editor and the raw HTML.
    /// </summary>
    public class CMSEditArea : UserControl
    {
        internal readonly RichTextEditor htmlEditor = new RichTextEditor();
        private readonly TextBox textBox = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap };
        private readonly CheckBox rawHtmlBox = new CheckBox { Content = "Show raw HTML" };
        private CmsContentEditorTextArea data;

        public CMSEditArea()
        {
            var label = new TextBlock();
            label.SetBinding(TextBlock.TextProperty, new Binding("Label"));
            textBox.SetBinding(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay });
            rawHtmlBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("ShowRawHtml") { Mode = BindingMode.TwoWay });
            htmlEditor.SetBinding(UIElement.VisibilityProperty, new Binding("HtmlEditorVisibility"));

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(label);
            header.Children.Add(rawHtmlBox);
            grid.Children.Add(header);
            Grid.SetRow(textBox, 1);
            Grid.SetRow(htmlEditor, 1);
            grid.Children.Add(textBox);
            grid.Children.Add(htmlEditor);
            this.Content = grid;

            this.DataContextChanged += (s, e) => Attach(e.NewValue as CmsContentEditorTextArea);
        }

        /// <summary>
        /// The area's slot: 0 title, 1 description, 2 or more a content area.
        /// </summary>
        public int Number { get; set; }

        public CmsContentEditorTextArea Data
        {
            get { return data; }
        }

        /// <summary>
        /// The edited text: the rich editor's content for an HTML area shown in the rich editor,
        /// else the text box's value.
        /// </summary>
        public string GetEditedContent()
        {
            if (data != null && data.IsHtml && !data.ShowRawHtml)
                return htmlEditor.XmlText;
            return data == null ? textBox.Text : data.Value;
        }

        private void Attach(CmsContentEditorTextArea area)
        {
            if (data != null)
                data.PropertyChanged -= OnDataPropertyChanged;
            data = area;
            if (data != null)
                data.PropertyChanged += OnDataPropertyChanged;
            UpdateVisibility();
        }

        /// <summary>
        /// Switching to raw HTML puts the rich editor's content into the text box, and back.
        /// </summary>
        private void OnDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShowRawHtml" && data.IsHtml)
            {
                if (data.ShowRawHtml)
                    data.Value = htmlEditor.XmlText;
                else
                    htmlEditor.XmlText = data.Value;
            }
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            bool isHtml = data != null && data.IsHtml;
            rawHtmlBox.Visibility = isHtml ? Visibility.Visible : Visibility.Collapsed;
            textBox.Visibility = isHtml && !data.ShowRawHtml ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
