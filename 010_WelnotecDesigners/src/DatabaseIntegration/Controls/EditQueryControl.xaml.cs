/*
 * A user control that edits a query definition through a context editor. Initialize sets IsBusy,
 * registers an editing context with the query definition service on a background thread, then
 * sends the resulting id back to the UI thread to build the editor's context. When the editor
 * raises ContextCreated, IsBusy is cleared and bound views are notified through PropertyChanged.
 * Dispose unregisters the id that Initialize stored, so it relies on Initialize having run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework;
using DecisionsFramework.SL;
using NorbeTix.UI;
using System.ComponentModel;
using NorbeTix.UI.Core;

namespace Welnotec.Designers.DatabaseIntegration.Controls
{
    public partial class EditQueryControl : UserControl, IDisposable, INotifyPropertyChanged
    {
        bool isBusy;
        /// <summary>
        /// Null until the background registration in Initialize returns; read by EditingContext and
        /// Dispose.
        /// </summary>
        string editingContext;
        public EditQueryControl()
        {
            InitializeComponent();
        }

        public void Initialize(string folderDatabaseId)
        {
            Initialize(folderDatabaseId, null);
        }

        public void Initialize(string folderDatabaseId, string queryId)
        {
            // Initialize the Query Editor with a folder, or a folder and ID.

            IsBusy = true;
            // The handler is attached before the builder is set, so the ContextCreated that clears
            // IsBusy is not missed.
            this.contextEditor.ContextCreated += contextEditor_ContextCreated;

            SilverDispatcher.StartSafeThread(() =>
            {
                // Register a context to edit the query.
                this.editingContext = SilverServices.QueryDefinitionService.RegisterQueryInfoContext(SilverServices.Context, folderDatabaseId, queryId);

                // Wait for the context editor to initialize on the UI thread
                // and initialize it to the context we just created.
                SilverDispatcher.SafeSend(() =>
                {
                    // The editor is a UI control, so the context builder is set inside SafeSend
                    // rather than on the background thread.
                    this.contextEditor.SetContextBuilder(new RemoteContextBuilder(this.editingContext, false));
                });
            });
        }

        void contextEditor_ContextCreated(object sender, NorbeTix.UI.Controls.PropertyGrid.ContextCreatedEventArgs args)
        {
            IsBusy = false;
        }

        public string EditingContext
        {
            get
            {
                return editingContext;
            }
        }

        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                // Unchanged values return early, so no redundant IsBusy notification is raised.
                if (isBusy == value)
                    return;

                isBusy = value;
                InvokePropertyChanged("IsBusy");
            }
        }

        internal ValidationIssue[] GetValidationIssues()
        {
            return this.contextEditor.GetCurrentValidationIssues();
        }

        public void Dispose()
        {
            // Un-register the context we are editing to help conserve memory.
            SilverDispatcher.StartThread(() => SilverServices.QueryDefinitionService.UnRegisterQueryInfoContext(SilverServices.Context, this.editingContext));
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers, nothing is raised.
        /// </summary>
        public void InvokePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
