/*
 * Lays out a rule group's steps along a grid: steps sit side by side in row 1, each spanning two
 * columns, followed by an add box and, when an any-branch container is a child, that container
 * beneath an any info block. Steps and the any container are added or removed through overrides of
 * the base container. Each change runs OnChildrenCollectionChanged to realign the top line, add
 * box and any block with the column count, then UpdateChildrenPosition to reset the steps' first,
 * last and front-label flags. Debug state from the models sets the any block's path flags.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Media;
using NorbeTix.UI.XamlConverters;
using BooleanToVisibilityConverter = NorbeTix.UI.XamlConverters.BooleanToVisibilityConverter;
using Welnotec.Designers.Rules.Models;
using System.Linq;
using NorbeTix.UI.Themes;
using Welnotec.Controls;

namespace Welnotec.Designers.Rules.Containers
{
	public class AllRuleGraphListContainer : AllRuleContainerBase<AnyRuleGraphContainer, RuleStepGraphView>
	{
		/// <summary>
		/// Registered with this class as owner (AllRuleGraphContainer registers its own); the
		/// accessors below read that class's field, not this one.
		/// </summary>
		public static DependencyProperty AnyBlockHasRightConnectorProperty =
			DependencyProperty.Register("AnyBlockHasRightConnector", typeof(bool), typeof(AllRuleGraphListContainer), new PropertyMetadata(false));

		private AnyInfoBlock anyBlock = null;
		private Rectangle topLine = null;
		private Button btnMenu = null;
		private Border addContainer = null;

		public AllRuleGraphListContainer()
			: base(true)
		{
			// Starts with four auto-width columns and two rows: the add box at column 0 spanning
			// two, the top line at column 1, the any block at column 3.
			this.ColumnDefinitions.Clear();
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

			this.RowDefinitions.Clear();
			this.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			this.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			this.topLine = new Rectangle()
			{
				Stroke = new SolidColorBrush(Color.FromArgb(255, 169, 169, 169)),
				StrokeThickness = 1,
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				VerticalAlignment = System.Windows.VerticalAlignment.Top,
				Height= 2,
            };
			this.topLine.RenderTransform = new TranslateTransform() { X = -1, Y = 0};
			Grid.SetColumn(this.topLine, 1);
			this.Children.Add(this.topLine);

            addContainer = new Border()
            {
                BorderThickness = new Thickness(1),
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 169, 169, 169)),
                Background = new SolidColorBrush(Colors.White),
                Margin = new Thickness(0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
				VerticalAlignment = System.Windows.VerticalAlignment.Top,
                RenderTransform = new TranslateTransform() { X = 0, Y = -7 }
			};
			Grid.SetRowSpan(addContainer, 2);
            Grid.SetColumn(addContainer, 0);
            Grid.SetColumnSpan(addContainer, 2);

			btnMenu = new Button();
			ThemeManager.SetStyleKey(btnMenu, "Text_AllGroup_AddButton");
            btnMenu.Margin = new Thickness(0);
            btnMenu.Content = "(Add)";
			btnMenu.Click += OnMenuButtonClick;
			addContainer.Child = btnMenu;
            
            this.Children.Add(addContainer);

			this.anyBlock = new AnyInfoBlock()
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
				VerticalAlignment = System.Windows.VerticalAlignment.Top,
				ShowRightConnector = true,
				HasFrontLabel = false,
				ShowLeftConnector=false
			};
			// Visibility follows ShowAnyBlock, which is true only while an any-branch container is
			// a child; the AnyContainer setter raises its change.
			this.anyBlock.SetBinding(UIElement.VisibilityProperty, new Binding("ShowAnyBlock") { Source = this, Converter = new BooleanToVisibilityConverter() });
			this.anyBlock.Click += OnAnyInfoBlockClick;
			this.anyBlock.RenderTransform = new TranslateTransform() { X = 0, Y = -15 };
			Grid.SetRow(this.anyBlock, 0);
			Grid.SetRowSpan(this.anyBlock, 2);
			Grid.SetColumn(this.anyBlock, 3);
            Grid.SetColumnSpan(this.anyBlock, 2);
			this.Children.Add(this.anyBlock);
		}
		void OnMenuButtonClick(object sender, RoutedEventArgs e)
		{
			ShowMenuButtonClicked(this.btnMenu);
		}
		void OnAnyInfoBlockClick(AnyInfoBlock block)
		{
			AnyRuleGraphContainer anyContainer = this.AnyContainer;
			// Ignores clicks from any other block and does nothing without an any container model;
			// the menu anchors on HitTarget when set, else the block.
			if (block == this.anyBlock && anyContainer != null && anyContainer.Model != null)
			{
				anyContainer.Model.ShowContextMenu(block.HitTarget ?? block, false);
			}
		}
		void OnFrontInfoLabelClick(RuleBuilderInfoTextBlock obj)
		{
			if (this.Model != null) this.Model.ShowContextMenu(obj.LayoutRoot ?? obj, false);
		}
		public bool IsStartMenuButtonVisible
		{
			get
			{
				// True only for a top-level group with a model, no children (null counts as none)
				// and not in debug mode.
				return this.Model != null && (this.Model.Children ?? new IRuleItem[0]).Count() == 0 && this.Model.ParentGroup == null && !this.Model.IsInDebugMode;
			}
		}

		public override void Initialize(AllGroupModel model)
		{
			base.Initialize(model);// Initializes the view with the model

			if (model == null)
				return;

			this.anyBlock.Style = RuleStyles.Graph_AnyBlock_Style;
			if (model.IsInDebugMode) this.addContainer.Visibility = Visibility.Collapsed;
			this.UpdateChildrenPosition();


			// Raised after the model is set, since the property reads the new model's children,
			// parent and debug flag.
			this.OnPropertyChanged("IsStartMenuButtonVisible");
		}
		public bool AnyBlockHasRightConnector
		{
			get { return (bool)GetValue(AllRuleGraphContainer.AnyBlockHasRightConnectorProperty); }
			set { SetValue(AllRuleGraphContainer.AnyBlockHasRightConnectorProperty, value); }
		}
		public bool ShowAnyBlock
		{
			get { return this.AnyContainer != null; }
		}
		protected override AnyRuleGraphContainer AnyContainer
		{
			get
			{
				// Found as the first child of that type rather than stored; the setter removes the
				// current one before adding, keeping a single such child.
				return this.Children.OfType<AnyRuleGraphContainer>().FirstOrDefault();
			}
			set
			{
				AnyRuleGraphContainer anyContainer = this.AnyContainer;
				if (anyContainer != null)
				{
					this.Children.Remove(anyContainer);
				}
				if (value != null)
				{
					// Placed just right of the add box, with a column ensured after it for its
					// two-column span; OnChildrenCollectionChanged below then moves it to the last
					// two columns.
					int column = Grid.GetColumn(addContainer)+1;
					EnsureColumn(column + 1);
					value.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
					value.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    value.Margin = new Thickness(0,30,0,0);
                    Grid.SetColumn(value, column);
                    Grid.SetColumnSpan(value, 2);
					Grid.SetRow(value, 1);
					this.Children.Add(value);
				}
				this.OnChildrenCollectionChanged();
				this.OnPropertyChanged("AnyContainer");
				this.OnPropertyChanged("ShowAnyBlock");
			}
		}
		protected override void AddRuleStep(RuleStepGraphView view)
		{
			var currentColumn = Grid.GetColumn(this.addContainer);
			// Reserves columns past the new step before it takes the add box's column;
			// OnChildrenCollectionChanged then moves the add box after it. Example with no any
			// container: for the first step the add box is at 0, EnsureColumn(5) grows 4 columns
			// to 6, the step takes columns 0 and 1, and the add box moves to 6 − 2 = 4.
			this.EnsureColumn( currentColumn+1+2+2);
			Grid.SetColumn(view, currentColumn);
			Grid.SetColumnSpan(view, 2);
			Grid.SetRow(view, 1);
			view.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
			view.VerticalAlignment = System.Windows.VerticalAlignment.Top;
			view.Margin = new Thickness(10, 0, 10, 0);
			view.IsContainedInList = true;
			this.Children.Add(view);
			this.OnChildrenCollectionChanged();
			this.UpdateChildrenPosition();
		}
		protected override bool RemoveRuleStep(RuleStepModel model)
		{
			// Matched by model Id, not by reference; returns false when no view holds that Id.
			RuleStepGraphView view = this.Children.OfType<RuleStepGraphView>().Where(s => s != null && s.Model.Id == model.Id).FirstOrDefault();
			if (view == null)
				return false;

			int column = Grid.GetColumn(view);
			this.Children.Remove(view);

			foreach (FrameworkElement fe in this.Children.OfType<FrameworkElement>())
			{
				if (fe == this.topLine)// must ignore top line
					continue;

				// Every other child right of the removed step moves two columns left to close its
				// gap, matching the two columns dropped below.
				int feCol = Grid.GetColumn(fe);
				if (feCol > column)
					Grid.SetColumn(fe, feCol - 2);
			}

			this.ColumnDefinitions.RemoveAt(this.ColumnDefinitions.Count - 1);
			this.ColumnDefinitions.RemoveAt(this.ColumnDefinitions.Count - 1);

			this.OnChildrenCollectionChanged();
			this.UpdateChildrenPosition();
			return true;
		}
		void EnsureColumn(int index)
		{
			while (!(this.ColumnDefinitions.Count > index))
			{
				this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			}
		}
		void OnChildrenCollectionChanged()
		{
			if (this.topLine != null)
			{
				Grid.SetColumnSpan(this.topLine, Math.Max(1, this.ColumnDefinitions.Count - 2));
			}
			if (this.addContainer != null)
			{
				// The add box sits in the last two columns, or four from the end when the any
				// block and container take the last two; for example, 10 columns with an any
				// container puts it at 6.
				Grid.SetColumn(this.addContainer, Math.Max(0, this.ColumnDefinitions.Count - (this.ShowAnyBlock ? 4 : 2)));
            }
			if (this.anyBlock != null)
			{
				Grid.SetColumn(this.anyBlock, Math.Max(0, this.ColumnDefinitions.Count - 2));
				var any = AnyContainer;
				if (any != null) Grid.SetColumn(any, this.ColumnDefinitions.Count - 2);
            }
			foreach (var l in this.Children.OfType<AllRuleGraphContainer>())
			{
				l.UpdateChildrenPosition();
			}
		}
		internal void UpdateChildrenPosition()
		{
			var steps = Children.OfType<RuleStepGraphView>().ToArray();

			this.UpdateDebugConnectorLines();

			if (steps.Length == 0)
				return;

			// The first step's flags set here are partly overwritten below when it is also the
			// last: a single step ends IsFirst, IsLast and labelled, even inside a parent group.
			// With several steps, only a top-level group's first step is IsFirst, and only the
			// first has a front label.
			steps[0].IsFirst = Model.ParentGroup != null ? false : true;
			steps[0].IsLast = Model.ParentGroup != null && steps.Length <= 1 ? true : false;
			steps[0].HasFrontLabel = true;
			for (int i = 1; i < steps.Length - 1; i++)
			{
				steps[i].IsFirst = false;
				steps[i].IsLast = false;
				steps[i].HasFrontLabel = false;
			}
			steps[steps.Length - 1].IsFirst = (steps.Length == 1 ? true : false);
			steps[steps.Length - 1].IsLast = true;
			steps[steps.Length - 1].HasFrontLabel = (steps.Length == 1 ? true : false);
		}
		internal void UpdateDebugConnectorLines()
		{
			var any = this.AnyContainer;
			// On the current path when the any container is current or on the path; failed once it
			// completed with any failing descendant; success reads this group's own model.
			this.anyBlock.IsOnCurrentPath = any != null && any.Model != null && (any.Model.DebugCurrent || any.Model.DebugCurrentPath);
			this.anyBlock.IsFailure = any != null && any.Model != null && any.Model.DebugCompleted && any.Model.Descendants().Any(i => i.DebugFailure);
			this.anyBlock.IsSuccess = this.Model != null && this.Model.DebugCompleted && this.Model.DebugCurrentPath;
		}
	}
}
