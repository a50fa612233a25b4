/*
 * Hosts the designer for one text merge registration. Initialize loads the registration named by
 * the "registrationId" parameter, opens an editing session on the text merge edit service, gives
 * the session's text to a TextBuilderHost, and subscribes to a bus named after the session so that
 * input changes refresh the builder. Edits in the host mark the designer dirty. Save runs off the
 * UI thread, reads the host text on the UI thread, stores it with an optional preview image and
 * rebuilds the editing context. Dispose removes the bus listeners, unregisters the client events
 * handler and cancels the session on a background thread. The context methods return early while
 * the session id is null, so Initialize must run first.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using NorbeTix.UI.Workers;
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Text;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using DecisionsFramework.SL.Workers;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Controls;
using Welnotec.Designers.Common;
using Welnotec.Designers.Common.Validation;
using Welnotec.Designers.Flows;
using Welnotec.Designers.Forms;
using Welnotec.Editors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Designers.Text {


    public class TextMergeDesigner : DesignerContext, IPersistPopupSize {
        /// <summary>
        /// Registration id read from the "registrationId" parameter. It is also the id that
        /// incoming TextMergeEvent notifications are matched against and the id passed to
        /// CompleteSave.
        /// </summary>
        private string textId;
        /// <summary>
        /// Id of the server editing session. It is null until Initialize opens the session and null
        /// again after UnRegisterEditingSession cancels it.
        /// </summary>
        private string textSessionId;
        private TextBuilderHost host;
        private ElementRegistration registration;
        private Log log = new Log ( typeof ( TextMergeDesigner ) );

        private Button btnSave;
        private Button btnCloseDesigner;
      
        /// <summary>
        /// Holds "textMerge.designer.{session id}", set in Initialize. Dispose tears down the
        /// listeners and the client registration only when this is non-empty.
        /// </summary>
        string clientEventsBusName = null;
        /// <summary>
        /// Listener ids returned by AddListener, kept so Dispose can remove each one from the same
        /// bus. Set to null once they are removed.
        /// </summary>
        string[] listenerIds = null;

        private ValidationWatcher validationWatcher = null;

        public TextMergeDesigner(IDictionary<string, string> parameters)
            : base(parameters) {

            host = new TextBuilderHost();
            // Any edit in the builder marks the designer dirty, which makes the preview button
            // save before previewing.
            host.TextChanged += (s,e) => IsDirty = true;
        }
        
        public override void Initialize(IBackgroundWorker worker) {
            base.Initialize(worker);
            // Only a missing "registrationId" key throws here. A present but empty value goes on
            // to GetByID.
            if (!parameters.ContainsKey("registrationId"))
                throw new InvalidOperationException("No text id found.");
            this.textId = this.GetParameter("registrationId", "");
            this.registration = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, this.textId);
            if (this.registration == null)
                throw new InvalidOperationException("Element registration not found.");
            // A registration with no stored configuration starts out dirty, so the first preview
            // saves it.
            if (!this.registration.HasConfiguratonData)
                this.IsDirty = true;
            this.WindowTitle = string.Format("Text : {0}", this.registration.Name);
            // The session id returned here keys every later edit-service call, the bus name and
            // both context builders. An empty result stops initialization.
            this.textSessionId = SilverServices.TextMergeEditService.OpenTextMergeForEditing(SilverServices.Context, this.textId);
            if (string.IsNullOrEmpty(this.textSessionId))
                throw new InvalidOperationException("TextMerge editing session could not be created.");
            // set DesignerInformation EntityTypeDescription

            var designerSettings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
            var productNameToShow = designerSettings.ProductNameToShowInDesigners;
            var entityTypeDescription = String.Format("{0} Text Designer", productNameToShow);
            
            // registry
            this.DesignerInformation = new DesignerInformation(entityTypeDescription, this.textId, this.registration.EntityFolderID, ElementType.TextMerge, null);

            this.InitializePageViews(worker, this.registration.EntityFolderID, this.registration.HistoryFolderID, this.registration);

            // builder
            var text = SilverServices.TextMergeEditService.GetTextFromTextMerge(SilverServices.Context, this.textSessionId);
            // Host initialization is sent to the UI dispatcher, as are the model setup and the
            // context builder further down.
            SilverDispatcher.Send(()=> host.Initialize(this, text));

            // The bus name embeds the session id, so each session gets its own bus.
            // ClientEventsHandler.Register then ties that bus to the session.
            clientEventsBusName = String.Format("textMerge.designer.{0}", textSessionId);

            // event for updates on the service
            this.listenerIds = new string[]
            {

                // update the text if the input data of the text merge changes
                NotificationBusRepository.GetBus(clientEventsBusName)
                    .AddListener<TextMergeEvent>(OnTextServiceNotificationReceived, MessageThreadOption.Background)
            };

            //Register for client Services
            ClientEventsHandler.Register(textSessionId, clientEventsBusName);

            // models
            SilverDispatcher.Send(this.CreateValidationAndComponentModels, worker);

            // Installs the text merge context builder for the new session. The method moves itself
            // onto the UI thread when needed.
            this.ShowTextMergeEditingContext();
        }

        private void OnTextServiceNotificationReceived(TextMergeEvent textMergeEvent)
        {
            // Notifications for other text merges are ignored. Only a change to the "Input"
            // property reloads the host's loader, and that reload runs on the UI thread.
            if (this.textId != textMergeEvent.TextMergeId) return;

            if (textMergeEvent.ChangedPropertyName == "Input")
                SilverDispatcher.Send(() => host.UpdateLoader());
        }

        private void CreateValidationAndComponentModels(IBackgroundWorker worker) {
            validationWatcher = new ValidationWatcher(); // needs to be first because the component model watches the validity
            base.InitializeModels(worker, true);
            // The bus id is copied only after InitializeModels has run, once the watcher has been
            // created.
            ValidationNotificationBusId = validationWatcher.NotificationBusId;
        }

        public override void Dispose ( bool disposing )
        {
            base.Dispose(disposing);
            // Cleanup of managed resources happens only when disposing is true. The other path
            // stops after the base call.
            if (!disposing) return;

            // The host is told the session is closing before the bus listeners and the session
            // itself are torn down.
            host.OnTextMergeSessionClosed();
            if ( !string.IsNullOrEmpty ( clientEventsBusName ) )
            {
                //Stop Watching the bus Listening for TextMerges
                if ( listenerIds != null )
                {
                    // Each stored listener id is removed from the bus it was added to. Nulling the
                    // array afterwards stops a second Dispose from removing them again.
                    foreach ( var listenerId in listenerIds )
                    {
                        NotificationBusRepository.GetBus ( clientEventsBusName )
                            .RemoveListener ( listenerId );
                    }
                    listenerIds = null;
                }

                //Remove the bus from the Client Handler
                ClientEventsHandler.UnRegister ( TextMergeSessionId );
            }
            // Cancelling the session comes last, after the bus has been detached.
            if ( !string.IsNullOrEmpty ( this.TextMergeSessionId ) )
                this.UnRegisterEditingSession ();
        }

        /// <summary>
        /// Cancelling calls the service, so on the UI thread the method restarts itself on a safe
        /// background thread. On any other thread it cancels the session and clears the id, after
        /// which both context methods do nothing.
        /// </summary>
        private void UnRegisterEditingSession() {
            if (SilverDispatcher.IsOnUIThread) {
                SilverDispatcher.StartSafeThread(UnRegisterEditingSession);
            } else {
                SilverServices.TextMergeEditService.CancelTextMergeEdit(SilverServices.Context, this.textSessionId);
                this.textSessionId = null;
            }
        }

        protected override UIElement Designer {
            get { return this.host; }
        }


        /// <summary>
        /// Returns when no session is open. Otherwise it re-enters itself on the UI thread and
        /// installs a context builder bound to the session id.
        /// </summary>
        internal void ShowTextMergeEditingContext() {
            if ( TextMergeSessionId == null )
                return;
            if ( !SilverDispatcher.IsOnUIThread ) {
                SilverDispatcher.Send ( ShowTextMergeEditingContext );
            }
            else SetContextBuilder ( new TextMergeContextBuilder ( this.TextMergeSessionId ) );
        }

        /// <summary>
        /// Follows the same pattern as ShowTextMergeEditingContext, but the builder edits the given
        /// field extension within the session.
        /// </summary>
        internal void ShowFieldExtensionEditingContext(string fieldExtensionId) {
            if ( TextMergeSessionId == null )
                return;
            if ( !SilverDispatcher.IsOnUIThread ) {
                SilverDispatcher.Send( () => this.ShowFieldExtensionEditingContext ( fieldExtensionId ) );
            } else
                SetContextBuilder(new FieldExtensionContextBuilder(this.TextMergeSessionId, fieldExtensionId));
        }

        public string WindowId {
            get { return "TextDesigner"; }
        }

        public override string SaveDialogTitle {
            get {
                return "Save Text";
            }
        }
        protected override string DuplicatesLabel {
            get { return "Similar Texts:"; }
        }

        /// <summary>
        /// Save and close buttons are added only when canSave or canClose allow them, and the
        /// separator after them appears only if at least one was added. The preview button and its
        /// separator are always appended.
        /// </summary>
        protected override void CreateToolbar(Panel toolbar)
        {
            base.CreateToolbar(toolbar);
            if (toolbar == null)
                return;

            // add save button
            if (canSave)
            {
                toolbar.Children.Add(btnSave = FormDesigner.CreateButton("Save Text", string.Empty, DefaultSaveButtonClickHandler));
                BindBusyStateToButton ( btnSave );
            }

            // add close button
            if (canClose)
            {
                toolbar.Children.Add(btnCloseDesigner = FormDesigner.CreateButton("Close Text", string.Empty, CloseWindowButtonClickHandler));
                BindBusyStateToButton ( btnCloseDesigner );
            }

            if (canSave || canClose)
                toolbar.Children.Add(FormDesigner.CreateButtonSeparator());
            


            //add preview button
            toolbar.Children.Add(FormDesigner.CreateButton("Preview", string.Empty, OnPreviewButtonClick));
            toolbar.Children.Add(FormDesigner.CreateButtonSeparator());
        }

        /// <summary>
        /// Unsaved edits are saved first, with PreviewText as the after-save step. The preview
        /// window loads the text merge by id, so this lets it see the current edits.
        /// </summary>
        private void OnPreviewButtonClick(object sender, RoutedEventArgs args) {
            if (this.IsDirty) {
                this.StartSaveProcess(true, this.PreviewText);
            } else {
                this.PreviewText();
            }
        }

        /// <summary>
        /// On the UI thread the save is queued as a worker that calls this method again with the
        /// same arguments. The rest of the method runs off the UI thread.
        /// </summary>
        protected override void Save(bool isUserAction, string comment, Action afterSave) {
            if (SilverDispatcher.IsOnUIThread) {
                this.AppendWorker(new FlowDesignerTypedSlave<bool, string, Action>("saving", this.Save, isUserAction, comment, afterSave));
                return;
            }

            try {
                this.SetIsBusy(true);
                // An open context editor is committed with OK before the text is read, so its
                // pending edits are included.
                var cp = ContextEditor == null ? null : ContextEditor.Context;
                if (cp != null)
                    cp.EditComplete(EditCompleteType.OK);

                string textFromHostEditor = string.Empty;
                bool isTextError = false;

                // The host text is read on the UI thread. A failure there is logged and shown, and
                // it ends the save before anything is stored.
                SilverDispatcher.Send(() => {
                    try {
                        textFromHostEditor = host.ContainerText;
                    } catch (Exception ex) {
                        log.LogError(this, ex, "Error getting the text from Merge Editor");
                        isTextError = true;
                        SilverErrorPopup.ShowExeption("Error getting the text from Merge Editor", ex);
                    }
                });
                if (isTextError) return;

                Storage<byte[], byte[]> storage = null;
                // Capturing the preview also needs the UI thread. When it yields null, the text is
                // saved without a preview and thumbnail.
                SilverDispatcher.Send(() => storage = this.GetPreview());

                if (storage != null)
                    SilverServices.TextMergeEditService.SaveTextMergeWithPreview(SilverServices.Context, this.textSessionId,
                        textFromHostEditor, storage.First, storage.Second);
                else {
                     SilverServices.TextMergeEditService.SaveTextMerge(SilverServices.Context, this.textSessionId,
                        textFromHostEditor);                    
                }

                // After the text is stored, CompleteSave finishes the save with the comment and
                // runs afterSave. Client events are then pulled and the editing context is
                // rebuilt.
                this.CompleteSave(textId, comment, afterSave);

                ClientEventsHandler.GetNow ();

                SilverDispatcher.Send(ShowTextMergeEditingContext);
            } catch (Exception ex) {
                // Any failure is shown in an error popup. The finally block clears the busy state
                // in every case, including the early return after a text error.
                SilverErrorPopup.ShowExeption("Error saving textmerge", ex);
            } finally {
                this.SetIsBusy(false);
            }
        }

        /// <summary>
        /// Renders the merge editor's preview control into preview and thumbnail bytes. It packs
        /// them as First = preview and Second = thumbnail, the order in which
        /// SaveTextMergeWithPreview receives them.
        /// </summary>
        private Storage<byte[], byte[]> GetPreview() {
            byte[] preview, thumbnail;
            this.GetPreviewAndThumbnail(host.mergeEditor.GetPreviewControl(), out thumbnail, out preview, host.mergeEditor.GetPreviewControl());

            return new Storage<byte[], byte[]>(preview, thumbnail);
        }

        /// <summary>
        /// Runs on the UI thread. It builds a preview window for the registration id and
        /// initializes it in a background worker. When the worker completes, it closes the worker,
        /// shows the window and calls Preview, which gathers the inputs.
        /// </summary>
        private void PreviewText() {
            if (!SilverDispatcher.IsOnUIThread) {
                SilverDispatcher.Send(this.PreviewText);
            } else {
                var preview = new TextPreviewHost(this.textId, true);
                var worker = new BackgroundWorker() { CanCloseWhenCrashed = true };
                worker.Completed += (s, a) => SilverDispatcher.Send(() => {
                    worker.Close();
                    preview.Show();
                    preview.Preview();
                });
                worker.Show();
                worker.Start(preview.Initialize);
            }
        }

        public override bool HasToolboxModel {
            get {
                return false;
            }
        }

        public string TextMergeSessionId {
            get { return this.textSessionId; }
        }
    }

    /// <summary>
    /// Export formats chosen by the preview window's save buttons. Each one maps to a file filter
    /// and to a merge call there.
    /// </summary>
    enum TextMergeExportTo {
        PDF, HTML, DOC
    }

    /// <summary>
    /// Callback for input gathering. succeed says whether the inputs were collected, and contextId
    /// names the editing data that the merge calls use.
    /// </summary>
    public delegate void GatherTextInputsDone(bool succeed, string contextId );
}
