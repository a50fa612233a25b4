/*
 * Asks for an optional decimal in an OK/Cancel dialog, where an empty box means no value.
 */
using System;
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;
using Welnotec.Controls.Actions.Interfaces;

namespace Welnotec.Host.Actions.UI
{
    public class GetNullableDecimalActionDialog : OKCancelDialog, IGetNullableDecimalActionDialog
    {
        private NullableNumericBox _editor;

        public void SetupDialog(string title, string label, decimal? currentAnswer)
        {
            _editor = new NullableNumericBox() { AllowDecimal = true, Value = currentAnswer };
            base.SetupDialog(title, label, _editor);
        }

        public decimal? GetAnswer()
        {
            // A boxed decimal is returned as is, any other non-null value goes through
            // Convert.ToDecimal, and null stays null.
            return _editor.Value as decimal? ?? (_editor.Value != null? Convert.ToDecimal(_editor.Value):null as decimal?);
        }
    }
}
