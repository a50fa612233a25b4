/*
 * Base view for an "all" rule group that turns model items into child views. An AnyGroupModel
 * becomes the AnyContainerType view held in AnyContainer. Each RuleStepModel becomes a new
 * RuleStepViewType handed to AddRuleStep. Subclasses decide where these views are placed. Any
 * other item type throws on both add and remove.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers {
	public abstract class AllRuleContainerBase<AnyContainerType, RuleStepViewType> : RuleContainerBase<AllGroupModel>, IAllRuleContainer, IRuleItemView
		where AnyContainerType : FrameworkElement, IAnyRuleContainer, new()
		where RuleStepViewType : FrameworkElement, IRuleItemView, new() {

		public AllRuleContainerBase(Boolean createGrid = true) : base(createGrid) {
		}

		protected override sealed void OnModelItemAdded(IRuleItem item) {
			if (item == null)
				throw new ArgumentNullException("item");

			if (item is AnyGroupModel) {
				// Each view is attached through AnyContainer or AddRuleStep before it is
				// initialized from its model.
				var anyView = new AnyContainerType();

				this.AnyContainer = anyView;

				anyView.Initialize((AnyGroupModel)item);
			}
			else if (item is RuleStepModel) {
				var ruleView = new RuleStepViewType();

				this.AddRuleStep(ruleView);

				ruleView.Initialize((RuleStepModel)item);
			}
			else {
				throw new InvalidOperationException("Invalid rule step added to tree.");
			}
		}

		protected override sealed void OnModelItemRemoved(IRuleItem item) {
			// A null removed item is ignored, whereas a null added item throws.
			if (item == null)
				return;

			if (item is AnyGroupModel) {
				var anyView = this.AnyContainer;

				// The held any-group view must belong to the removed item; otherwise view and
				// model are out of step and removal throws.
				if (anyView == null || anyView.Model != item)
					throw new InvalidOperationException("Removed rule step not found in view.");

				this.AnyContainer = null;
			}
			else if (item is RuleStepModel) {
				// RemoveRuleStep reports whether it found a view for the step, and false throws.
				if (!this.RemoveRuleStep((RuleStepModel)item))
					throw new InvalidOperationException("Removed rule step not found in view.");
			}
			else {
				throw new InvalidOperationException("Invalid rule step removed from tree.");
			}
		}

		protected abstract AnyContainerType AnyContainer { get; set; }
		protected abstract void AddRuleStep(RuleStepViewType view);
		protected abstract Boolean RemoveRuleStep(RuleStepModel view);

		#region IRuleItemView Members

		IRuleItem IRuleItemView.Model {
			get {
				return this.Model;
			}
		}

		void IRuleItemView.Initialize(IRuleItem model) {
			// Setup goes through the typed Initialize of the base class; this untyped interface
			// method always throws.
			throw new NotSupportedException();
		}

		#endregion

		public virtual UIElement SelectionTarget {
			get {
				return null;
			}
		}

		public void ShowMenuButtonClicked(ButtonBase button) {
			if (this.Model != null)
				this.Model.ShowContextMenu(button, true);
		}
	}
}
