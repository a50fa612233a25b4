/*
 * Builds the edit context for one rule action on a background thread. The service returns a
 * context id for the session and action, and that id is registered as an editor. The registration
 * result is wrapped in a RemoteContextProvider and handed to OnContextCreated.
 */
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;
using System;
using Welnotec.Controls;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Rules
{
	public sealed class RuleActionContextBuilder : AsyncContextBuilder
	{
		public RuleActionContextBuilder(string ruleSessionId, string ruleActionId) : base(null)
		{
			this.RuleSessionId = ruleSessionId;
			this.RuleActionId = ruleActionId;
		}

		internal string RuleSessionId{ get; private set; }
		internal string RuleActionId { get; private set; }
		
		protected override void CreateContext(bool inBackground)
		{
			// The build makes blocking service calls, so it only runs in the background. A
			// foreground call throws.
			if (!inBackground)
				throw new InvalidOperationException();
			var ruleEditServiceClient = new RuleEditServiceClient();
			var contextId = ruleEditServiceClient.GetEditContextForAction(SilverServices.Context, this.RuleSessionId, this.RuleActionId);
			var contextProviderServiceClient = new ContextProviderServiceClient();
			OnContextCreated(new RemoteContextProvider(contextProviderServiceClient.RegisterEditor(SilverServices.Context, contextId), false));
		}

	}
}
