/*
 * Hosts editor content in an OK/Cancel dialog and decides whether the dialog may close. OK and
 * Cancel run AcceptDialog and CancelDialog. These ask the content for validation messages when it
 * implements IValidableEditor. With no messages, the hosting OKCancelDialog gets DialogResult true
 * or false; otherwise the messages are shown in a warning MessageDialog held in CurrentDialog.
 * While that warning is open, accepting does nothing and cancelling closes the warning; when it
 * closes, focus returns to the panel.
 */
namespace NorbeTix.UI.Dialogs
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using DecisionsFramework.Localize;
    using DecisionsFramework.Utilities;

    /// <summary>
    /// A dialog with OK and Cancel buttons, containing the given object as
    /// its content.
    /// </summary>
    public partial class OKCancelPanel : UserControl
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public OKCancelPanel()
        {
            InitializeComponent();
            this.CancelButton.Click += this.CancelButton_Click;
            this.OKButton.Click += this.OKButton_Click;
        }

        private OKCancelDialog window;
        /// <summary>
        /// Get or set the dialog containing this editor
        /// </summary>
        protected internal OKCancelDialog Window
        {
            get
            {
                return this.window;
            }
            set
            {
                // Detaches from the previous dialog before attaching to the new one, so the panel
                // is content of at most one OKCancelDialog; assigning the same dialog again is
                // ignored.
                if (this.window != value)
                {
                    if (this.window != null)
                    {
                        this.window.Content = null;
                    }
                    this.window = value;
                    if (this.window != null)
                    {
                        this.window.Content = this;
                    }
                }
            }
        }

        /// <summary>
        /// Get or set the content of this dialog
        /// </summary>
        public virtual object DialogContent
        {
            get
            {
                return this.dialogContent.Content;
            }
            set
            {
                this.dialogContent.Content = value;
            }
        }

        private MessageDialog currentDialog;
        internal MessageDialog CurrentDialog
        {
            get
            {
                return this.currentDialog;
            }
            set
            {
                // Unhooks the previous warning's ClosedEvent so that a replaced dialog cannot
                // clear the new one when it closes.
                if (this.currentDialog != null)
                {
                    this.currentDialog.ClosedEvent = null;
                }
                this.currentDialog = value;
                if (this.currentDialog != null)
                {
                    this.currentDialog.ClosedEvent = this.OnMessageDialogClosed;
                    this.currentDialog.Loaded += (s, e) => this.currentDialog.Focus();
                }
            }
        }

        /// <summary>
        /// Runs when the warning closes: unhooks and clears it so AcceptDialog and CancelDialog
        /// work again, then focuses the panel.
        /// </summary>
        private void OnMessageDialogClosed(object sender, MessageDialogEventArgs e)
        {
            this.currentDialog.ClosedEvent = null;
            this.currentDialog = null;
            this.Focus();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.AcceptDialog();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.CancelDialog();
        }

        internal void AcceptDialog()
        {
            if (this.CurrentDialog != null) return;

            // Validate(true) is used here and Validate(false) on cancel; when the content is not
            // an IValidableEditor, the message list stays empty.
            IValidableEditor validableEditor = this.DialogContent as IValidableEditor;
            string[] validationMessages = new string[0];
            if (validableEditor != null)
            {
                validationMessages = validableEditor.Validate(true);
            }
            // The dialog's IsAccepted check runs after validation; when it returns false nothing
            // happens and no warning is shown, even if there are messages. Window must be set
            // before OK is pressed.
            if (this.Window.IsAccepted())
            {
                if (ArrayUtilities.IsEmpty(validationMessages))
                {
                    // Dialog accepted
                    this.Window.DialogResult = true;
                }
                else
                {
                    // Messages are joined one per line, e.g. two messages A and B become "A\nB";
                    // the dialog stays open.
                    this.CurrentDialog = MessageDialog.Warn(string.Join("\n", validationMessages));
                }
            }
        }

        internal void CancelDialog()
        {
            // Cancel first dismisses an open warning instead of closing the dialog; a second
            // Cancel then cancels.
            if (this.CurrentDialog != null)
            {
                if (this.CurrentDialog.Window != null)
                    this.CurrentDialog.Window.Close();
            }
            else
            {
                string[] validationMessages = new string[0];
                IValidableEditor validableEditor = this.DialogContent as IValidableEditor;
                if (validableEditor != null)
                {
                    validationMessages = validableEditor.Validate(false);
                }
                // Unlike AcceptDialog, cancelling does not consult IsAccepted, but messages from
                // Validate(false) still block closing.
                if (ArrayUtilities.IsEmpty(validationMessages))
                {
                    // Dialog cancelled
                    this.Window.DialogResult = false;
                }
                else
                {
                    this.CurrentDialog = MessageDialog.Warn(string.Join("\n", validationMessages));
                }
            }
        }
    }
}
