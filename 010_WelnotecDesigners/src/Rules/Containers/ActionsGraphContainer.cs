using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using NorbeTix.UI.Themes;
using NorbeTix.UI.XamlConverters;
using BooleanToVisibilityConverter = NorbeTix.UI.XamlConverters.BooleanToVisibilityConverter;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers {
	/// <summary>
	/// Shows a rule's actions as boxes under the rule graph: the actions run when the rule is true
	/// in the left column, those run when it is false in the right one, each column joined by a
	/// vertical line and ended by its add button.
	/// </summary>
	public sealed class ActionsGraphContainer : ActionsContainerBase {
		private readonly StackPanel truePanel;
		private readonly StackPanel falsePanel;
		private readonly Rectangle trueLine;
		private readonly Rectangle falseLine;
		private readonly Button trueButton;
		private readonly Button falseButton;

		public ActionsGraphContainer() {
			this.HorizontalAlignment = HorizontalAlignment.Center;
			this.VerticalAlignment = VerticalAlignment.Top;
			this.Background = null;
			this.Margin = new Thickness(0, 20, 0, 0);

			this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			// This class's IsVisible, not WPF's UIElement.IsVisible that the name alone finds first.
			this.SetBinding(VisibilityProperty, new Binding {
				Path = new PropertyPath("(0)", typeof(ActionsContainerBase).GetProperty("IsVisible", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly)),
				Source = this,
				Converter = new BooleanToVisibilityConverter()
			});

			this.truePanel = this.CreateColumn(0, "Then Execute", out this.trueLine, out this.trueButton);
			this.falsePanel = this.CreateColumn(1, "Else Execute", out this.falseLine, out this.falseButton);
			this.trueButton.Click += (s, e) => this.Model.AddNewRule(ActionType.TrueAction);
			this.falseButton.Click += (s, e) => this.Model.AddNewRule(ActionType.FalseAction);
		}

		private StackPanel CreateColumn(int column, string title, out Rectangle line, out Button button) {
			var label = new TextBlock {
				Text = title,
				Style = RuleStyles.Graph_Action_TopLabel_Style,
				HorizontalAlignment = HorizontalAlignment.Center,
				Margin = new Thickness(10, 0, 10, 4)
			};
			Grid.SetColumn(label, column);
			Grid.SetRow(label, 0);
			this.Children.Add(label);

			// The line runs down the middle of the column, behind the action boxes.
			line = new Rectangle {
				Width = 2,
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Stretch,
				Style = RuleStyles.Graph_Line_Style
			};
			Grid.SetColumn(line, column);
			Grid.SetRow(line, 1);
			this.Children.Add(line);

			var panel = new StackPanel {
				Orientation = Orientation.Vertical,
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Top,
				Margin = new Thickness(10, 0, 10, 0)
			};
			Grid.SetColumn(panel, column);
			Grid.SetRow(panel, 1);
			this.Children.Add(panel);

			button = new Button {
				Content = "(add)",
				ClickMode = ClickMode.Release,
				HorizontalAlignment = HorizontalAlignment.Center,
				Margin = new Thickness(0, 4, 0, 0)
			};
			ThemeManager.SetStyleKey(button, "Graph_AllGroup_AddButton");
			// The add button stays the last child: actions are inserted before it.
			panel.Children.Add(button);
			return panel;
		}

		internal override void Initialize(ActionsModel model) {
			// Views left from a previous model are dropped; base.Initialize adds views for the new
			// model's children.
			foreach (var panel in new[] { this.truePanel, this.falsePanel })
				foreach (var view in panel.Children.OfType<ActionGraphView>().ToArray())
					panel.Children.Remove(view);

			base.Initialize(model);
			this.UpdateButtons();
			this.RefreshLines();
		}

		protected override void OnModelItemAdded(ActionModel action) {
			if (action == null)
				throw new ArgumentNullException("action");

			var target = action.ActionType == ActionType.TrueAction ? this.truePanel : this.falsePanel;
			var view = new ActionGraphView(action) {
				HorizontalAlignment = HorizontalAlignment.Center,
				Margin = new Thickness(0, 4, 0, 0)
			};
			target.Children.Insert(target.Children.Count - 1, view);
			this.RefreshLines();

			// Runs after the view is in the panel.
			view.SelectActionModel();
		}

		protected override void OnModelItemRemoved(ActionModel action) {
			if (action == null)
				throw new ArgumentNullException("action");

			var target = action.ActionType == ActionType.TrueAction ? this.truePanel : this.falsePanel;
			var view = target.Children.OfType<ActionGraphView>().FirstOrDefault(v => v.ActionId == action.Id);
			if (view != null)
				target.Children.Remove(view);
			this.RefreshLines();
		}

		protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			base.OnModelPropertyChanged(sender, e);
			if (e.PropertyName == "IsInDebugMode")
				this.UpdateButtons();
		}

		private void UpdateButtons() {
			var visibility = this.Model != null && this.Model.IsInDebugMode ? Visibility.Collapsed : Visibility.Visible;
			this.trueButton.Visibility = visibility;
			this.falseButton.Visibility = visibility;
		}

		/// <summary>
		/// Draws each column's line in the debug current-path style while one of its actions is on
		/// the current path, and in the plain style otherwise; a column with no actions shows no
		/// line.
		/// </summary>
		internal void RefreshLines() {
			RefreshLine(this.truePanel, this.trueLine);
			RefreshLine(this.falsePanel, this.falseLine);
		}

		private static void RefreshLine(StackPanel panel, Rectangle line) {
			var views = panel.Children.OfType<ActionGraphView>().ToArray();
			line.Visibility = views.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
			var style = views.Any(v => v.HasCurrentPathConnector) ? RuleStyles.Graph_Line_CurrentPath_DebugStyle : RuleStyles.Graph_Line_Style;
			if (line.Style != style)
				line.Style = style;
		}
	}
}
