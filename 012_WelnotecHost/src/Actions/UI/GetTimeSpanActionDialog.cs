/*
 * Asks the user for a time span through a timespan editor in an OK/Cancel dialog, preloaded with
 * the current answer. GetAnswer reads the editor's value, so SetupDialog must run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;
using Welnotec.Controls.Actions.Interfaces;
using Welnotec.Controls.Editors;

namespace Welnotec.Host.Actions.UI
{
    public class GetTimeSpanActionDialog : OKCancelDialog, IGetTimeSpanActionDialog
    {
        private TimespanEditor editor;
        public void SetupDialog(string title, string label, TimeSpan currentAnswer)
        {
            editor = new TimespanEditor()
            { EditorValue = currentAnswer };
            base.SetupDialog(title, label, editor);
        }

        public TimeSpan GetAnswer()
        {
            return editor.EditorValue; 
        }
    }
}
