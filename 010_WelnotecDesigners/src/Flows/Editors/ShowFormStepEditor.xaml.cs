/*
 * Shows a property grid for a flow step: Initialize fetches the step's default editor data off the
 * UI thread and, given a context id, builds the grid through SilverDispatcher.Send; Submit submits
 * the grid's context.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Flows.Editors
{
	public partial class ShowFormStepEditor : Grid, IFlowStepDefaultEditor
	{
		public ShowFormStepEditor()
		{
			this.InitializeComponent();
		}

		public void Initialize(string flowSessionId, StepDisplayData displayData)
		{
			// On the UI thread, it restarts itself on a worker thread so that the service call
			// runs there.
			if (SilverDispatcher.IsOnUIThread)
				SilverDispatcher.StartSafeThread<string, StepDisplayData>(Initialize, flowSessionId, displayData);
			else
			{
				var editor = new FlowEditServiceClient();
				var response = editor.GetDefaultEditorDataForStep(SilverServices.Context, flowSessionId, displayData.StepID);
				// A null response counts as empty; without a ContextId pair holding a non-blank
				// string, no grid is built.
				var ctx = (response ?? new DataPair[0]).FirstOrDefault(d => d.Name == "ContextId" && d.OutputValue is string && !string.IsNullOrWhiteSpace((string)d.OutputValue));
				if (ctx != null)
					SilverDispatcher.Send<string>(CreateContextEditor, (string)ctx.OutputValue);
			}
		}

		private void CreateContextEditor(string contextId)
		{
			this.pgrid.SetContextBuilder(new RemoteContextBuilder(contextId, false));
		}

		public bool Submit()
		{
			if (this.pgrid != null && this.pgrid.Context != null)
				this.pgrid.Context.Submit();
			return true;
		}
	}
}
