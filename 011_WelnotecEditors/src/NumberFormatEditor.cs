using System.Windows;
using System.Windows.Data;
using Welnotec.Editors.Controls;

namespace Welnotec.Editors
{
    public class NumberFormatEditor : LabeledEditorBase
    {

        private NumberFormatControl control;

        /// <summary>
        /// The format string is edited in the control; changes reach the stored value through a
        /// binding, not an event.
        /// </summary>
        public NumberFormatEditor()
        {
            control = new NumberFormatControl();
            base.Content = control;

            Binding b = new Binding("FormatString")
            {
                Source = control,
            };

            // An attached property bound to the control's FormatString, whose change callback
            // writes the value back whenever the format changes.
            editors.Add(control, this);
            control.SetBinding(listener, b);
        }

        // The listener is registered once (a name is registered once per owner type); its callback
        // finds the editor of the control that changed.
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, NumberFormatEditor> editors = new System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, NumberFormatEditor>();
        private static readonly DependencyProperty listener = System.Windows.DependencyProperty.RegisterAttached("ListenAttachedFormatString", typeof(string), typeof(NumberFormatEditor),
            new PropertyMetadata((d, args) =>
            {
                NumberFormatEditor editor;
                if (editors.TryGetValue(d, out editor))
                    editor.WriteValue();
            }));

        public override void ReadValue()
        {
            // A value that is not a string makes this cast throw.
            control.FormatString = (string)GetValue();
        }

        private void WriteValue()
        {
            SetValue(control.FormatString);
        }
    }
}
