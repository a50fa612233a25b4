/*
 * Lays out a rule's actions as text. A bold "Then" header sits in the first column. A bracketed
 * second column holds two wrap panels: one lists the actions run when the rule is true, the other
 * those run when it is false. Each panel starts with a fixed header and ends with a fixed "(add)"
 * button. Action views are inserted between them, joined by "and" separators that OnModelItemAdded
 * and OnModelItemRemoved keep alternating. The add buttons hide in debug mode. Once their panel
 * holds any action, each shows only while the mouse is over that panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using NorbeTix.UI.XamlConverters;
using BooleanToVisibilityConverter = NorbeTix.UI.XamlConverters.BooleanToVisibilityConverter;
using Welnotec.Core;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers {
	public sealed class ActionsTextContainer : ActionsContainerBase {
		/// <summary>
		/// Identity tag put on each panel's header and add button. Children carrying it survive
		/// Initialize and are ignored when checking whether a panel holds actions.
		/// </summary>
		private readonly object fixedChildMarker;
		/// <summary>
		/// Identity tag for the "and" text blocks placed between action views, used to recognise
		/// separators when a view is removed.
		/// </summary>
		private readonly object separatorMarker;

		private readonly WrapPanel truePanel;
		private readonly WrapPanel falsePanel;
		private readonly Button trueButton;
		private readonly Button falseButton;

		/// <summary>
		/// Track whether the mouse is inside each panel; the add-button visibility properties read
		/// these flags.
		/// </summary>
		private bool mouseOverTrue;
		private bool mouseOverFalse;

		public ActionsTextContainer() {
			this.fixedChildMarker = new object();
			this.separatorMarker = new object();

			this.mouseOverTrue = false;
			this.mouseOverFalse = false;

			this.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.VerticalAlignment = VerticalAlignment.Top;
			this.Background = null;

			// Column 0 sizes to the "Then" header, and column 1 takes the remaining width for the
			// bracketed action lists.
			this.ColumnDefinitions.Clear();
			this.ColumnDefinitions.Add(new ColumnDefinition() {
				Width = GridLength.Auto
			});
			this.ColumnDefinitions.Add(new ColumnDefinition() {
				Width = new GridLength(1.0, GridUnitType.Star)
			});

			this.RowDefinitions.Clear();
			this.RowDefinitions.Add(new RowDefinition() {
				Height = GridLength.Auto
			});

			// This class's IsVisible, not WPF's UIElement.IsVisible that the name alone finds first.
			this.SetBinding(VisibilityProperty, new Binding {
				Path = new PropertyPath("(0)", typeof(ActionsContainerBase).GetProperty("IsVisible", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly)),
				Source = this,
				Converter = new BooleanToVisibilityConverter()
			});

			var header = new RuleBuilderInfoTextBlock() {
				InfoText = "Then",
				IsHitTestVisible = false,
				FontWeight = FontWeights.Bold,
				Margin = new Thickness(0.0, 13.0, 0.0, 0.0),
				VerticalAlignment = VerticalAlignment.Top,
				HorizontalAlignment = HorizontalAlignment.Right
			};

			this.Children.Add(header);

			var innerGrid = new Grid() {
				VerticalAlignment = VerticalAlignment.Bottom,
				HorizontalAlignment = HorizontalAlignment.Left
			};

			innerGrid.RowDefinitions.Add(new RowDefinition() {
				Height = GridLength.Auto
			});
			innerGrid.RowDefinitions.Add(new RowDefinition() {
				Height = GridLength.Auto
			});

			// One bracket pair wraps both panels, so the true and false lists share it.
			var innerBrackets = new BracketsDecorator() {
				IsBracketed = true
			};

			innerBrackets.Content = innerGrid;

			Grid.SetColumn(innerBrackets, 1);

			this.Children.Add(innerBrackets);

			this.truePanel = new WrapPanel() {
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch
			};

			Grid.SetColumn(this.truePanel, 0);
			Grid.SetRow(this.truePanel, 0);

			innerGrid.Children.Add(this.truePanel);

			// A transparent brush, unlike no brush, makes the whole panel area hit-testable, so
			// MouseEnter and MouseLeave fire over empty space as well as over children.
			this.truePanel.Background = new SolidColorBrush(Colors.Transparent);
			this.truePanel.MouseEnter += (s, a) => this.MouseOverTrue = true;
			this.truePanel.MouseLeave += (s, a) => this.MouseOverTrue = false;

			var trueHeader = new RuleBuilderInfoTextBlock() {
				Tag = this.fixedChildMarker,
				InfoText = "Execute",
				IsHitTestVisible = false,
				Margin = new Thickness(0.0, 0.0, 0.0, 1.0),
				FontWeight = FontWeights.Bold
			};

			this.truePanel.Children.Add(trueHeader);

			// The add button stays the last child of its panel, because every insert uses Count -
			// 1.
			this.trueButton = new Button() {
				Tag = this.fixedChildMarker
			};
			ThemeManager.SetStyleKey(this.trueButton, "Text_AllGroup_AddButton");
			this.trueButton.Content = "(add)";
			this.trueButton.ClickMode = ClickMode.Release;
			this.trueButton.Click += this.OnTrueButtonClick;

			this.truePanel.Children.Add(this.trueButton);

			this.falsePanel = new WrapPanel() {
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch
			};

			Grid.SetColumn(this.falsePanel, 0);
			Grid.SetRow(this.falsePanel, 1);

			innerGrid.Children.Add(this.falsePanel);

			this.falsePanel.Background = new SolidColorBrush(Colors.Transparent);
			this.falsePanel.MouseEnter += (s, a) => this.MouseOverFalse = true;
			this.falsePanel.MouseLeave += (s, a) => this.MouseOverFalse = false;

			var falseHeader = new RuleBuilderInfoTextBlock() {
				Tag = this.fixedChildMarker,
				InfoText = "Else Execute",
				IsHitTestVisible = false,
				Margin = new Thickness(0.0, 1.0, 0.0, 0.0),
				FontWeight = FontWeights.Bold
			};

			this.falsePanel.Children.Add(falseHeader);

			this.falseButton = new Button() {
				Tag = this.fixedChildMarker
			};
			ThemeManager.SetStyleKey(this.falseButton, "Text_AllGroup_AddButton");
			this.falseButton.Content = "(add)";
			this.falseButton.ClickMode = ClickMode.Release;
			this.falseButton.Click += this.OnFalseButtonClick;

			this.falsePanel.Children.Add(this.falseButton);
		}

		/// <summary>
		/// Unchanged values are ignored. A real change also notifies IsTrueButtonVisible, which
		/// reads this flag.
		/// </summary>
		public Boolean MouseOverTrue {
			get {
				return this.mouseOverTrue;
			}
			set {
				if (this.mouseOverTrue == value)
					return;

				this.mouseOverTrue = value;
				this.OnPropertyChanged("MouseOverTrue");
				this.OnPropertyChanged("IsTrueButtonVisible");
			}
		}

		/// <summary>
		/// Hidden in debug mode. Always shown while the panel holds only its fixed header and
		/// button. Otherwise shown only while the mouse is over the panel.
		/// </summary>
		public Boolean IsTrueButtonVisible {
			get {
				if (this.Model != null && this.Model.IsInDebugMode)
					return false;

				if (!this.truePanel.Children.OfType<FrameworkElement>().Any(fe => fe.Tag != this.fixedChildMarker))
					return true;

				return this.MouseOverTrue;
			}
		}

		/// <summary>
		/// Only asks the model for a new true action; the panel's children are changed in
		/// OnModelItemAdded, not here.
		/// </summary>
		private void OnTrueButtonClick(Object sender, RoutedEventArgs e) {
			this.Model.AddNewRule(ActionType.TrueAction);
		}

		public Boolean MouseOverFalse {
			get {
				return this.mouseOverFalse;
			}
			set {
				if (this.mouseOverFalse == value)
					return;

				this.mouseOverFalse = value;
				this.OnPropertyChanged("MouseOverFalse");
				this.OnPropertyChanged("IsFalseButtonVisible");
			}
		}

		/// <summary>
		/// Same rules as IsTrueButtonVisible, applied to the false panel and its mouse flag.
		/// </summary>
		public Boolean IsFalseButtonVisible {
			get {
				if (this.Model != null && this.Model.IsInDebugMode)
					return false;

				if (!this.falsePanel.Children.OfType<FrameworkElement>().Any(fe => fe.Tag != this.fixedChildMarker))
					return true;

				return this.MouseOverFalse;
			}
		}

		private void OnFalseButtonClick(Object sender, RoutedEventArgs e) {
			this.Model.AddNewRule(ActionType.FalseAction);
		}

		/// <summary>
		/// Clears every action view and separator from both panels, keeping only the fixed
		/// children, before base initialisation. A repeated Initialize therefore starts from empty
		/// panels instead of keeping views from an earlier model.
		/// </summary>
		internal override void Initialize(ActionsModel model) {
			this.truePanel.Children.RemoveAll(c => c is FrameworkElement && ((FrameworkElement)c).Tag != this.fixedChildMarker);
			this.falsePanel.Children.RemoveAll(c => c is FrameworkElement && ((FrameworkElement)c).Tag != this.fixedChildMarker);

			base.Initialize(model);
		}

		protected override void OnModelPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			base.OnModelPropertyChanged(sender, e);

			if (e.PropertyName == "TrueActions")
				this.OnPropertyChanged("IsFalseButtonVisible");
			else if (e.PropertyName == "FalseActions")
				this.OnPropertyChanged("IsTrueButtonVisible");
		}

		/// <summary>
		/// Null throws. The action type picks the panel, and the new view goes just before the add
		/// button.
		/// </summary>
		protected override void OnModelItemAdded(ActionModel action) {
			if (action == null)
				throw new ArgumentNullException("action");

			var target = action.ActionType == ActionType.TrueAction ? this.truePanel : this.falsePanel;
			
			// A separator is added only when the panel already has a non-fixed child, so the first
			// action gets none. Example: [header, button] becomes [header, view1, button], then
			// [header, view1, and, view2, button].
			if (target.Children.OfType<FrameworkElement>().Any(c => c.Tag != this.fixedChildMarker)) {
				var sep = new RuleBuilderInfoTextBlock() {
					InfoText = "and",
					IsHitTestVisible = false,
					Tag = this.separatorMarker
				};

				target.Children.Insert(target.Children.Count - 1, sep);
			}

			var view = new ActionTextView(action);
			
			target.Children.Insert(target.Children.Count - 1, view);

			// Refreshes the add-button visibility of the branch that grew, since its panel is no
			// longer empty.
			if (action.ActionType == ActionType.TrueAction)
				this.OnPropertyChanged("IsTrueButtonVisible");
			else
				this.OnPropertyChanged("IsFalseButtonVisible");

			view.SelectActionModel();
		}

		protected override void OnModelItemRemoved(ActionModel action) {
			if (action == null)
				throw new ArgumentNullException("action");

			var target = action.ActionType == ActionType.TrueAction ? this.truePanel : this.falsePanel;
			// Views are matched by ActionId against the action's Id; when none matches, nothing is
			// removed.
			var view = target.Children.OfType<ActionTextView>().FirstOrDefault(v => v.ActionId == action.Id);
			
			if (view != null) {
				// After Remove, index points at the element that followed the view, and index - 1
				// at the one before it.
				var index = target.Children.IndexOf(view);

				target.Children.Remove(view);

				var prevInfo = index <= 0 ? null : target.Children[index - 1] as RuleBuilderInfoTextBlock;
				if (prevInfo != null && prevInfo.Tag == this.fixedChildMarker)
					prevInfo = null;

				// The add button is a Button, not an info text block, so it yields null here, just
				// as the fixed header yields null for prevInfo.
				var nextInfo = index >= target.Children.Count ? null : target.Children[index] as RuleBuilderInfoTextBlock;

				// Drops one separator so the remaining children still alternate. Removing v2 from
				// [header, v1, and, v2, button] leaves index 3 on the button with a separator
				// before it, so the second branch removes that separator. Removing v1 leaves index
				// 1 on the separator after the header, so the third branch removes it. A view
				// between two separators loses the earlier one.
				if (prevInfo != null && nextInfo != null && prevInfo.Tag == this.separatorMarker && nextInfo.Tag == this.separatorMarker)
					target.Children.Remove(prevInfo);
				else if (prevInfo != null && nextInfo == null && index == target.Children.Count - 1)
					target.Children.Remove(prevInfo);
				else if (prevInfo == null && nextInfo != null && index == 1)
					target.Children.Remove(nextInfo);
			}
		}
	}
}
