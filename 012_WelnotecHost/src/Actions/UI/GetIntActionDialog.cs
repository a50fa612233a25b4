/*
 * Asks the user for an integer through an up-down editor in an OK/Cancel dialog. The overload with
 * bounds builds a limited editor and lets Enter in it confirm the dialog. The shorter overload
 * builds a default editor without that key handling.
 */
using System.Windows.Input;
using NorbeTix.UI.Dialogs;
using Welnotec.Controls.Actions.Interfaces;
using Welnotec.Controls.Editors;

namespace Welnotec.Host.Actions.UI
{
    public class GetIntActionDialog : OKCancelDialog, IGetIntActionDialog
    {

        private IntUpDown editor;
        private int minValue;
        private int maxValue;

        public void SetupDialog(string title, string label, int currentAnswer, int minValue, int maxValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            editor = new IntUpDown(minValue, maxValue){MinHeight = ActionSizeHelper.DEFAULT_EDITOR_HEIGHT};
            editor.Value = currentAnswer;
            base.SetupDialog(title, label, editor);

            editor.KeyUp += new KeyEventHandler(editor_KeyUp);
        }

        /// <summary>
        /// Only Enter is forwarded to the dialog's OnKeyUp, where the confirm rule lives.
        /// </summary>
        private void editor_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                OnKeyUp(e);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // Ctrl+Enter is left alone; plain Enter confirms the dialog.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0 && e.Key == Key.Enter)
            {
                DialogConfirmed();
            }
        }

        public void SetupDialog(string title, string label, int currentAnswer)
        {
            editor = new IntUpDown {MinHeight = ActionSizeHelper.DEFAULT_EDITOR_HEIGHT};
            editor.Value = currentAnswer;
            base.SetupDialog(title, label, editor);
        }

        public int GetAnswer()
        {
            return editor.Value;
        }
    }
}
