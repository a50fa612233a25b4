/*
 * A default editor for a for-each step. A tree lists data for the step, and the custom Submit
 * sends the selected node's dotted path to the flow edit service as the step's anchor data, on a
 * background thread. The plain Submit always accepts.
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
	using NorbeTix.UI.Controls.Timber;
	using NorbeTix.UI.Core;
	using NorbeTix.UI.Dialogs;
	using NorbeTix.UI.LocalServices;
	using NorbeTix.UI.Logging;
	using NorbeTix.UI.Providers;
	using NorbeTix.UI.Themes;
	using NorbeTix.UI.Tree;

	using DecisionsFramework.Design.Flow;
	using DecisionsFramework.Design.Flow.Mapping;
	using DecisionsFramework.SL;

	using Welnotec.Designers.Flows.QuickAdd;

	public partial class ForEachDefaultEditor : IFlowStepDefaultEditor, IFlowStepDefaultEditorCustomSubmit
	{
		private string flowSessionId;

		private StepDisplayData displayData;

		private FlowQuickAddContext quickAddContext;

		public ForEachDefaultEditor()
		{
			InitializeComponent();
		}

		#region Implementation of IFlowStepDefaultEditor

		public void Initialize(string flowSessionId, StepDisplayData displayData)
		{
			this.flowSessionId = flowSessionId;
			this.displayData = displayData;

			// The root node has no path and no data, so the root itself cannot be selected.
			this.tree.RootModelNode = new ForEachDefaultEditorModelNode(flowSessionId, displayData.StepID, null, null);
		}

		public bool Submit()
		{
			return true;
		}

		public void Submit(ISilverContext context, object quickAddContext, string buttonKey, UIElement view,
						   Action<bool, bool> callback)
		{
			var model = this.tree.SelectedNode != null ? this.tree.SelectedNode.NodeData as ForEachDefaultEditorModelNode : null;
			if (model != null)
			{
				this.quickAddContext = quickAddContext as FlowQuickAddContext;
				// Path segments are joined with dots, so Orders and Items give "Orders.Items"; a
				// null path gives an empty string.
				SilverDispatcher.StartSafeThread(this.SetupStep, context, string.Join(".", model.Path??new string[0]), callback);
			}
			else
			{
				MessageDialog.Show("Pick Array", "You must select an array.", buttonType: MessageDialogButton.OK,
				                   icon: MessageDialogIcon.Warning);
			}
		}

		#endregion

		private void SetupStep(ISilverContext context, string dataPath, Action<bool, bool> callback)
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				// The service call blocks, so a call on the UI thread is rejected.
				throw new InvalidOperationException("This method cannot be called on ui thread.");
			}

			try
			{
				FlowEditServiceClient client = new FlowEditServiceClient();
				client.SetAnchorData(SilverServices.Context, this.flowSessionId, this.displayData.StepID, dataPath);
			}
			catch (Exception exc)
			{
				exc.LogWarning();
				SilverErrorPopup.ShowExeption("Create Form", exc);
			}
			finally
			{
				// The callback runs with false, false whether the call succeeded or failed, so the
				// caller always hears back.
				if (callback != null)
				{
					callback(false, false);
				}
			}
		}
	}
}
