namespace Welnotec.Designers.Flows.Editors
{
	using System;
	using System.Collections.Generic;

	using NorbeTix.UI.Dialogs;

	using DecisionsFramework.Design.Flow;
	using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
	using DecisionsFramework.SL;

	using Welnotec.Designers.Common.Mapping;
	using Welnotec.Designers.Forms;

	using NorbeTix.UI;
	using NorbeTix.UI.Controls;
	using NorbeTix.UI.Controls.Layers;
	using NorbeTix.UI.Controls.Timber;
	using NorbeTix.UI.Controls.Workers;
	using NorbeTix.UI.Core;
	using NorbeTix.UI.Providers;
	using NorbeTix.UI.Themes;

	using Welnotec.Designers.Common;
	using Welnotec.Designers.Rules;
	using Welnotec.Designers.TextMerge;

	/// <summary>
	/// A helper class for opening element registration designer windows and watching for updates
	/// </summary>
	public static class ElementRegistrationEditHelper
	{
		/// <summary>
		/// Opens the designer.
		/// </summary>
		/// <param name="flowSessionId">The flow session id. Can't be null if elementType is form.</param>
		/// <param name="flowStepId">The flow step id. Can't be null if elementType is form.</param>
		/// <param name="registrationId">The registration id. Can't be null.</param>
		/// <param name="designerParameters">The designer parameters.</param>
		/// <exception cref="System.InvalidOperationException">Unknown element type specified.</exception>
		public static DesignerWindow OpenDesigner(ElementType elementType, string flowSessionId, string flowStepId, string registrationId, params KeyValuePair<string, string>[] designerParameters)
		{
			// A null or empty registration id ends here with a warning and a null window. Callers
			// must handle the null.
			if (String.IsNullOrEmpty(registrationId))
			{
				MessageDialog.Show("Invalid element definition.", MessageDialogIcon.Warning);
				return null;
			}

			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters["registrationId"] = registrationId;

			// Only a form designer gets the flow session and step ids. An end form and the other
			// designers do not.
			if (elementType == ElementType.UiForm)
			{
				parameters["PARAM_FlowSessionId"] = flowSessionId;
				parameters["PARAM_FlowStepId"] = flowStepId;
			}

			// Caller parameters are applied last, so they overwrite registrationId or the flow ids
			// when the keys match.
			if (designerParameters != null && designerParameters.Length > 0)
			{
				foreach (KeyValuePair<string, string> pair in designerParameters)
				{
					parameters[pair.Key] = pair.Value;
				}
			}

			DesignerContext context = null;

			if (elementType == ElementType.UiForm)
			{
				context = new FormDesigner("form", parameters);
			}
			else if (elementType == ElementType.UiEndForm)
			{
				context = new FormDesigner("endform", parameters);
			}
			else if (elementType == ElementType.FlowFile)
			{
				context = new FlowDesigner(parameters);
			}
			else if (elementType == ElementType.DecisionTable || elementType == ElementType.DecisionTree)
			{
				context = new RuleDesigner(parameters);
			}
			else if (elementType == ElementType.TextMerge)
			{
				context = new TextMergeDesigner(parameters);
			}
			else
			{
				// Any other element type throws rather than returning null, unlike an empty
				// registration id.
				throw new InvalidOperationException("Unknown element type specified.");
			}

			DesignerWindow window = new DesignerWindow(context);

			// Closing the window, whether saved or not, always refreshes the wrapper steps in the
			// flow session.
			window.AfterClose += (s, a) =>
								 {
									 EditCompleted(flowSessionId,registrationId);
								 };
			// The designer context is initialized in the background. The window is shown on the UI
			// thread only after that finishes, so the caller gets a window that is not yet
			// visible.
			var worker = new BackgroundWorker();
			worker.Completed += (s, a) =>
								{
									SilverDispatcher.Send(() =>
															  {
																  window.Show();
																  worker.Close();
															  });
								};
			worker.Start(context.Initialize);


			return window;
		}
		

		/// <summary>
		/// Handles the completed event for the designer window.
		/// </summary>
		/// <param name="registrationId">The registration id.</param>
		private static void EditCompleted(string flowSessionId, string registrationId)
		{
			// Runs the service call off the UI thread, starting a new thread when called on the UI
			// thread.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(EditCompleted, flowSessionId, registrationId);
				return;
			}

			FlowEditServiceClient client = new FlowEditServiceClient();
			client.UpdateWrapperSteps(SilverServices.Context, flowSessionId, registrationId);

			// Pulls pending client events right away, so the flow designer picks up the changed
			// wrapper steps without waiting.
			ClientEventsHandler.GetNow();
		}


	}
}
