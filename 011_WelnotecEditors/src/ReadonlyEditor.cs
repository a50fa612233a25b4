/*
 * Shows a property value as read-only text in a themed TextBlock that wraps lines and trims with a
 * word ellipsis, formatting whatever GetValue returns.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Welnotec.Editors
{
    public sealed class ReadonlyEditor : LabeledEditorBase
    {
        private TextBlock box;

        public ReadonlyEditor()
        {
            box = new TextBlock()
            {
                TextWrapping = TextWrapping.Wrap,
                TextTrimming = TextTrimming.WordEllipsis,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
            };
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(box, "EditorTextLabel");
            Content = box;
        }

        public override void ReadValue()
        {
            // String.Format turns a null value into an empty string instead of throwing.
            box.Text = String.Format("{0}", GetValue());
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size rval = base.MeasureOverride(availableSize);
            // Keeps the measured height but caps the reported width at 50: a measured width of 200
            // is reported as 50, and a width of 30 stays 30.
            return new Size(Math.Min(rval.Width, 50), rval.Height);
        }
    }
}
