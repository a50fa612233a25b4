/*
 * Builds one remote edit context for a flow session and reports it through OnContextCreated.
 * CreateContext guards a three-state flag where null means not started, false means a build is
 * running and true means done. The build runs on the remote context pool when one exists, else on
 * the calling thread. It turns the session id into an editor id, registers that editor, loads root
 * nodes and optionally passes the provider through the wrapper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Flows
{
    public sealed class FlowContextBuilder : AsyncContextBuilder
    {
        #region Constructors

        public FlowContextBuilder(string flowSessionId, Func<IContextProvider, IContextProvider> wrapper = null)
            : base(null)
        {
            this.FlowSessionId = flowSessionId;
            this.wrapper = wrapper;
        }
        #endregion // Constructors

        internal string FlowSessionId { get; private set; }

        bool? contextCreated = null;

        /// <summary>
        /// Optional; when set, it receives the new RemoteContextProvider and whatever it returns is
        /// reported instead.
        /// </summary>
        Func<IContextProvider, IContextProvider> wrapper = null;

        protected override void CreateContext(bool inBackground)
        {
            if (!inBackground)
                throw new InvalidOperationException();

            // Once a context exists, each later request reports the stored Context again, then
            // returns without creating another session.
            if (this.contextCreated == true)
            {
                this.OnContextCreated(this.Context);
                return;
            }

            // A build is already running, so this request returns without reporting anything and
            // relies on that build to call OnContextCreated.
            if (this.contextCreated == false)
            {
                return;
            }

            // Set before the build starts, so a second request arriving meanwhile takes the false
            // branch rather than opening a second session.
            this.contextCreated = false;

            // trigger operation in background
            IThreadPool pool = LocalServicesHelper.RemoteContextPool;

            if (pool != null)
            {
                pool.RunAsync(() =>
                    {
                        BuildContext();
                    });
            }
            else
            {
                BuildContext();
            }
        }

        /// <summary>
        /// If the build throws, the flag is cleared so a later request builds again.
        /// </summary>
        private void BuildContext()
        {
            try
            {
                IContextProvider context = CreateFlowContext();
                ContinueContextCreation(context);
            }
            catch
            {
                if (this.contextCreated != true)
                    this.contextCreated = null;
                throw;
            }
        }
        private void ContinueContextCreation(IContextProvider context)
        {
            // The provider is reported before the flag turns true, so a request arriving during
            // OnContextCreated still sees false and returns.
            this.OnContextCreated(context);
            this.contextCreated = true;
        }
        private IContextProvider CreateFlowContext()
        {
            FlowEditServiceClient flowClient = new FlowEditServiceClient();

            // The editor id from the flow service is registered, and the root editor id it yields
            // is what the provider works against.
            string editorId = flowClient.GetEditContextForFlow(SilverServices.Context, this.FlowSessionId);

            ContextProviderServiceClient client = new ContextProviderServiceClient();
            string rootEditor = client.RegisterEditor(SilverServices.Context, editorId);

            RemoteContextProvider context = new RemoteContextProvider(rootEditor, false);
            // Root nodes are fetched inside the build, before the provider is returned.
            context.GetRootNodes();

            return this.wrapper == null ? context : this.wrapper(context);
        }
    }
}
