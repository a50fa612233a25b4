/*
 * Makes a context provider for one rule session's outcome data, limited to the true or the false
 * side. CreateContext runs only in the background and throws otherwise. It gets an edit context id
 * for the rule outputs from RuleEditServiceClient and registers an editor for that id through
 * ContextProviderServiceClient. It wraps the result in RemoteContextProvider, then in a
 * FilteredContextProvider chosen by ContextType, and hands that to OnContextCreated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Rules.Containers
{
    public sealed class RuleOutcomeDataContextBuilder : AsyncContextBuilder
    {
        internal string RuleSessionId { get; private set; }
        internal RuleOutcomeDataContextType ContextType { get; private set; }

        public RuleOutcomeDataContextBuilder(string ruleSessionId, RuleOutcomeDataContextType contextType)
            : base(null)
        {
            this.RuleSessionId = ruleSessionId;
            this.ContextType = contextType;
        }

        protected override void CreateContext(bool inBackground)
        {
            if (!inBackground) throw new InvalidOperationException();

            RuleEditServiceClient client = new RuleEditServiceClient();
            string editingContextId = client.GetEditContextForRuleOutputs(SilverServices.Context, this.RuleSessionId);
            ContextProviderServiceClient rccon = new ContextProviderServiceClient();
            IContextProvider provider = new RemoteContextProvider(rccon.RegisterEditor(SilverServices.Context, editingContextId), false);

            // Take only a single context...
            if (this.ContextType == RuleOutcomeDataContextType.True)
                provider = new FilteredContextProvider(FilterTrueContext, provider, true);
            else
                provider = new FilteredContextProvider(FilterFalseContext, provider, true);

            this.OnContextCreated(provider);
        }

        private static bool FilterTrueContext(IContextProvider provider, string[] path)
        {
            // Paths that are null or shorter than two segments always pass. Longer ones pass only
            // when their second segment is exactly "Outcome Data [True]", so {"a", "Outcome Data
            // [False]"} is rejected here.
            if (path == null || path.Length < 2 || path[1] == "Outcome Data [True]") return true;
            return false;
        }

        private static bool FilterFalseContext(IContextProvider provider, string[] path)
        {
            // This has the same rule as the true filter but matches "Outcome Data [False]".
            if (path == null || path.Length < 2 || path[1] == "Outcome Data [False]") return true;
            return false;
        }
    }
}
