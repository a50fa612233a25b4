/*
 * Hosts a context editor for defining a new element. Initialize registers an element-info context
 * on the server on a background thread, then hands that context id to the editor on the UI thread,
 * and the control stays busy until the editor reports the context was created. Submit pushes the
 * editor's values and succeeds only when a context id exists and the editor shows no validation
 * issues. Dispose unregisters the same context id, so the registration lasts from Initialize until
 * Dispose.
 */
namespace Welnotec.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Controls;
    using DecisionsFramework;
    using DecisionsFramework.Data.ORMapper;
    using DecisionsFramework.SL;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.ServiceLayer.Utilities;
    using NorbeTix.UI;
    using NorbeTix.UI.Controls.PropertyGrid;
    using NorbeTix.UI.Core;

    public partial class CreateElementControl : UserControl, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised while the server context is registered and built; cleared by
        /// contextEditor_ContextCreated.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// Server-side context id from RegisterElementInfoContext. It stays null until the
        /// background call in Initialize returns, and Submit, EditingContext and Dispose all read
        /// it.
        /// </summary>
        private String editingContext;

        public CreateElementControl()
        {
            this.InitializeComponent();
        }
        public void Initialize(string folderId, ElementType elementType, String templateId = null, String behaviorType = null,
                               String subElementType = null, String defaultName = null)
        {
            this.IsBusy = true;
            // The handler is attached before the builder is set, so the ContextCreated that
            // follows SetContextBuilder is not missed.
            this.contextEditor.ContextCreated += this.contextEditor_ContextCreated;
            SilverDispatcher.StartSafeThread(() =>
            {
                // The registration call runs off the UI thread. Its result is stored before the
                // send below, so EditingContext is set by the time the editor gets a builder.
                this.editingContext = SilverServices.ConfigSerivce.RegisterElementInfoContext(SilverServices.Context, folderId, elementType, templateId, behaviorType, subElementType, defaultName);
                // The editor is touched only on the UI thread, so the builder is passed back
                // through SafeSend.
                SilverDispatcher.SafeSend(()=>
                    this.contextEditor.SetContextBuilder(new RemoteContextBuilder(this.editingContext, false))
                );
            });
        }
        private void contextEditor_ContextCreated(object sender, ContextCreatedEventArgs args)
        {
            // Ends the busy state set in Initialize once the editor has built the context.
            this.IsBusy = false;
        }

        public String EditingContext
        {
            get { return this.editingContext; }
        }

        public bool IsBusy
        {
            get { return this.isBusy; }
            set
            {
                // Equal values return early, so setting true twice in a row raises PropertyChanged
                // only once.
                if( this.isBusy == value )
                    return;

                this.isBusy = value;
                this.InvokePropertyChanged( "IsBusy" );
            }
        }

        internal ValidationIssue[] GetValidationIssues()
        {
            return this.contextEditor.GetCurrentValidationIssues();
        }

        
        /// <summary>
        /// Returns true only if the editor has a context, a context id exists and the issue list is
        /// null or empty. Otherwise it shows an error or the issues and returns false; with three
        /// issues the title reads "3 Validation Issues".
        /// </summary>
        public bool Submit()
        {
            if (this.contextEditor != null && this.contextEditor.Context != null)
            {
                // Values are submitted to the context first, so the issues read below reflect the
                // submitted state.
                this.contextEditor.Context.Submit();
                
                if (string.IsNullOrWhiteSpace(this.editingContext))
                {
                    NorbeTix.UI.Dialogs.MessageDialog.Error("Context to create an element is not available");
                    return false;
                }
                else
                {
                    ValidationIssue[] validationIssues = this.contextEditor.GetCurrentValidationIssues();

                    if (validationIssues != null && validationIssues.Length > 0)
                    {
                        NorbeTix.UI.Dialogs.MessageDialog.Show(
                            String.Format("{0} Validation Issues", validationIssues.Length),
                            Extenders.BuildValidationIssuesMessage(validationIssues));
                        return false;
                    }

                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// The unregister call runs on a background thread and Dispose returns without waiting for
        /// it.
        /// </summary>
        public void Dispose()
        {
            SilverDispatcher.StartThread(() => SilverServices.ConfigSerivce.UnRegisterElementInfoContext(SilverServices.Context, this.editingContext));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void InvokePropertyChanged(string propertyName) 
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
