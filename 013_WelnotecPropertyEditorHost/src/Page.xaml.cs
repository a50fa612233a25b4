using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Workers;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;

namespace Welnotec.PropertyEditorHost
{
    /// <summary>
    /// Hosts a context editor for the entity or context given by the host parameters.
    /// </summary>
    public partial class Page : UserControl, ISilverContext, IAdornerLayerProvider
    {
        /// <summary>
        /// ctor.
        /// </summary>
        public Page()
        {
            InitializeComponent();
        }

        #region DesignerSurfaceControl methods

        /// <summary>
        /// Method from ISilverContext. Creates or resolves the context and hands it to the editor
        /// in the UI thread.
        /// </summary>
        /// <param name="worker">The IBackgroundWorker used by the editor.</param>
        public void Initialize(IBackgroundWorker worker)
        {
            worker.ShowMessage("Creating context provider...");

            ContextProviderServiceClient clientProxy = new ContextProviderServiceClient();

            // A missing parameter comes back as String.Empty, so the checks below treat absent and
            // empty parameters alike.
            string entityId = SilverUtils.GetHostParameter("entityId", String.Empty);
            string contextId = SilverUtils.GetHostParameter("contextId", String.Empty);

            // An entityId takes precedence: when it is present, a new context is created and any
            // contextId parameter is ignored.
            if (!String.IsNullOrEmpty(entityId))
            {
                worker.ShowMessage("EntityId: '{0}'", entityId);

                // The id returned by the server replaces contextId and is the one handed to the
                // editor.
                contextId = clientProxy.CreateContext(SilverServices.Context, entityId);                
            } else if (String.IsNullOrEmpty(contextId))
            {
                // Reached only when both parameters are missing or empty, so there is no context
                // to edit.
                throw new InvalidOperationException($"Neither EntityId nor ContextId were specified.");
            }

            worker.ShowMessage("Context provider created: '{0}'.", contextId);

            // The editor is a UI control, so the context builder is set through the dispatcher
            // rather than on the worker's thread; the id travels as the argument.
            SilverDispatcher.Send((string id) =>
            {
                contextEditor.SetContextBuilder(new RemoteContextBuilder(id, false));
            }, contextId);           
        }

        #endregion // DesignerSurfaceControl methods


        #region IAdornerLayerProvider interface

        /// <summary>
        /// The root panel in which editors are placed (the content of the UserControl)
        /// </summary>
        public Panel RootPanel
        {
            get { return LayoutRoot; }
        }

        /// <summary>
        /// Create a new adorner layer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public T CreateAdornerLayer<T>(string id) where T : FrameworkElement, IAdornerLayer, new()
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Get an adorner layer for the given id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IAdornerLayer GetAdornerLayer(string id)
        {
            throw new NotImplementedException();
        }

        #endregion
        #region ISilverContext Members

        public bool IsDesigner => false;

        public DesignerInformation DesignerInformation => null;

        public IAdornerLayerProvider GetProvidedStuff()
        {
            // The page is its own adorner layer provider, so RootPanel resolves to LayoutRoot.
            return this;
        }
        #endregion
    }
}
