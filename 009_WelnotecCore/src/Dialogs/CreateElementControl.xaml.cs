/*
 * Registers a server-side element-info context on a worker thread, then on the UI thread binds the
 * property editor to it and listens for change events on a bus named after the context id. When
 * TemplateId or BasedOn changes, it reloads the context info off the UI thread and either shows a
 * view of the chosen template item or hides the preview grid. Dispose removes the listener and the
 * event registration, then releases the server context.
 */
using System;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls;

namespace Welnotec.Core.Dialogs
{
    /// <summary>
    /// Content of the "Create or Pick Element" dialog. Hosts a property-grid-based
    /// editor for a creating-element registration and shows a live preview of the chosen
    /// element.
    /// </summary>
    public partial class CreateElementControl : UserControl, IDisposable
    {
        /// <summary>
        /// Id returned by the server registration; it stays null until the worker thread in
        /// Initialize finishes, so EditingContext returns null before then.
        /// </summary>
        private string editingContext;
        private string clientEventsBusName;
        private string[] listenerIds;

        public CreateElementControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registers a creating-element context and wires the editor and preview up to it.
        /// </summary>
        public void Initialize(string folderId, ElementType elementType, string templateId = null, string behaviorType = null, string subElementType = null)
        {
            // The server call runs off the UI thread; editor binding and listener setup are sent
            // back to the UI thread only after the id is known.
            SilverDispatcher.StartSafeThread(delegate
            {
                editingContext = SilverServices.ConfigSerivce.RegisterElementInfoContext(SilverServices.Context, folderId, elementType, templateId, behaviorType, subElementType);
                SilverDispatcher.SafeSend(delegate
                {
                    contextEditor.SetContextBuilder(new RemoteContextBuilder(editingContext, false));
                    AddListener();
                });
            });
        }

        /// <summary>
        /// The registration context id.
        /// </summary>
        public string EditingContext
        {
            get { return editingContext; }
        }

        private void AddListener()
        {
            // The bus name embeds the context id, so each dialog instance gets its own bus, e.g.
            // id "abc" gives "createElementRegistrationDialog.abc".
            clientEventsBusName = string.Format("createElementRegistrationDialog.{0}", editingContext);
            listenerIds = new string[]
            {
                NotificationBusRepository.GetBus(clientEventsBusName).AddListener<ElementContextInfoEvent>(OnElementInfoPropertyChanged, MessageThreadOption.UI),
            };
            // Links the context id to that bus name; Dispose undoes this with UnRegister.
            ClientEventsHandler.Register(editingContext, clientEventsBusName);
        }

        private void RefreshPreview()
        {
            // The listener calls this on the UI thread, so the first pass restarts it on a worker
            // thread and returns, and the second pass skips this branch.
            if (SilverDispatcher.IsOnUIThread)
            {
                //must not be on the UI thread when calling into server code.
                SilverDispatcher.StartSafeThread(new Action(RefreshPreview));
                return;
            }

            ElementContextInfo info = SilverServices.ConfigSerivce.GetElementInfoFromContext(SilverServices.Context, editingContext);
            // A template basis with no TemplateId falls to the else branch and hides the preview.
            if (info.BasedOn == CreateElementBasedOn.Template && string.IsNullOrEmpty(info.TemplateId) == false)
            {
                DesignerFolderItem item = SilverServices.ConfigSerivce.GetDesignerItem(SilverServices.Context, info.TemplateId);
                if (item == null)
                {
                    throw new InvalidOperationException(string.Format("Element registration with id '{0}' not found.", info.TemplateId));
                }
                SilverDispatcher.SafeSend(ShowPreview, item);
            }
            else
            {
                SilverDispatcher.SafeSend(() => previewGrid.Visibility = System.Windows.Visibility.Collapsed);
            }
        }

        private void ShowPreview(DesignerFolderItem item)
        {
            // A new DesignerElementView is created for each item and gets the item through
            // DataContext; the grid is made visible here and hidden only in RefreshPreview.
            preview.Content = null;
            preview.DataContext = item;
            if (item != null)
            {
                previewGrid.Visibility = System.Windows.Visibility.Visible;
                preview.Content = new DesignerElementView();
            }
        }

        private void OnElementInfoPropertyChanged(ElementContextInfoEvent elementInfoEvent)
        {
            // Events for other context ids are ignored.
            if (editingContext != elementInfoEvent.ContextId) return;
            if (elementInfoEvent.ChangedPropertyName == "TemplateId" || elementInfoEvent.ChangedPropertyName == "BasedOn")
            {
                RefreshPreview();
            }
        }

        public void Dispose()
        {
            // Bus cleanup runs only if AddListener ran; listenerIds is set to null so a second
            // Dispose does not remove the listener again.
            if (string.IsNullOrEmpty(clientEventsBusName) == false)
            {
                if (listenerIds != null)
                {
                    foreach (string id in listenerIds)
                    {
                        NotificationBusRepository.GetBus(clientEventsBusName).RemoveListener(id);
                    }
                    listenerIds = null;
                }
                ClientEventsHandler.UnRegister(editingContext);
            }
            // Releasing the server context runs on a background thread, and Dispose does not wait
            // for it.
            SilverDispatcher.StartThread(() => SilverServices.ConfigSerivce.UnRegisterElementInfoContext(SilverServices.Context, editingContext));
        }
    }
}
