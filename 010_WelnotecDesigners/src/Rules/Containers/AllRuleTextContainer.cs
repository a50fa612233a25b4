using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DecisionsFramework;
using NorbeTix.UI.Themes;
using NorbeTix.UI.XamlConverters;
using BooleanToVisibilityConverter = NorbeTix.UI.XamlConverters.BooleanToVisibilityConverter;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers {
	/// <summary>
	/// Shows one "all" group as text: its rule steps down the rows, the first read "If" and the
	/// others "and", then the "any" group below them. The top-level group also shows the rule's
	/// actions and outcome data under the steps.
	/// </summary>
	public class AllRuleTextContainer : AllRuleContainerBase<AnyRuleTextContainer, RuleStepTextView> {
		/// <summary>
		/// Rows of this grid hold the steps: labels in column 0, steps in column 1, the add
		/// button in the row after the last step.
		/// </summary>
		private readonly Grid steps;
		private readonly Button btnAdd;
		private ActionsTextContainer actionsBlock = null;
		private OutcomeDataTextView outcomeView = null;
		private bool showIfStartingBlock = true;

		public AllRuleTextContainer()
			: base(true) {
			this.RowDefinitions.Clear();
			// Row 0 holds the steps, row 1 the any group, rows 2 and 3 the actions and outcome
			// data of the top-level group.
			for (int i = 0; i < 4; i++)
				this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			this.steps = new Grid {
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Top
			};
			this.steps.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			this.steps.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			this.steps.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			Grid.SetRow(this.steps, 0);
			this.Children.Add(this.steps);

			this.btnAdd = new Button();
			ThemeManager.SetStyleKey(this.btnAdd, "Text_AllGroup_AddButton");
			this.btnAdd.Content = "(Add)";
			this.btnAdd.ClickMode = ClickMode.Release;
			this.btnAdd.HorizontalAlignment = HorizontalAlignment.Left;
			this.btnAdd.Margin = new Thickness(0, 4, 0, 0);
			this.btnAdd.Click += this.OnAddButtonClick;
			this.btnAdd.SetBinding(Button.VisibilityProperty, new Binding("IsMenuButtonVisible") {
				Source = this,
				Converter = new BooleanToVisibilityConverter()
			});
			Grid.SetColumn(this.btnAdd, 1);
			this.steps.Children.Add(this.btnAdd);
		}

		/// <summary>
		/// False when the container that holds this group labels it, so the first step shows no
		/// "If" of its own.
		/// </summary>
		public bool ShowIfStartingBlock {
			get {
				return this.showIfStartingBlock;
			}
			set {
				if (this.showIfStartingBlock == value)
					return;
				this.showIfStartingBlock = value;
				this.UpdateRows();
				this.OnPropertyChanged("ShowIfStartingBlock");
			}
		}

		/// <summary>
		/// The issues of the group's model; the any container copies them onto its label.
		/// </summary>
		public ValidationIssue[] ValidationIssues {
			get {
				return this.Model == null ? new ValidationIssue[0] : this.Model.ValidationIssues;
			}
		}

		/// <summary>
		/// The add button shows outside debug mode only.
		/// </summary>
		public bool IsMenuButtonVisible {
			get {
				return this.Model == null || !this.Model.IsInDebugMode;
			}
		}

		public override void Initialize(AllGroupModel model) {
			base.Initialize(model);
			this.OnPropertyChanged("IsMenuButtonVisible");
			this.OnPropertyChanged("ValidationIssues");
			if (model == null)
				return;

			// Only the top-level group shows the rule's actions and outcome data.
			if (model.ParentGroup == null) {
				if (this.actionsBlock == null) {
					this.actionsBlock = new ActionsTextContainer();
					this.actionsBlock.Margin = new Thickness(0, 8, 0, 0);
					Grid.SetRow(this.actionsBlock, 2);
					this.Children.Add(this.actionsBlock);
				}
				if (this.outcomeView == null) {
					this.outcomeView = new OutcomeDataTextView();
					this.outcomeView.Margin = new Thickness(0, 8, 0, 0);
					Grid.SetRow(this.outcomeView, 3);
					this.Children.Add(this.outcomeView);
				}
				this.actionsBlock.Initialize(model.ActionsModel);
				this.outcomeView.Initialize(model);
			}
		}

		protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			base.OnModelPropertyChanged(sender, e);
			if (e.PropertyName == "ValidationIssues")
				this.OnPropertyChanged("ValidationIssues");
		}

		private void OnAddButtonClick(object sender, RoutedEventArgs e) {
			this.ShowMenuButtonClicked(this.btnAdd);
		}

		private void OnLabelClick(RuleBuilderInfoTextBlock block) {
			if (this.Model != null)
				this.Model.ShowContextMenu(block.LayoutRoot ?? block, false);
		}

		/// <summary>
		/// The any container is looked up among the children; the setter removes the one held
		/// before, so at most one is there.
		/// </summary>
		protected override AnyRuleTextContainer AnyContainer {
			get {
				return this.Children.OfType<AnyRuleTextContainer>().FirstOrDefault();
			}
			set {
				var any = this.AnyContainer;
				if (any != null)
					this.Children.Remove(any);
				if (value != null) {
					value.HorizontalAlignment = HorizontalAlignment.Stretch;
					value.VerticalAlignment = VerticalAlignment.Top;
					value.Margin = new Thickness(0, 4, 0, 0);
					Grid.SetRow(value, 1);
					this.Children.Add(value);
				}
				this.OnPropertyChanged("AnyContainer");
			}
		}

		protected override void AddRuleStep(RuleStepTextView view) {
			view.HorizontalAlignment = HorizontalAlignment.Stretch;
			view.VerticalAlignment = VerticalAlignment.Top;

			var label = new RuleBuilderInfoTextBlock {
				Tag = view,
				FontWeight = FontWeights.Bold,
				HorizontalAlignment = HorizontalAlignment.Right,
				VerticalAlignment = VerticalAlignment.Top,
				Margin = new Thickness(0, 4, 4, 0)
			};
			label.Click += this.OnLabelClick;

			this.steps.Children.Add(label);
			this.steps.Children.Add(view);
			this.UpdateRows();
		}

		protected override bool RemoveRuleStep(RuleStepModel model) {
			// Steps are matched by model Id, as in the graph view.
			var view = this.steps.Children.OfType<RuleStepTextView>().FirstOrDefault(v => v.Model != null && v.Model.Id == model.Id);
			if (view == null)
				return false;

			var label = this.steps.Children.OfType<RuleBuilderInfoTextBlock>().FirstOrDefault(l => l.Tag == view);
			if (label != null) {
				label.Click -= this.OnLabelClick;
				this.steps.Children.Remove(label);
			}
			this.steps.Children.Remove(view);
			this.UpdateRows();
			return true;
		}

		/// <summary>
		/// Puts each step and its label in its own row, in the order they were added, and the add
		/// button in the row after them.
		/// </summary>
		private void UpdateRows() {
			var views = this.steps.Children.OfType<RuleStepTextView>().ToArray();
			while (this.steps.RowDefinitions.Count < views.Length + 1)
				this.steps.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			while (this.steps.RowDefinitions.Count > views.Length + 1)
				this.steps.RowDefinitions.RemoveAt(this.steps.RowDefinitions.Count - 1);

			for (int i = 0; i < views.Length; i++) {
				Grid.SetRow(views[i], i);
				Grid.SetColumn(views[i], 1);

				var label = this.steps.Children.OfType<RuleBuilderInfoTextBlock>().FirstOrDefault(l => l.Tag == views[i]);
				if (label != null) {
					Grid.SetRow(label, i);
					Grid.SetColumn(label, 0);
					label.InfoText = i == 0 ? "If" : "and";
					label.Visibility = i == 0 && !this.showIfStartingBlock ? Visibility.Collapsed : Visibility.Visible;
				}
			}
			Grid.SetRow(this.btnAdd, views.Length);
		}
	}
}
