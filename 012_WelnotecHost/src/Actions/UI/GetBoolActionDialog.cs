/*
 * Asks the user for a yes/no value through a checkbox hosted in an OK/Cancel dialog. SetupDialog
 * must run before GetAnswer, since it creates the checkbox that GetAnswer reads.
 */
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;
using Welnotec.Controls.Actions.Interfaces;

namespace Welnotec.Host.Actions.UI
{
    public class GetBoolActionDialog : OKCancelDialog, IGetBoolActionDialog
    {
        private CheckBox cbEditor;

        public void SetupDialog(string title, string label, bool currentAnswer)
        {
            // The label becomes the checkbox content and the base dialog gets no separate label,
            // so the text shows once, beside the box.
            cbEditor = new CheckBox()
                           {
                               IsChecked = currentAnswer,
                               IsThreeState = false,
                               Content = label,
                               VerticalAlignment = System.Windows.VerticalAlignment.Top,
                               VerticalContentAlignment = System.Windows.VerticalAlignment.Top,
                               MinHeight = ActionSizeHelper.DEFAULT_EDITOR_HEIGHT,
                           };
            base.SetupDialog(title, null, cbEditor);
        }

        public bool GetAnswer()
        {
            // IsThreeState is false and the box starts from a plain bool, so IsChecked holds true
            // or false here.
            return cbEditor.IsChecked.Value;
        }
    }
}
