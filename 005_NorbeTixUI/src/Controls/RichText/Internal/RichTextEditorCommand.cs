/*
 * Wraps an action on a C1RichTextBox text range as an ICommand that buttons can bind to. The
 * command can run only when both the box and the action are set, and setting either one raises
 * CanExecuteChanged. Execute either passes the whole selection to the action once, or optionally
 * trims runs first and then calls the action for each edit range. Afterwards it runs an optional
 * refresh callback.
 */
using C1.Silverlight.RichTextBox;
using C1.Silverlight.RichTextBox.Documents;
using System;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    public class RichTextEditorCommand : ICommand
    {
        private Action<C1TextRange> action;

        private C1RichTextBox richTextBox;

        private EventHandler canExecuteChanged;

        private Action updateAction;

        private bool trimRuns;
        
        private bool isChangingSelection;

        public RichTextEditorCommand()
        {
        }

        public C1RichTextBox RichTextBox
        {
            get
            {
                return this.richTextBox;
            }

            set
            {
                this.richTextBox = value;
                this.OnCanExecuteChanged();
            }
        }

        public Action<C1TextRange> Action
        {
            get
            {
                return this.action;
            }

            set
            {
                this.action = value;
                this.OnCanExecuteChanged();
            }
        }

        public Action UpdateAction
        {
            get { return updateAction; }
            set { updateAction = value; }
        }

        public bool TrimRuns
        {
            get { return trimRuns; }
            set { trimRuns = value; }
        }

        public bool IsChangingSelection
        {
            get { return isChangingSelection; }
            set { isChangingSelection = value; }
        }

        public bool CanExecute(object parameter)
        {
            return this.Action != null && this.RichTextBox != null;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                this.canExecuteChanged = (EventHandler)Delegate.Combine(this.canExecuteChanged, value);
            }

            remove
            {
                this.canExecuteChanged = (EventHandler)Delegate.Remove(this.canExecuteChanged, value);
            }
        }

        public void Execute(object parameter)
        {
            C1TextRange range;
            // The history group is opened before any edit and disposed in the finally block, so it
            // is closed even when the action throws. Execute relies on CanExecute having ensured
            // that RichTextBox is not null.
            DocumentHistoryGroup group = new DocumentHistoryGroup(this.RichTextBox.DocumentHistory);

            try
            {
                if (IsChangingSelection)
                {
                    // In selection-changing mode the action gets the live Selection once, and the
                    // box is not refocused.
                    this.action(this.RichTextBox.Selection);
                }
                else
                {
                    if (TrimRuns)
                    {
                        range = RichTextBox.Selection;
                        range.TrimRuns();
                        // The trimmed range is assigned back so that EditRanges below is taken
                        // from the trimmed selection.
                        RichTextBox.Selection = range;
                    }
                    foreach (C1TextRange editRange in RichTextBox.Selection.EditRanges)
                    {
                        this.action(editRange);
                    }

                    this.RichTextBox.Focus();
                }
            }
            finally
            {
                group.Dispose();
            }

            // Runs only after the history group is closed, and it is skipped if the action threw,
            // because the exception leaves the method at the finally block.
            if (this.UpdateAction != null)
            {
                this.UpdateAction();
            }
        }

        private void OnCanExecuteChanged()
        {
            if (this.canExecuteChanged != null)
            {
                this.canExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
