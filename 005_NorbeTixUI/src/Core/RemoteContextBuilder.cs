namespace NorbeTix.UI.Core
{
    using System;
    using System.Threading;
    using DecisionsFramework.Design.Properties;
    using DecisionsFramework.SL;
    using NorbeTix.UI.Contexts;
    using NorbeTix.UI.LocalServices;

    /// <summary>
    /// The RemoteContextBuilder is used to create a RemoteContextProvider.
    /// </summary>
    public sealed class RemoteContextBuilder : ContextBuilder
    {
        /// <summary>
        /// With the delegate constructor this stays null until CreateContextInternal fills it in at
        /// creation time.
        /// </summary>
        private string contextId = null;
        private readonly Func<string> contextProvider = null;
        private bool persistent = false;
        /// <summary>
        /// Holds the id returned by RegisterEditor; empty or whitespace means no context was
        /// created.
        /// </summary>
        private string editingContextId = string.Empty;

        /// <summary>
        /// This constructor specifies the context to remote to by it's context id.
        /// </summary>
        /// <param name="contextId">The id of the context that should be remoted</param>
        /// <param name="createEditableContext">Whether the remote context is kept (persistent) on the server.</param>
        public RemoteContextBuilder(string contextId, bool createEditableContext = false)
        {
            this.persistent = createEditableContext;
            this.contextId = contextId;
            this.contextProvider = null;
        }

        /// <summary>
        /// This constructor remotes the context provided by the given context provider method.
        /// </summary>
        /// <param name="contextProvider">Returns the id of the context that will be remoted when wanted.</param>
        /// <param name="isOrdered">Whether the remote context is kept (persistent) on the server.</param>
        public RemoteContextBuilder(Func<string> contextProvider, bool isOrdered = false)
        {
            this.persistent = isOrdered;
            this.contextId = null;
            this.contextProvider = contextProvider;
        }

        public override void CreateContext()
        {
            // Registration blocks while waiting on the server, so when called from the UI thread
            // the work moves to a background thread and this returns at once.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(CreateContextInBackground);
                return; 
            }

            CreateContextInBackground();
        }

        private void CreateContextInBackground()
        {
            IThreadPool pool = LocalServicesHelper.RemoteContextPool;
            if (pool != null)
            {
                // RunAsync returns right away; the background thread waits here until the pool's
                // completion callback signals, so editingContextId is set before it is read below.
                AutoResetEvent waitForConnect = new AutoResetEvent(false);
                pool.RunAsync(CreateContextInternal, (w) => waitForConnect.Set());
                waitForConnect.WaitOne();
            }
            else
            {
                this.CreateContextInternal();
            }
            // When registration returns no id, OnContextCreated is never raised.
            if(!string.IsNullOrWhiteSpace(this.editingContextId))
                this.OnContextCreated(new RemoteContextProvider(this.editingContextId, this.persistent));
        }

        private void CreateContextInternal()
        {
            // The delegate is called on each creation, so the context id is read when the context
            // is built rather than when the builder is made.
            if (contextProvider != null)
                contextId = contextProvider();

            ContextProviderServiceClient client = new ContextProviderServiceClient();
            editingContextId = client.RegisterEditor(SilverServices.Context, this.contextId);
        }
    }
}
