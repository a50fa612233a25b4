/*
 * Property editor that edits a char array through one text box. Typed text is split into
 * characters and stored when the box loses focus, and ReadValue fills the box from the stored
 * array. A wrapping hint label sits under the box in a vertical stack, and the label is placed
 * above the editor.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Core;

namespace Welnotec.Editors
{
    public class CharArrayEditor : LabeledEditorBase
    {
        readonly StackPanel layoutRoot;
        readonly TextBox txt;

        public CharArrayEditor() 
        {
            layoutRoot = new StackPanel() { Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
            txt = new TextBox() { Margin = new Thickness(10, 0, 0, 0) };

            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(txt, "PropertyGridTextBox");

            var label = new TextBlock() {Text = "enter a string that will be split into a char array", Margin = new Thickness(10, 2, 0, 0)};

            label.TextWrapping = TextWrapping.Wrap;
            label.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(label, "EditorTextLabel");

            layoutRoot.Children.Add(txt);
            layoutRoot.Children.Add(label);
            Content = layoutRoot;

            // The value is stored only when focus leaves the box, so typing "ab" stores ['a','b']
            // at that point and not after each key.
            txt.LostFocus += OnEditorLostFocus;
        }

        public override NorbeTix.UI.Core.PropertyEditorLabelPlacement LabelPlacement
        {
            get
            {
                return PropertyEditorLabelPlacement.Above;
            }
        }

        void OnEditorLostFocus(object sender, RoutedEventArgs e)
        {
            var characters = txt.Text.ToCharArray();
            SetValue(characters);
        }

        protected override bool ShouldReadValue()
        {
            // Reading is skipped while this control reports focus, so a refresh at that moment
            // does not replace the box's text.
            return !IsFocused;
        }

        public override void ReadValue()
        {
            var characters = GetValue<char[]>();

            // A null stored array shows as an empty box.
            txt.Text = new string(characters ?? new char[0]);
        }
    }
}
