/*
 * Asks for a decimal through a numeric up-down in an OK/Cancel dialog. The editor holds a double,
 * so values are cast to double going in and back to decimal coming out.
 */
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;
using Welnotec.Controls.Actions.Interfaces;

namespace Welnotec.Host.Actions.UI
{
    public class GetDecimalActionDialog : OKCancelDialog, IGetDecimalActionDialog
    {
        private NumericUpDown editor;

        public void SetupDialog(string title, string label, decimal currentAnswer)
        {
            editor = new NumericUpDown {Value = (double) currentAnswer, MinHeight = ActionSizeHelper.DEFAULT_EDITOR_HEIGHT};
            base.SetupDialog(title, label, editor);
        }

        public decimal GetAnswer()
        {
            return (decimal) editor.Value;
        }
    }
}
