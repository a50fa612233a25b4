/*
 * Holds one rule debugging run: the rule's item tree, built once from step display data, and a
 * message list that starts empty. Selecting a message turns it into highlight flags on every rule
 * item. The message's step is found, then the walk up through its parent groups collects the path
 * that led there. Earlier messages are replayed to gather the steps that succeeded or failed.
 * Finally the success and failure banners are set, and either graph connectors or truth table rows
 * are refreshed.
 */
using NorbeTix.UI;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Flow.Service.Debugging.Events;
using Welnotec.Designers.Rules.Containers;
using Welnotec.Designers.Rules.Models;
using Welnotec.Designers.Rules.TruthTable;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Welnotec.Designers.Rules
{
	internal sealed class RuleDebugSession
	{
		internal AllGroupModel RootGroup { get; private set; }
		internal IList<RuleDebugMessageItem> Messages { get; private set; }
		internal string RuleTrackingId { get; private set; }
		internal bool IsTruthTable { get; private set; }

		/// <summary>
		/// When no tracking id is given, a new GUID string is used.
		/// </summary>
		public RuleDebugSession(string ruleSessionId, RuleStepDisplayData[] displayData, bool isTruthTable)
			: this(ruleSessionId, displayData, Guid.NewGuid().ToString(), isTruthTable)
		{ }

		/// <summary>
		/// Field initializers run before the constructor body, so this records when the instance
		/// was created; only ToString reads it.
		/// </summary>
		DateTime startDate = DateTime.Now;

		public RuleDebugSession(string ruleSessionId, RuleStepDisplayData[] displayData, string ruleTrackingId, bool isTruthTable)
		{
			if (string.IsNullOrWhiteSpace(ruleSessionId))
				throw new ArgumentNullException("ruleSessionId");
			// An empty array is rejected the same way as null.
			if (displayData == null || displayData.Length == 0)
				throw new ArgumentNullException("displayData");

			RootGroup = RuleModelHelper.ConvertToModel(displayData, ruleSessionId, true, null);
			Messages = new ObservableCollection<RuleDebugMessageItem>();
			RuleTrackingId = ruleTrackingId;
			IsTruthTable = isTruthTable;
		}

		public override string ToString()
		{
			return string.Format("Session started at {0}", startDate.ToLongTimeString());
		}

		public void SelectMessageItem(RuleDebugMessageItem item,
			AllRuleTextContainer textView, AllRuleGraphContainer graphView, TruthTableDebugView truthTableView,
			UIElement graphViewSuccessUi, UIElement graphViewFailureUI,
			UIElement textViewSuccessUi, UIElement textViewFailureUI)
		{
			// Only step executing, step executed and step exception events carry a step id; every
			// other event gives an empty id here.
			string lastStepId = item.IsStepExecutingEvent ? ((RuleStepExecutingEvent)item.DebugEvent).RuleStepId :
				item.IsStepExecutedEvent ? ((RuleStepExecutedEvent)item.DebugEvent).RuleStepId :
				item.DebugEvent is RuleStepExceptionEvent ? ((RuleStepExceptionEvent)item.DebugEvent).RuleStepId : string.Empty;

			bool isCompleted = false;
			var successUIVisibility = Visibility.Collapsed;
			var failureUIVisibility = Visibility.Collapsed;
			// A completed event shows the success banner only for a Success result; any other
			// result shows failure. A rule-level exception that is not a step exception is also
			// treated as completed, with failure shown.
			if (item.DebugEvent is RuleExecutionCompletedEvent)
			{
				isCompleted = true;
				bool success = ((RuleExecutionCompletedEvent)item.DebugEvent).Result == RuleExecutionResult.Success;
				successUIVisibility = success ? Visibility.Visible : Visibility.Collapsed;
				failureUIVisibility = !success ? Visibility.Visible : Visibility.Collapsed;
			}
			else if (item.DebugEvent is RuleExceptionEvent && !(item.DebugEvent is RuleStepExceptionEvent))
			{
				isCompleted = true;
				successUIVisibility = Visibility.Collapsed;
				failureUIVisibility = Visibility.Visible;
			}

			// Missing banner elements are skipped, and Visibility is only assigned when it
			// actually changes.
			if (graphViewSuccessUi != null && graphViewSuccessUi.Visibility != successUIVisibility)
				graphViewSuccessUi.Visibility = successUIVisibility;
			if (textViewSuccessUi != null && textViewSuccessUi.Visibility != successUIVisibility)
				textViewSuccessUi.Visibility = successUIVisibility;
			if (graphViewFailureUI != null && graphViewFailureUI.Visibility != failureUIVisibility)
				graphViewFailureUI.Visibility = failureUIVisibility;
			if (textViewFailureUI != null && textViewFailureUI.Visibility != failureUIVisibility)
				textViewFailureUI.Visibility = failureUIVisibility;

			List<string> currentPathIds = new List<string>();

			string lastExecutingStepId = lastStepId;
			// For a completed event this falls back to LastRuleStepId. That id goes into the path
			// list but not into lastStepId, so the item is marked as on the path, not as current.
			if (String.IsNullOrWhiteSpace(lastExecutingStepId) && item.DebugEvent is RuleExecutionCompletedEvent)
			{
				lastExecutingStepId = ((RuleExecutionCompletedEvent)item.DebugEvent).LastRuleStepId;
				if (!string.IsNullOrWhiteSpace(lastExecutingStepId))
					currentPathIds.Add(lastExecutingStepId);
			}

			if (!String.IsNullOrWhiteSpace(lastExecutingStepId))
			{
				IRuleItem step = this.RootGroup.DescendantsAndSelf().FirstOrDefault(s => s.Id == lastExecutingStepId);
				while (step != null)
				{
					var parent = step.ParentGroup;
					if (parent == null)
						break;
					// Under an All group, a step adds its earlier step siblings, while a group
					// adds every child of the parent. For example, if steps A, B and C sit in an
					// All group and C is selected, the result is A, B and the group's id. Under an
					// Any group, only the group itself is added.
					if (parent is AllGroupModel)
					{
						var collection = step is IRuleStep ?
							parent.AllChildren.OfType<IRuleStep>().TakeWhile(s => s != step).Cast<IRuleItem>() :
							parent.AllChildren;
						foreach (IRuleItem s in collection)
							currentPathIds.Add(s.Id);
						currentPathIds.Add(parent.Id);
					}
					else if (parent is AnyGroupModel)
						currentPathIds.Add(parent.Id);

					step = parent;
				}
			}

			var successSteps = new List<string>();
			var failureSteps = new List<string>();

			// Messages are replayed up to and including the selected item; if the item is not in
			// the list, all messages are taken and the item is appended. Results other than
			// Success or Failure are ignored.
			foreach (var val in Messages.TakeWhile(m => m != item).Concat(new[] { item }).Select(m => m.DebugEvent).OfType<RuleStepExecutedEvent>())
			{
				if (val.Result == RuleExecutionResult.Failure)
					failureSteps.Add(val.RuleStepId);
				else if (val.Result == RuleExecutionResult.Success)
					successSteps.Add(val.RuleStepId);
			}

			// A step exception always marks its step as failed.
			foreach (var val in Messages.TakeWhile(m => m != item).Concat(new[] { item }).Select(m => m.DebugEvent).OfType<RuleStepExceptionEvent>())
			{
				failureSteps.Add(val.RuleStepId);
			}

			foreach (var step in this.RootGroup.DescendantsAndSelf())
			{
				step.DebugCurrent = step.Id == lastStepId;
				// The current step never gets the path flag, even though its id may be in the path
				// list.
				step.DebugCurrentPath = step.Id != lastStepId && currentPathIds.Contains(step.Id);
				step.DebugFailure = failureSteps.Contains(step.Id);
				step.DebugSuccess = successSteps.Contains(step.Id);
				step.DebugCompleted = isCompleted;
			}

			if (!this.IsTruthTable)
			{
				// The always-true filter gathers every nested graph container, and the root view
				// is added so it redraws too.
				foreach (var view in graphView.FindChildren<AllRuleGraphContainer>(ui => true).Concat(new[] { graphView }))
				{
					view.UpdateDebugConnectorLines();
				}
			}
			else if (truthTableView != null)
			{
				truthTableView.RefreshRowResults();
			}
		}
	}
}
