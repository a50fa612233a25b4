/*
 * Builds the property-editing context for one step of a rule session in the background. It asks
 * the rule edit service for a context id, registers an editor for that id, and wraps the result in
 * a remote provider. That provider goes to the base AsyncContextBuilder through OnContextCreated.
 * The base is constructed with a null provider, so the real one exists only once CreateContext has
 * run.
 */
using System;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Flow.Service.Debugging;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Designers.Rules
{
    public sealed class RuleStepContextBuilder : AsyncContextBuilder
    {
        internal string RuleSessionId { get; private set; }
        internal string RuleStepId { get; private set; }
        internal bool IsResultContext { get; private set; }

        /// <summary>
        /// Optional hook from the constructor; when it is set, what it returns replaces the remote
        /// provider that gets published.
        /// </summary>
        private Func<DecisionsFramework.Design.Properties.IContextProvider, IContextProvider> contextWrapper = null;

        public RuleStepContextBuilder(string ruleSessionId, string ruleStepId, bool isResultContext = false, Func<IContextProvider, IContextProvider> contextWrapper = null)
            : base((IContextProvider)null)
        {
            RuleSessionId = ruleSessionId;
            RuleStepId = ruleStepId;
            IsResultContext = isResultContext;
            this.contextWrapper = contextWrapper;
        }

        protected override void CreateContext(bool inBackground)
        {
            // The service calls are made only on the background path; a foreground request throws
            // InvalidOperationException and creates nothing.
            if (!inBackground) throw new InvalidOperationException();

            RuleEditServiceClient client = new RuleEditServiceClient();
            string contextId = string.Empty;
            // The same step id is resolved either as an ordinary step or, when IsResultContext is
            // set, as a truth-table row result; each case asks the service for a different context
            // id.
            if( !IsResultContext ) contextId = client.GetEditContextForStep(NorbeTix.UI.SilverServices.Context, RuleSessionId, RuleStepId);
            else contextId = client.GetEditContextForTruthTableRowResult(NorbeTix.UI.SilverServices.Context, RuleSessionId, RuleStepId);
            var contextProvider = new DecisionsFramework.Design.Properties.ContextProviderServiceClient();
            DecisionsFramework.Design.Properties.IContextProvider reference = new NorbeTix.UI.Core.RemoteContextProvider(contextProvider.RegisterEditor(NorbeTix.UI.SilverServices.Context, contextId), false);

            if (contextWrapper != null) reference = contextWrapper(reference);

            // Publishing happens last, so listeners see the wrapped provider when a wrapper
            // exists, otherwise the remote provider unchanged.
            OnContextCreated(reference);
        }
    }

}
