/*
 * Loads the children of one level of the rule verb tree on a background thread. A new model starts
 * with an empty Nodes array. Initialize starts the load once, and the load fills Nodes from the
 * rule edit service and then raises Initialized, or raises InitializeError with the exception.
 * When the designer settings turn categories off, the level is one flat, sorted list of leaves.
 * Otherwise it holds sorted category nodes, each one a level deeper, followed by sorted leaves.
 */
using System;
using System.Linq;
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Rules.Models
{
	public sealed class RuleVerbTreeModel : ISilverTreeAsyncModel, ISilverTreeModel
	{
		private string ruleSessionId;
		private string ruleStepId;
		private string[] nodePath;
		/// <summary>
		/// The load state has three values: null means not started, false means running or failed,
		/// and true means loaded. A failed load stays false, so later Initialize calls do nothing.
		/// </summary>
		private bool? initialized = null;

		public RuleVerbTreeModel(string ruleSessionId, string ruleStepId, string[] path)
		{
			if (string.IsNullOrWhiteSpace(ruleSessionId))
				throw new ArgumentNullException("ruleSessionId");
			if (string.IsNullOrWhiteSpace(ruleStepId))
				throw new ArgumentNullException("ruleStepId");

			// We are going to initialize slowly in the background so fake nodes now.
			this.Nodes = new ISilverNodeModel[0];

			this.ruleSessionId = ruleSessionId;
			this.ruleStepId = ruleStepId;
			this.nodePath = path;
		}

		public ISilverNodeModel[] Nodes { get; private set; }

		public void Initialize()
		{
			if (initialized != null)
				return;

			initialized = false;

			// Initialize returns at once. Nodes and the events are set from the started thread, so
			// handlers run on that thread.
			SilverDispatcher.StartThread(new Action(this.InitializeAsync));
		}

		private void InitializeAsync()
		{
			try
			{
				RuleEditServiceClient flowService = new RuleEditServiceClient();

				var designerSettings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;

				if (!designerSettings.UseCategoriesInRuleTree)
				{
					// Get the flat tool list.
					var stepsInfo = flowService.GetFlatToolboxStepsInformation(SilverServices.Context, this.ruleSessionId, this.ruleStepId);

					// For example, with label "Trim" and StepNode ["Data","Text"], Prepend gives
					// "Data.Text.Trim" and Group gives "Trim [Data.Text]". A step with a null or
					// empty StepNode keeps its plain label.
					string nodeLabelFormat = "{0}";
					if (designerSettings.RuleCategoryDisplayType == RuleTreeCategoryDisplayType.Prepend)
						nodeLabelFormat = "{1}.{0}";
					else if (designerSettings.RuleCategoryDisplayType == RuleTreeCategoryDisplayType.Group)
						nodeLabelFormat = "{0} [{1}]";

					// A null result from the service gives an empty level instead of an exception.
					this.Nodes = (stepsInfo ?? new FlowStepToolboxInformation[] { })
								  .OrderBy(s => s.Label, StringComparer.OrdinalIgnoreCase) // no options given, so sorting right here.
								  .Select(s => new RuleVerbLeafNodeModel(this.ruleSessionId, this.ruleStepId, s.StepNode, s,
										(s.StepNode != null && s.StepNode.Length != 0) ? string.Format(nodeLabelFormat, s.Label, string.Join(".", s.StepNode))
										: s.Label)).ToArray();

				}
				else
				{
					var categories = flowService.GetToolboxCategories(SilverServices.Context, this.ruleSessionId, this.ruleStepId, this.nodePath);
					var stepsInfo = flowService.GetToolboxStepsInformation(SilverServices.Context, this.ruleSessionId, this.ruleStepId, this.nodePath);

					this.Nodes = (categories ?? new string[] { })
								   .OrderBy(c => c, StringComparer.OrdinalIgnoreCase) // no options given, so sorting right here.
								   .Select(c => (ISilverNodeModel)new RuleVerbNodeModel(this.ruleSessionId, this.ruleStepId, (this.nodePath ?? new string[] { }).Concat(new[] { c }).ToArray())).Concat(
								  (stepsInfo ?? new FlowStepToolboxInformation[] { })
								   .OrderBy(s => s.Label, StringComparer.OrdinalIgnoreCase) // no options given, so sorting right here.
								   .Select(s => (ISilverNodeModel)new RuleVerbLeafNodeModel(this.ruleSessionId, this.ruleStepId, this.nodePath, s))).ToArray();
				}

				// Nodes is assigned before the flag and the event, so handlers see the finished
				// list.
				this.initialized = true;

				var handler = this.Initialized;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				var handler = this.InitializeError;
				if (handler != null)
					handler(this, new SilverTreeAsyncModelErrorArgs(ex));
			}
		}

		public event EventHandler Initialized;

		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		public bool IsInitialized
		{
			get
			{
				return this.initialized == true;
			}
		}
	}
}
