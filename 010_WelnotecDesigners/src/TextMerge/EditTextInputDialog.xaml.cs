/*
 * Dialog where input values for a text merge are edited before running it. SetEditingContext binds
 * the editor to a remote context and needs a non-empty id. The Run and Close buttons record a
 * Result and then close the window. Ctrl+Enter and Escape close the window through DialogResult
 * instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.Layers;
using Welnotec.Designers.Flows;

namespace Welnotec.Designers.TextMerge
{
    public partial class EditTextInputDialog : SilverChildWindow, IPersistPopupSize
    {
        DataDescription[] inputs;
        protected string editingContext;

        public EditTextInputDialog()
        {
            this.InitializeComponent();
            this.DataContext = this;
            this.DefaultWindowSize = new Size(500, 320);

            this.RunButton.Click += OnRunButtonClicked;
            this.CloseButton.Click += OnCloseButtonClicked;
        }

        public void SetEditingContext(string contextId)
        {
            // A null or empty id throws before the editor is touched.
            if (string.IsNullOrEmpty(contextId))
                throw new ArgumentNullException("contextId");

            this.editingContext = contextId;
            this.editor.SetContextBuilder(new RemoteContextBuilder(contextId, false));
        }

        public EditFlowInputDialogResult Result { get; private set; }

        private void OnRunButtonClicked(object sender, RoutedEventArgs e)
        {
            // Result is set before closing, so code that reacts to the close can read it.
            this.Result = EditFlowInputDialogResult.Run;
            this.window.Close(true);
        }

        private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            this.Result = EditFlowInputDialogResult.Cancel;
            this.window.Close(false);
        }

        #region IPersistPopupSize Members
        public string WindowId
        {
            get { return "EditTextMergeInputDialog"; }
        }
        #endregion

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            if (!e.Handled)
            {
                // Ctrl+Enter accepts and Escape cancels; these paths set DialogResult but leave
                // Result unchanged.
                if ((Keyboard.Modifiers & ModifierKeys.Control) > 0 && e.Key == Key.Enter)
                {
                    DialogResult = true;
                    base.Close();
                }
                else if (e.Key == Key.Escape)
                {
                    DialogResult = false;
                    base.Close();
                }
                // Every key not handled earlier is marked handled here, including keys that close
                // nothing.
                e.Handled = true;
            }
        }
    }
}
