using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.SL;
using Welnotec.Designers.Flows.Toolbox;

namespace Welnotec.Designers.Flows.QuickAdd
{
	/// <summary>
	/// First page of the flow quick add: the toolbox steps (all of them, or the results of a search)
	/// in a tree. Submitting adds the chosen step where quick add was opened, linked from the path
	/// it was opened on, and lets the host continue ("Add", "Add Default" or "Create &amp; Setup Step").
	/// </summary>
	public sealed class FlowQuickAddFirstPage : ContentStepBase, IDisposable
	{
		public const string SetupStepButtonName = "Create & Setup Step";

		private readonly SilverTree tree;
		private readonly TextBox searchBox;
		private IQuickAddToolboxModel model;

		public FlowQuickAddFirstPage()
		{
			this.searchBox = new TextBox();
			this.searchBox.KeyUp += (s, e) => { if (e.Key == System.Windows.Input.Key.Enter) this.Search(this.searchBox.Text); };
			this.tree = new SilverTree();
			DockPanel.SetDock(this.searchBox, Dock.Top);
			this.Content = new DockPanel { LastChildFill = true, Children = { this.searchBox, this.tree } };
			this.IsValid = true;
		}

		protected override void Reset()
		{
			this.searchBox.Text = string.Empty;
			this.ShowModel(new QuickAddToolboxAllModel(() => this.context));
		}

		/// <summary>An empty text goes back to all steps.</summary>
		internal void Search(string criteria)
		{
			if (string.IsNullOrWhiteSpace(criteria)) this.ShowModel(new QuickAddToolboxAllModel(() => this.context));
			else this.ShowModel(new QuickAddToolboxSearchModel(this.context.FlowSessionId, criteria.Trim()));
		}

		private void ShowModel(IQuickAddToolboxModel newModel)
		{
			IDisposable old = this.model as IDisposable;
			this.model = newModel;
			this.model.ContextUpdated(this.context);
			this.tree.RootModelNode = this.model.RootTreeNode;
			if (old != null) old.Dispose();
		}

		/// <summary>Adds the chosen step and opens its setup page.</summary>
		public void SetupStep(UIElement view)
		{
			this.Submit(SetupStepButtonName, view);
		}

		/// <summary>
		/// The step is the one of the node the view belongs to, or else the tree's selected node,
		/// named as typed in the node's name box (its default name when the box is empty). It is
		/// created off the UI thread; the host then goes on with the button.
		/// </summary>
		public override void Submit(string button, UIElement view)
		{
			object nodeData = GetNodeData(view);
			IFlowStepInformationNode stepNode = nodeData as IFlowStepInformationNode;
			FlowStepToolboxInformation information = stepNode == null ? null : stepNode.Information;
			if (information == null || information.ItemType != FlowStepToolboxItemType.Step) return;

			FlowDesigner designer = this.context.Designer.GetProvidedStuff<FlowDesigner>();
			if (designer == null) return;

			IFlowStepNameOverrideNode namedNode = nodeData as IFlowStepNameOverrideNode;
			this.context.StepName = namedNode == null ? null : namedNode.OverrideName;

			FlowDesigner.FlowStepCreateInformation info = new FlowDesigner.FlowStepCreateInformation()
			{
				StepConfigNodes = information.StepNode,
				StepConfigId = information.StepId,
				X = this.context.TargetLocation.X,
				Y = this.context.TargetLocation.Y,
				LinkFromStepId = this.context.FromStepId,
				LinkFromStepPath = this.context.FromStepPath,
				LinkFromStepPort = this.context.FromStepPort,
				AdditionalData = information.AdditionalData,
				StepName = this.context.StepName
			};
			FlowQuickAddContext quickAddContext = this.context;
			SilverDispatcher.StartSafeThread(() =>
			{
				NewFlowEntityInfo entity = designer.CreateFlowStep(info);
				if (entity == null) return;
				SilverDispatcher.Send(() =>
				{
					if (quickAddContext.Host != null)
						quickAddContext.Host.HandleButton(button, view, entity, quickAddContext);
					else
						this.InvokeCompleted(button);
				});
			});
		}

		private object GetNodeData(UIElement view)
		{
			DependencyObject current = view;
			while (current != null && !(current is SilverNode))
				current = System.Windows.Media.VisualTreeHelper.GetParent(current);
			SilverNode node = (current as SilverNode) ?? this.tree.SelectedNode;
			return node == null ? null : node.NodeData;
		}

		public void Dispose()
		{
			IDisposable old = this.model as IDisposable;
			this.model = null;
			if (old != null) old.Dispose();
		}
	}
}
