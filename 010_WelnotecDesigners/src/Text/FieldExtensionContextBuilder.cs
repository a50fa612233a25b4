/*
 * Builds the remote property-editing context for one field extension inside a text merge session,
 * on a background thread. CreateContext guards the work with a three-state flag: null means not
 * started or the last attempt failed, false means a build is running, and true means it is done.
 * The build asks the text merge service for the field extension's edit context id and registers an
 * editor for it. It then loads the root nodes before reporting the provider through
 * OnContextCreated.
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
    public sealed class FieldExtensionContextBuilder : AsyncContextBuilder
    {
        internal string TextMergeSessionId { get; private set; }
        internal string FieldExtensionId { get; private set; }

        private bool? contextCreated = null;

        public FieldExtensionContextBuilder(string sessionId, string fieldExtensionId)
            : base(null)
        {
            this.TextMergeSessionId = sessionId;
            this.FieldExtensionId = fieldExtensionId;
        }

        protected override void CreateContext(bool inBackground)
        {
            // Only background creation is supported, so a foreground request throws.
            if (!inBackground) { throw new InvalidOperationException(); }

            // A finished context is reported again and reused.
            if (this.contextCreated == true) { OnContextCreated(this.Context); return; }
            // A build is already under way, so this call returns without reporting anything; the
            // running build reports when it finishes.
            if (this.contextCreated == false) { return; }

            // The flag is marked as running before any work starts, so overlapping calls take the
            // early return above.
            this.contextCreated = false;

            IThreadPool pool = LocalServicesHelper.RemoteContextPool;
            if (pool != null)
            {
                pool.RunAsync(()=>
                {
                    IContextProvider context = CreateFieldExtensionContext();
                    ContinueContextCreation(context);
                }, null);
            }
            else
            {
                // Without a pool, the build runs on the calling thread, which the check above
                // requires to be a background one.
                IContextProvider context = CreateFieldExtensionContext();
                ContinueContextCreation(context);
            }
        }

        private void ContinueContextCreation(IContextProvider context)
        {
            OnContextCreated(context);
            // The flag becomes true only after the context has been reported.
            this.contextCreated = true;
        }

        private IContextProvider CreateFieldExtensionContext()
        {
            try
            {
                var client = new TextMergeEditServiceClient();
                string contextId = client.GetEditContextForFieldExtension(SilverServices.Context, this.TextMergeSessionId, this.FieldExtensionId);

                var providerClient = new ContextProviderServiceClient();
                string handle = providerClient.RegisterEditor(SilverServices.Context, contextId);

                var provider = new RemoteContextProvider(handle, false);
                provider.GetRootNodes();
                return provider;
            }
            catch
            {
                // Resetting to null lets the next CreateContext call try again, instead of
                // returning early on false.
                this.contextCreated = null;
                throw;
            }
        }
    }
}
