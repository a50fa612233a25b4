/*
 * Builds, on a background thread, the context for a rule step's anchor mapping. The rule edit
 * service returns an expression id for the session and step, and the context provider service
 * registers an editor for that id. The registration is wrapped in a RemoteContextProvider and
 * passed to OnContextCreated.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Properties;
using System;
namespace Welnotec.Designers.Rules.Editors
{
    public sealed class RuleStepAnchorContextBuilder : AsyncContextBuilder
    {
        private string ruleSessionId, ruleStepId;

        public RuleStepAnchorContextBuilder(string ruleSessionId, string ruleStepId,
                                            IContextProvider parentContext = null)
            : base(parentContext)
        {
            // Only the session id is required; a null step id is stored and sent to the service as
            // it is.
            if (string.IsNullOrWhiteSpace(ruleSessionId)) throw new ArgumentNullException("ruleSessionId");
            this.ruleSessionId = ruleSessionId;
            this.ruleStepId = ruleStepId;
        }

        protected override void CreateContext(bool inBackground)
        {
            // Both service calls return their results directly, so this method refuses to run on
            // the UI thread.
            if (!inBackground) throw new InvalidOperationException("Cannot build context provider on UI thread.");

            RuleEditServiceClient cli = new RuleEditServiceClient();
            string expressionId = cli.GetAnchorMappingContextForStep(SilverServices.Context, ruleSessionId, ruleStepId);

            ContextProviderServiceClient pCli = new ContextProviderServiceClient();
            string providerReg = pCli.RegisterEditor(SilverServices.Context, expressionId);
            
            this.OnContextCreated(new RemoteContextProvider(providerReg, false));
        }
    }
}
