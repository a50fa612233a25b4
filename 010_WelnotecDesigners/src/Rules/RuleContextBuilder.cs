/*
 * Creates the property-editing context for a rule edit session. It asks the rule edit service for
 * the scope of the session id and registers an editor for that scope with the context provider
 * service. It then wraps the result in a remote provider, passes it through the optional wrapper
 * and hands it to the base class through OnContextCreated.
 */
using System;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Designers.Rules
{
    public sealed class RuleContextBuilder : AsyncContextBuilder
    {
        internal string RuleSessionId { get; private set; }

        /// <summary>
        /// Optional hook to decorate or replace the remote provider; null keeps it unchanged.
        /// </summary>
        private Func<IContextProvider, IContextProvider> contextWrapper = null;

        public RuleContextBuilder(string ruleSessionId, Func<IContextProvider, IContextProvider> contextWrapper = null) : base(null)
        {
            RuleSessionId = ruleSessionId;
            this.contextWrapper = contextWrapper;
        }

        protected override void CreateContext(bool inBackground)
        {
            // Creation on the foreground path is refused, so the service calls here only happen
            // through the background path.
            if (!inBackground)
                throw new InvalidOperationException();

            RuleEditServiceClient ruleService = new RuleEditServiceClient();
            string scope = ruleService.GetEditContextForRule(SilverServices.Context, this.RuleSessionId);

            ContextProviderServiceClient serviceClient = new ContextProviderServiceClient();
            IContextProvider provider = new RemoteContextProvider(serviceClient.RegisterEditor(SilverServices.Context, scope), false);
            if (contextWrapper != null)
                provider = contextWrapper(provider);

            base.OnContextCreated(provider);
        }
    }
}
