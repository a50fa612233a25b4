/*
 * Rule item that creates and disposes its own editor, placed against a target element.
 */
using System.Windows;

namespace Welnotec.Designers.Rules.Models
{
    public interface IEditableRuleItem
    {
        UIElement StickToTarget { get; }

        UIElement CreateEditor();

        void DisposeEditor(UIElement editor);
    }
}
