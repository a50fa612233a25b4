/*
 * Asks the user for a date and time through a picker in an OK/Cancel dialog, preloaded with the
 * current answer.
 */
using Welnotec.Editors.Controls;
using NorbeTix.UI.Dialogs;
using Welnotec.Controls.Actions.Interfaces;

namespace Welnotec.Host.Actions.UI
{
    public class GetDateTimeActionDialog : OKCancelDialog, IGetDateTimeActionDialog
    {
        private DateTimePicker editor;
        public void SetupDialog(string title, string label, System.DateTime currentAnswer)
        {
            editor = new DateTimePicker(){SelectedDateTime = currentAnswer,
                MinimumHeight = 25
            };

            base.SetupDialog(title, label, editor);
        }

        public System.DateTime GetAnswer()
        {
            if (editor.SelectedDateTime != null)
            {
                return editor.SelectedDateTime.Value;
            }
            // With no selection the answer is DateTime.MinValue, so callers get a value rather
            // than null.
            return System.DateTime.MinValue;
        }
    }
}
