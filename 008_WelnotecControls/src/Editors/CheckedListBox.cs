/*
 * ListBox preset for multi-select check-box lists. The constructor applies the shared check-box
 * list style and multiple selection. UpdateCheckBoxListFont builds a new item container style on
 * the shared item style, so every item gets the given font settings.
 */
namespace Welnotec.Controls.Editors
{
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Media;

    public class CheckedListBox : ListBox
    {
        public TextBlock TextBlock { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Null when the template has no part named TextBlock or that part is not a TextBlock.
            this.TextBlock = this.GetTemplateChild("TextBlock") as TextBlock;
        }

        public CheckedListBox()
        {
            this.Style = EditorsResources.CheckBoxListBoxStyle;
            this.SelectionMode = SelectionMode.Multiple;
        }

        public void UpdateCheckBoxListFont(FontFamily fontFamily, double fontSize, FontStyle fontStyle, FontWeight fontWeight, Brush foreground, TextDecorationCollection textDecoration)
        {
            // Underline is handled by choosing a separate base style, not by a setter. Any other
            // decoration value, including null, uses the plain style.
            var baseStyle = (textDecoration == TextDecorations.Underline) ? EditorsResources.CheckBoxListItemStyleWithUnderline : EditorsResources.CheckBoxListItemStyle;

            // A new style is built on each call and replaces ItemContainerStyle as a whole. Its
            // setters override the same properties in the base style.
            Style itemStyle = new Style();
            itemStyle.TargetType = typeof(ListBoxItem);
            itemStyle.BasedOn = baseStyle;

            itemStyle.Setters.Add(new Setter(ListBoxItem.FontFamilyProperty, fontFamily));
            itemStyle.Setters.Add(new Setter(ListBoxItem.FontSizeProperty, fontSize));
            itemStyle.Setters.Add(new Setter(ListBoxItem.FontWeightProperty, fontWeight));
            itemStyle.Setters.Add(new Setter(ListBoxItem.FontStyleProperty, fontStyle));
            itemStyle.Setters.Add(new Setter(ListBoxItem.ForegroundProperty, foreground));
            
            this.ItemContainerStyle = itemStyle;
        }
    }
}
