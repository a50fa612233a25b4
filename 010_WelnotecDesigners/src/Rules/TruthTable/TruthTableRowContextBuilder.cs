using System;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Rules.TruthTable
{
	public class TruthTableRowContextBuilder : AsyncContextBuilder
	{
		private string ruleSessionId;
		private string ruleStepId;

		/// <summary>
		/// Blank or whitespace ids are rejected as well as null.
		/// </summary>
		internal TruthTableRowContextBuilder(string ruleSessionId, string ruleStepId)
			: base(null)
		{
			if (string.IsNullOrWhiteSpace(ruleSessionId))
				throw new ArgumentNullException("ruleSessionId");
			if (string.IsNullOrWhiteSpace(ruleStepId))
				throw new ArgumentNullException("ruleStepId");

			this.ruleSessionId = ruleSessionId;
			this.ruleStepId = ruleStepId;
		}

		protected override void CreateContext(bool inBackground)
		{
			// If we're not already loading in the background, load the data with a worker thread and wait for the callback
			if (!inBackground)
			{
				// Re-enters this method on a worker thread with inBackground true, so the blocking
				// service calls never run on the calling thread.
				SilverDispatcher.StartSafeThread(this.CreateContext, true);
			}
			// Otherwise, do the work.  In this case, call the services from the worker thread.
			else
			{
				RuleEditServiceClient client = new RuleEditServiceClient();
				// The row's edit data is registered as an editor, and the returned id is what the
				// remote provider is built on.
				string data = client.GetEditContextForTruthTableRow(SilverServices.Context, this.ruleSessionId, this.ruleStepId, false);
				ContextProviderServiceClient contextProviderClient = new ContextProviderServiceClient();
				string contextProviderId = contextProviderClient.RegisterEditor(SilverServices.Context, data);

				RemoteContextProvider provider = new RemoteContextProvider(contextProviderId, false);
				// Raised from the worker thread; handlers that touch the UI must dispatch back
				// themselves.
				OnContextCreated(provider);
			}
		}
	}
}
