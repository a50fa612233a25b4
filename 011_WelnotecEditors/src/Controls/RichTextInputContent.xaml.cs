/*
 * Builds, in code, the body of a rich text input window: an editor filling the top of a two-row
 * grid, with a right-aligned row of OK and Cancel buttons beneath it. It adds no click handling of
 * its own. The editor and both buttons are public fields, so a host can wire them up and read the
 * text. Through ISilverWindowContent it reports a fixed title and default size, and allows the
 * window to be maximized, resized, moved and closed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.RichText;


namespace Welnotec.Editors.Controls
{
    public class RichTextInputContent : UserControl, ISilverWindowContent
    {
        public RichTextEditor richTextEditor;
        public Button oKButton;
        public Button cancelButton;
        public StackPanel stackPanel;

        Grid root;
        public RichTextInputContent()
        {
            root = new Grid();
            Content = root;

            // The star row takes all the height left over by the auto-sized button row. The editor
            // therefore grows with the window while the buttons keep their natural height.
            root.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star)
            });
            root.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });

            root.Children.Add(richTextEditor = new RichTextEditor()
            {
                ToolbarDisplayMode = ToolbarDisplayMode.Always
            });
            richTextEditor.VerticalAlignment = VerticalAlignment.Stretch;
            richTextEditor.HorizontalAlignment = HorizontalAlignment.Stretch;
            richTextEditor.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            richTextEditor.VerticalContentAlignment = VerticalAlignment.Stretch;
            richTextEditor.SetValue(Grid.RowProperty, 0);

 
            root.Children.Add(stackPanel = new StackPanel());
            stackPanel.HorizontalAlignment = HorizontalAlignment.Right;
            stackPanel.Orientation = Orientation.Horizontal;
            stackPanel.SetValue(Grid.RowProperty, 1);
            // The zero right margin puts the Cancel button flush with the edge, and the OK
            // button's 10-pixel right margin spaces the pair.
            stackPanel.Margin = new Thickness(5, 5, 0, 5);
            stackPanel.Children.Add(oKButton = new Button());
            oKButton.VerticalAlignment = VerticalAlignment.Stretch;
            oKButton.HorizontalAlignment = HorizontalAlignment.Stretch;
            oKButton.Height = 22;
            oKButton.Width = 77;
            // The caption comes from a translation key rather than from Content, so the text shown
            // depends on the translation lookup.
            NorbeTix.UI.LocalServices.TranslationHelper.SetTranslationKey(oKButton, "OK");
            oKButton.Margin = new Thickness(0, 0, 10, 0);
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(oKButton, "Button");

            stackPanel.Children.Add(cancelButton = new Button());
            cancelButton.VerticalAlignment = VerticalAlignment.Stretch;
            cancelButton.HorizontalAlignment = HorizontalAlignment.Stretch;
            cancelButton.Height = 22;
            cancelButton.Width = 77;
            NorbeTix.UI.LocalServices.TranslationHelper.SetTranslationKey(cancelButton, "Cancel");
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(cancelButton, "Button");
        }

        #region ISilverWindowContent Members

        public bool? CanMaximize
        {
            get { return true; }
        }

        public bool? CanResize
        {
            get { return true; }
        }

        public bool? CanMove
        {
            get { return true; }
        }

        public bool? CanClose
        {
            get { return true; }
        }

        public bool? AutoFocusContent
        {
            // Null rather than true or false, so this content states no preference about focusing.
            get { return null; }
        }

        public string WindowTitle
        {
            get { return "Rich Text Input"; }
        }

        public Size? DefaultWindowSize
        {
            // Width 618 and height 270.
            get { return new Size(618, 270); }
        }

        #endregion
    }
}
