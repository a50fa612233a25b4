/*
 * Opens the flow debugger for the action's ElementId. Execute checks its arguments, and then
 * RunDefaultDebugger moves itself onto the UI thread. It shows a BackgroundWorker window while
 * DebugFlowHost.Initialize runs, and on completion closes that window and shows the debugger.
 */
using System;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Dialogs;
using Welnotec.Designers.Flows;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;

namespace Welnotec.Host.Actions.Handlers
{
	public class DirectDebugFlowActionHandler : BaseActionHandler
	{
		public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
		{
			// entityID and entityTypeName are only validated here; the flow that opens comes from
			// the action, not from them.
			if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
			if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");
			if (!(action is DirectDebugFlowAction)) throw new ArgumentException("action must be an DirectDebugFlowAction");

			DirectDebugFlowAction debugFlowAction = (DirectDebugFlowAction)action;
			RunDefaultDebugger(debugFlowAction.ElementId);
		}

		private void RunDefaultDebugger(string flowId)
		{
			// Re-enters itself through SilverDispatcher.Send and returns, so the code below runs
			// on the UI thread.
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(() => RunDefaultDebugger(flowId));
				return;
			}

			DebugFlowHost debugger = new DebugFlowHost(flowId);

			BackgroundWorker worker = new BackgroundWorker()
			{
				CanCloseWhenCrashed = true
			};

			// Subscribed before Start so completion isn't missed; the progress window is closed
			// before the debugger is shown.
			worker.Completed += (s, a) =>
			{
				SilverDispatcher.Send(() =>
				{
					worker.Close();
					debugger.Show();
				});
			};
			worker.Show();

			worker.Start(debugger.Initialize);
		}
	}
}
