/*
 * Shows a flow step's default editor as a property grid built from a remote context. Initialize
 * moves itself off the UI thread, asks the flow edit service for the step's editor data, and
 * passes a non-blank ContextId back to the UI thread, where CreateContextEditor hands it to the
 * grid. Once the context exists, OnContextCreated looks for a "View Integration Detail" editor
 * and, if it finds one, shows a link that runs it. Submit is blocked by validation issues and
 * otherwise submits the grid's context.
 */
namespace Welnotec.Designers.Flows.Editors
{
	using System;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;

	using NorbeTix.UI;
	using NorbeTix.UI.Contexts;
	using NorbeTix.UI.Controls;
	using NorbeTix.UI.Controls.PropertyGrid;
	using NorbeTix.UI.Controls.Timber;
	using NorbeTix.UI.Core;
	using NorbeTix.UI.Dialogs;
	using NorbeTix.UI.LocalServices;
	using NorbeTix.UI.Providers;
	using NorbeTix.UI.Tree;

	using DecisionsFramework;
	using DecisionsFramework.Design.Flow;
	using DecisionsFramework.Design.Properties;
	using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
	using DecisionsFramework.ServiceLayer.Services.ContextData;
	using DecisionsFramework.SL;
	using DecisionsFramework.Utilities.Data;

	using Welnotec.Designers.Common;

	/// <summary>
	/// Interaction logic for DefaultShownCustomFormEditor.xaml
	/// </summary>
	public partial class DefaultShownCustomFormEditor : IFlowStepDefaultEditor
	{
		public DefaultShownCustomFormEditor()
		{
			this.InitializeComponent();
		}

		public void Initialize(string flowSessionId, StepDisplayData displayData)
		{
			// On the UI thread the method reruns itself on a background thread and returns, so the
			// blocking service call below never runs on the UI thread.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread(this.Initialize, flowSessionId, displayData);
				return;
			}

			FlowEditServiceClient client = new FlowEditServiceClient();
			DataPair[] results = client.GetDefaultEditorDataForStep(SilverServices.Context, flowSessionId, displayData.StepID);

			// A null result counts as empty, and only a ContextId pair whose value is a non-blank
			// string is used; without one, no editor is created.
			DataPair idPair = (results ?? new DataPair[0]).FirstOrDefault(d => d.Name == "ContextId" && d.OutputValue is string && !string.IsNullOrWhiteSpace((string)d.OutputValue));
			if (idPair != null)
			{
				SilverDispatcher.Send(this.CreateContextEditor, (string)idPair.OutputValue);
			}
		}

		private void CreateContextEditor(string contextId)
		{
			// The handler is attached before the builder is set, so it is already in place when
			// the context gets created.
			this.pgrid.ContextCreated += this.OnContextCreated;
			this.pgrid.SetContextBuilder(new RemoteContextBuilder(contextId));
		}

		private void OnContextCreated(object sender, ContextCreatedEventArgs args)
		{
			// The handler unsubscribes itself at once, so the link is set up only for the first
			// context created.
			this.pgrid.ContextCreated -= this.OnContextCreated;

			EditorInformation viewIntegrationInformation = null;

			if (args.Context != null)
			{
				ObjectEditorInformation editorInfo = args.Context.GetObjectEditors();
				if (editorInfo != null && editorInfo.Editors != null && editorInfo.Editors.Length > 0)
				{
					viewIntegrationInformation =
						editorInfo.Editors.FirstOrDefault(e => e.Name == "View Integration Detail");
				}
			}

			if (viewIntegrationInformation != null)
			{
				this.link.Tag = viewIntegrationInformation;
				this.link.Content = viewIntegrationInformation.Name;
				this.link.Visibility = Visibility.Visible;
			}
		}

		private void OnIntegrationLinkClick(object sender, RoutedEventArgs e)
		{
			EditorInformation info = this.link.Tag as EditorInformation;
			if (info != null)
			{
				ObjectEditorHelper.Execute(info, this.GetProvidedStuff<ISilverContext>(), this.pgrid.Context);
			}
		}

		/// <summary>
		/// Returns true when there is no grid or context; any validation issue shows a dialog and
		/// returns false without submitting.
		/// </summary>
		public bool Submit()
		{
			if (this.pgrid != null && this.pgrid.Context != null)
			{
				ValidationIssue[] validationIssues = this.pgrid.GetCurrentValidationIssues();
				if (validationIssues != null && validationIssues.Length > 0)
				{
					MessageDialog.Show(String.Format("{0} Validation Issues", validationIssues.Length), validationIssues.BuildValidationIssuesMessage());
					return false;
				}
				else
				{
					this.pgrid.Context.Submit();
				}
			}
			return true;
		}
	}
}
