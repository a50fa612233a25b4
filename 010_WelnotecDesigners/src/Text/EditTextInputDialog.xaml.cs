/*
 * Shows a property editor bound to a remote editing context in a child window, and lets the user
 * either run or cancel. A caller builds it with the two-argument constructor and calls
 * SetEditingContext before showing it. Once the window closes, the caller reads Result. Run
 * records Run and closes the window with true, while Close records Cancel and closes it with
 * false. The window also reports an id under which its popup size is kept.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using System.Windows.Controls;
using DecisionsFramework.Design.Flow;
using Welnotec.Designers.Flows;

namespace Welnotec.Designers.Text
{
    public partial class EditTextInputDialog : SilverChildWindow, IPersistPopupSize
    {
        private string textId;
        private readonly object inputsLock = new object();
        private DataDescription[] flowInputs;
        private bool isInputListVisible;
        private bool allowSaving;
        protected string editingContext;

        public EditTextInputDialog()
        {
            InitializeComponent();
            // Binding to itself lets the XAML read IsInputListVisible and AllowSaving, whose
            // setters raise change notifications so bound elements update.
            this.DataContext = this;

            this.DefaultWindowSize = new Size(500, 320);
        }

        /// <summary>
        /// The Run and Close button handlers are attached only in this constructor.
        /// </summary>
        public EditTextInputDialog(bool allowSaving, string flowId)
            : this()
        {
            this.AllowSaving = allowSaving;
            textId = flowId;

            RunButton.Click += this.OnRunButtonClicked;
            CloseButton.Click += this.OnCloseButtonClicked;
        }

        public void SetEditingContext(string contextId)
        {
            // Null is rejected before any state changes, so editingContext and the editor's
            // context builder always refer to the same context id.
            if (contextId == null) { throw new ArgumentNullException("contextId"); }
            this.editingContext = contextId;
            // The editor then loads its properties from the remote context with this id.
            this.editor.SetContextBuilder(new RemoteContextBuilder(contextId, false));
        }

        EditFlowInputDialogResult result;
        public EditFlowInputDialogResult Result
        {
            get { return this.result; }
            private set { this.result = value; }
        }

        public bool IsInputListVisible
        {
            get
            {
                return this.isInputListVisible;
            }
            set
            {
                this.isInputListVisible = value;
                this.OnPropertyChanged("IsInputListVisible");
            }
        }

        public bool AllowSaving
        {
            get
            {
                return this.allowSaving;
            }
            set
            {
                this.allowSaving = value;
                this.OnPropertyChanged("AllowSaving");
            }
        }

        #region Custom Events/Handlers

        private void OnRunButtonClicked(object sender, RoutedEventArgs e)
        {
            this.Result = EditFlowInputDialogResult.Run;
            // Result is assigned first, so it is already in place by the time the window closes.
            this.window.Close(true);
        }

        private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            this.Result = EditFlowInputDialogResult.Cancel;
            this.window.Close(false);
        }
        #endregion
        public string WindowId
        {
            // A constant, so every instance of this dialog reports the same id.
            get { return "EditFlowInputDialog"; }
        }
    }
}
