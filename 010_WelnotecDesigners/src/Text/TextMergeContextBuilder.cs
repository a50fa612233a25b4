/*
 * Builds the remote property-editing context for a whole text merge session, on a background
 * thread. It uses the same three-state flag as the field extension builder: null when not started
 * or after a failure, false while a build runs, and true once it is done. The build gets the
 * session's edit context id from the text merge service and registers an editor for it. It fetches
 * the root nodes before reporting the provider.
 */
using System;
using NorbeTix.UI;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Text;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Text
{
    public sealed class TextMergeContextBuilder : AsyncContextBuilder
    {
        internal string TextMergeSessionId { get; private set; }

        private bool? contextCreated = null;

        public TextMergeContextBuilder(string sessionId)
            : base(null)
        {
            this.TextMergeSessionId = sessionId;
        }

        protected override void CreateContext(bool inBackground)
        {
            // Foreground creation is refused.
            if (!inBackground) { throw new InvalidOperationException(); }

            // A finished context is reported again and reused.
            if (this.contextCreated == true) { OnContextCreated(this.Context); return; }
            // A build already in progress will report on its own, so this call does nothing.
            if (this.contextCreated == false) { return; }

            this.contextCreated = false;
             
            IThreadPool pool = LocalServicesHelper.RemoteContextPool;
            if (pool != null)
            {
                pool.RunAsync(()=> 
                {
                    // On the pool, the result is reported from a pool thread through
                    // ContinueContextCreation.
                    IContextProvider context = CreateTextMergeContext();
                    ContinueContextCreation(context);
                }, null);
            }
            else
            {
                IContextProvider context = CreateTextMergeContext();
                ContinueContextCreation(context);
            }
        }

        private void ContinueContextCreation(IContextProvider context)
        {
            OnContextCreated(context);
            this.contextCreated = true;
        }

        private IContextProvider CreateTextMergeContext()
        {
            try
            {
                var client = new TextMergeEditServiceClient();
                string contextId = client.GetEditContextForTextMerge(SilverServices.Context, this.TextMergeSessionId);

                var providerClient = new ContextProviderServiceClient();
                string handle = providerClient.RegisterEditor(SilverServices.Context, contextId);

                var provider = new RemoteContextProvider(handle, false);
                // Root nodes are fetched here, before the context is reported.
                provider.GetRootNodes();
                return provider;
            }
            catch
            {
                // Clearing the flag lets a later call retry after a failed build, while the
                // exception still propagates.
                this.contextCreated = null;
                throw;
            }
        }
    }
}
