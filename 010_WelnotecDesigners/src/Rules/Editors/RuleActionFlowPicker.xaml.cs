/*
 * Lets the user pick a flow from a tree of registered flow elements and assign it to a rule
 * action. A double-click, or an outside call to the public Update, reads the selected node's
 * registration id and passes it to the rule edit service on a background thread, then calls
 * ClientEventsHandler.GetNow. Double-clicks use the model given at construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Core;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using Welnotec.Designers.Common;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Editors
{
	/// <summary>
	/// Picker for the next flow in an action path.
	/// </summary>
	public partial class RuleActionFlowPicker : ContentControl, IRuleActionEditor
	{
		private ActionModel model;
		
		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="model"></param>
		public RuleActionFlowPicker(ISilverContext context, ActionModel model)
		{
            if (context == null)
                throw new InvalidOperationException("context");

			this.model = model;
			this.InitializeComponent();
			// The tree is rooted at flow elements, and a null registration id is passed when the
			// context has no DesignerInformation.
			this.tree.RootModelNode = new ElementRegistrationRootNodeModel(
			    ElementType.Flow,
				context.DesignerInformation == null ? null : context.DesignerInformation.ElementRegistrationId);
			this.tree.DoubleClicked += new SilverTreeDoubleClickEventHandler(tree_DoubleClicked);
		}

		private void tree_DoubleClicked(object sender, SilverTreeDoubleClickEventArgs args)
		{
			// Without a model, double-clicks do nothing.
			if (this.model != null)
				this.Update(model);
		}

		public void Update(ActionModel model)
		{
			// With no selection, or with selected node data that is not an
			// ElementRegistrationNodeModel, the action is left unchanged.
			if (this.tree.SelectedNode == null)
				return;

			if (this.tree.SelectedNode.NodeData is ElementRegistrationNodeModel)
			{
				var value = (ElementRegistrationNodeModel)this.tree.SelectedNode.NodeData;
				var newFlowId = value.RegistrationId;
				this.Update(model, newFlowId);
			}
		}

		private void Update(ActionModel model, string newFlowId)
		{
			// On the UI thread, the method restarts itself through StartSafeThread and returns, so
			// the service call runs only once, on the worker thread.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread(this.Update, model, newFlowId);
				return;
			}

			var client = new RuleEditServiceClient();
			// The action is found by the model's rule session id and its own id.
			client.SetActionFlow(SilverServices.Context, model.RuleSessionId, model.Id, newFlowId);
			ClientEventsHandler.GetNow();
		}
	}
}
