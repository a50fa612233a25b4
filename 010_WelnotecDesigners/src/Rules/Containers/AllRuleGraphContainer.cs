/*
 * Lays out a WPF graph view of a rule group: a vertical stack of rule-step views, an EITHER/OR
 * label above it, an add button, a start button, connector rectangles, and an optional
 * any-container docked underneath. Initialize styles the parts and computes the step flags.
 * AddRuleStep and RemoveRuleStep change the stack, then re-run UpdateChildrenPosition. Button and
 * any-block visibility come from bindings to computed properties on this control, so every change
 * that affects them raises a notification by hand. When built as root, the inner grid sits above
 * an actions block and an outcome view in this control's own three rows.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Welnotec.Designers.Rules.Models;
using NorbeTix.UI;
using NorbeTix.UI.Themes;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.XamlConverters;
using BooleanToVisibilityConverter = NorbeTix.UI.XamlConverters.BooleanToVisibilityConverter;
using NorbeTix.UI.Providers;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Welnotec.Designers.Rules.Containers {
    public class AllRuleGraphContainer : AllRuleContainerBase<AnyRuleGraphContainer, RuleStepGraphView> {
        /// <summary>
        /// The public constructor builds the non-root form, which draws into the base class's
        /// InnerGrid instead of a new grid.
        /// </summary>
        public AllRuleGraphContainer()
            : this(false) {
        }
        private AnyInfoBlock anyBlock = null;
        private Rectangle rightConnector;
        private StackPanel stack = null;
        private ButtonBase btnMenu = null;
        private ButtonBase btnStart;
        private Grid grid = null;
        private Rectangle debugConnector;
        ActionsGraphContainer actionsBlock = null;
        OutcomeDataGraphView outcomeView = null;
        RuleBuilderInfoTextBlock info;
        /// <summary>
        /// isRoot decides where the graph lives: a fresh centred grid placed in row 0 of this
        /// control's own rows, or the inherited InnerGrid.
        /// </summary>
        protected AllRuleGraphContainer(bool isRoot)
            : base(true) {
            BooleanToVisibilityConverter vc = new BooleanToVisibilityConverter();
            if (isRoot) {
                RowDefinitions.Clear();
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                ColumnDefinitions.Clear();
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });


                grid = new Grid {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
            }
            else
                grid = InnerGrid;

            // adds a thin rectangle for the vertical connector line at the end
            grid.RowDefinitions.Clear();
            // Row 1 holds the main content, row 2 the connector rectangles, and row 3 the
            // any-container added by the AnyContainer setter; the start button spans all four.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            grid.ColumnDefinitions.Clear();
            // Column 0 is pinned to zero width, so the connectors, main content and any-container
            // all span three columns to avoid collapsing.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Pixel), MaxWidth = 0 });
            grid.ColumnDefinitions.Add(new ColumnDefinition {
                Width = GridLength.Auto,
                MinWidth = 74,
                MaxWidth = 74
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            rightConnector = new Rectangle();
            rightConnector.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            rightConnector.VerticalAlignment = VerticalAlignment.Top;
            rightConnector.Width = 2;
            // A shift of X = 1 is half the 2 px width, so the line is centred on the grid's right
            // edge; the debug line uses 1.5 for its 3 px width.
            rightConnector.RenderTransform = new TranslateTransform { X = 1, Y = 0 };
            Grid.SetColumn(rightConnector, 0);
            Grid.SetColumnSpan(rightConnector, 3);
            Grid.SetRow(rightConnector, 2);
            grid.Children.Add(rightConnector);

            debugConnector = new Rectangle();
            debugConnector.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            debugConnector.VerticalAlignment = VerticalAlignment.Bottom;
            debugConnector.Width = 3;
            debugConnector.Style = RuleStyles.Graph_Line_CurrentPath_DebugStyle;
            // Starts collapsed; the shown code never changes its visibility.
            debugConnector.Visibility = Visibility.Collapsed;
            debugConnector.RenderTransform = new TranslateTransform { X = 1.5, Y = 0 };
            Grid.SetColumn(debugConnector, 0);
            Grid.SetColumnSpan(debugConnector, 3);
            Grid.SetRow(debugConnector, 2);
            grid.Children.Add(debugConnector);


            Grid mainContent = new Grid {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            Grid.SetColumn(mainContent, 0);
            Grid.SetColumnSpan(mainContent, 3);
            Grid.SetRow(mainContent, 1);
            // A transparent brush, unlike a null background, makes the whole area receive mouse
            // hits.
            mainContent.Background = new SolidColorBrush(Colors.Transparent);

            mainContent.RowDefinitions.Clear();
            mainContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.Children.Add(mainContent);

            anyBlock = new AnyInfoBlock();
            anyBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            anyBlock.VerticalAlignment = VerticalAlignment.Center;
            // ShowRightConnector follows AnyBlockHasRightConnector, which the AnyContainer setter
            // binds to the attached container's HasChildRules.
            anyBlock.SetBinding(AnyInfoBlock.ShowRightConnectorProperty, new Binding("AnyBlockHasRightConnector") { Source = this });
            // The block is visible only while an any-container exists. ShowAnyBlock is computed,
            // so it updates only when the setter raises its change notification.
            anyBlock.SetBinding(AnyInfoBlock.VisibilityProperty, new Binding("ShowAnyBlock") { Source = this, Converter = vc });

            anyBlock.Click += OnAnyInfoBlockClick;
            Grid.SetRow(anyBlock, 2);
            Grid.SetColumn(anyBlock, 0);
            mainContent.Children.Add(anyBlock);


            stack = new StackPanel {
                Orientation = System.Windows.Controls.Orientation.Vertical,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top
            };
            stack.Background = null;
            Grid.SetRow(stack, 1);
            Grid.SetColumn(stack, 0);
            mainContent.Children.Add(stack);

            btnMenu = new Button();
            ThemeManager.SetStyleKey(btnMenu, "Text_AllGroup_AddButton");
            btnMenu.Content = "(Add)";
            // IsMenuButtonVisible is computed, so this binding refreshes only when AddRuleStep or
            // RemoveRuleStep raises the notification.
            btnMenu.SetBinding(Button.VisibilityProperty, new Binding("IsMenuButtonVisible") {
                Source = this,
                Converter = new BooleanToVisibilityConverter()
            });
            btnMenu.ClickMode = ClickMode.Release;
            btnMenu.Click += OnMenuButtonClick;
            btnMenu.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            btnMenu.Margin = new Thickness(0, 4, 0, 0);
            // Shares row 1 with the stack and is shown only while the stack is empty, so it stands
            // in for the missing steps.
            Grid.SetRow(btnMenu, 1);
            Grid.SetColumnSpan(btnMenu, 2);
            mainContent.Children.Add(btnMenu);


            // InfoText is a placeholder until UpdateChildrenPosition replaces it with EITHER, OR
            // or an empty string.
            info = new RuleBuilderInfoTextBlock {
                Style = RuleStyles.Graph_RuleItem_FrontLabel_Style,
                InfoText = "INFO",
            };
            info.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            info.VerticalAlignment = VerticalAlignment.Top;
            info.Click += OnFrontInfoLabelClick;
            Grid.SetColumn(info, 0);
            Grid.SetRow(info, 0);
            mainContent.Children.Add(info);

            btnStart = new Button();
            ThemeManager.SetStyleKey(btnStart, "Text_AllGroup_AddButton");
            TranslationHelper.SetTranslationKey(btnStart, "[start rule]");
            btnStart.SetBinding(Button.VisibilityProperty, new Binding("IsStartMenuButtonVisible") {
                Source = this,
                Converter = new BooleanToVisibilityConverter()
            });
            btnStart.Click += OnStartMenuButtonClick;
            btnStart.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            btnStart.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumnSpan(btnStart, 3);
            // Spanning every row and column centres the start button over the whole graph while
            // the rule has no children.
            Grid.SetRowSpan(btnStart, 4);
            grid.Children.Add(btnStart);



            // Root layout: graph in row 0, actions in row 1, outcome view in row 2 with a 30 px
            // top gap.
            if (isRoot) {
                Grid.SetColumn(grid, 0);
                Grid.SetRow(grid, 0);
                Children.Add(grid);

                actionsBlock = new ActionsGraphContainer();
                Grid.SetColumn(actionsBlock, 0);
                Grid.SetRow(actionsBlock, 1);
                actionsBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                actionsBlock.VerticalAlignment = VerticalAlignment.Top;

                Children.Add(actionsBlock);

                outcomeView = new OutcomeDataGraphView();
                Grid.SetRow(outcomeView, 2);
                Grid.SetColumn(outcomeView, 0);
                outcomeView.Margin = new Thickness(0, 30, 0, 0);
                outcomeView.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                outcomeView.VerticalAlignment = VerticalAlignment.Top;
                Children.Add(outcomeView);
            }

            // LayoutUpdated fires after every layout pass anywhere, so the handler keeps its work
            // light and skips hidden tabs.
            LayoutUpdated += OnSelftLayoutUpdated;
        }
        private void OnMenuButtonClick(object sender, RoutedEventArgs e) {
            ShowMenuButtonClicked(btnMenu);
        }
        private void OnAnyInfoBlockClick(AnyInfoBlock block) {
            var any = AnyContainer;
            // Ignores clicks from blocks other than this container's own, and needs an attached
            // any-container with a model. The menu anchors to HitTarget when one is set.
            if (block == anyBlock && any != null && any.Model != null) {
                any.Model.ShowContextMenu(block.HitTarget ?? block, false);
            }
        }
        private void OnFrontInfoLabelClick(RuleBuilderInfoTextBlock obj) {
            if (Model != null)
                Model.ShowContextMenu(obj.LayoutRoot ?? obj, false);
        }
        private void OnStartMenuButtonClick(object sender, RoutedEventArgs args) {
            // Passes true here, whereas the label and any-block handlers pass false.
            if (Model != null)
                Model.ShowContextMenu(btnStart, true);
        }

        public bool IsStartMenuButtonVisible {
            get {
                // True only for a top-level group with no children outside debug mode; a null
                // Children list counts as empty. For example, a root group with one step returns
                // false.
                return Model != null && (Model.Children ?? new IRuleItem[0]).Count() == 0 && Model.ParentGroup == null && ! Model.IsInDebugMode;
            }
        }
        public bool IsMenuButtonVisible {
            get {
                // Debug mode hides the add button even when the model is null is not the case: a
                // null model skips this check and falls through to the stack count.
                if (Model != null && Model.IsInDebugMode)
                    return false;


                // Uses the visual stack, not the model, so the button appears exactly when no step
                // view has been added.
                int stackChildCount = stack.Children.Count();
                if (stackChildCount == 0) {
                    return true;
                }
                return false;
            }
        }
        
        private void OnSelftLayoutUpdated(object sender, EventArgs e) {
            var tab = this.GetProvidedStuff<TabItem>();
            // When no enclosing tab is found, the update still runs; only a found but unselected
            // tab skips it.
            if (tab != null && !tab.IsSelected)
                return;
            UpdateDebugConnectorLines();
        }

        public override void Initialize(AllGroupModel model) {
            // The base call runs first. A null model returns before any styling, so the any-block
            // and right connector stay unstyled.
            base.Initialize(model);
            if (model == null)
                return;
            anyBlock.Style = RuleStyles.Graph_AnyBlock_Style;
            rightConnector.Style = RuleStyles.Graph_Line_Style;

            UpdateChildrenPosition();

            // This flag depends on Model, which has just changed, so its binding must be told to
            // re-read it.
            OnPropertyChanged("IsStartMenuButtonVisible");
            // The actions block and outcome view exist only in the root form, hence the null
            // checks.
            if (actionsBlock != null)
                actionsBlock.Initialize(Model.ActionsModel);
            if (outcomeView != null)
                outcomeView.Initialize(Model);
        }

        public bool AnyBlockHasRightConnector {
            get { return (bool)GetValue(AnyBlockHasRightConnectorProperty); }
            set { SetValue(AnyBlockHasRightConnectorProperty, value); }
        }
        /// <summary>
        /// Defaults to false. ClearValue in the AnyContainer setter removes the HasChildRules
        /// binding and returns it to this default.
        /// </summary>
        public static DependencyProperty AnyBlockHasRightConnectorProperty =
            DependencyProperty.Register("AnyBlockHasRightConnector", typeof(bool), typeof(AllRuleGraphContainer), new PropertyMetadata(false));

        public bool ShowAnyBlock {
            get {
                return AnyContainer != null;
            }
        }
        protected override AnyRuleGraphContainer AnyContainer {
            get {
                // No field stores the container; the grid's children are the state, so at most the
                // first AnyRuleGraphContainer counts.
                return grid.Children.OfType<AnyRuleGraphContainer>().FirstOrDefault();
            }
            set {
                // The old container is removed before the new one is added, keeping the getter's
                // FirstOrDefault unambiguous.
                var any = AnyContainer;
                if (any != null) {
                    grid.Children.Remove(any);
                    ClearValue(AnyBlockHasRightConnectorProperty);
                }
                if (value != null) {
                    value.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    value.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    Grid.SetColumn(value, 0);
                    Grid.SetColumnSpan(value, 3);
                    Grid.SetRow(value, 3);
                    grid.Children.Add(value);
                    SetBinding(AnyBlockHasRightConnectorProperty, new Binding("HasChildRules") { Source = value });
                }
                // Each dependent computed property is announced so the bindings set up in the
                // constructor re-evaluate.
                OnPropertyChanged("AnyContainer");
                OnPropertyChanged("ShowAnyBlock");
                OnPropertyChanged("AnyBlockHasRightConnector");
                OnPropertyChanged("IsStartMenuButtonVisible");
            }
        }
        /// <summary>
        /// Steps are appended, so stack order is display order, and UpdateChildrenPosition derives
        /// its first/last flags from it.
        /// </summary>
        protected override void AddRuleStep(RuleStepGraphView view) {
            view.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            view.VerticalAlignment = VerticalAlignment.Top;
            stack.Children.Add(view);
            UpdateChildrenPosition();
            OnPropertyChanged("IsStartMenuButtonVisible");
            OnPropertyChanged("IsMenuButtonVisible");
        }

        protected override bool RemoveRuleStep(RuleStepModel model) {
            // Matches by model Id rather than by instance. Only the first match is removed, and
            // the method returns false when none is found.
            var views = stack.Children.OfType<RuleStepGraphView>().Where(s => s != null && s.Model.Id == model.Id);
            var view = views.FirstOrDefault();
            if (view == null) return false;
            stack.Children.Remove(view);
            UpdateChildrenPosition();
            OnPropertyChanged("IsStartMenuButtonVisible");
            OnPropertyChanged("IsMenuButtonVisible");
            return true;
        }

        internal void UpdateChildrenPosition() {
            var views = stack.Children.OfType<RuleStepGraphView>().ToArray();

            // An empty string for a missing model or a top-level group; otherwise EITHER for the
            // parent's first child and OR for later ones. For example, the second group under a
            // parent gets "OR".
            string infoText = Model == null || Model.ParentGroup == null ? string.Empty : (Model.ParentGroup.IsFirst(Model) ? "EITHER" : "OR");
            bool hasInfoText = !string.IsNullOrWhiteSpace(infoText);
            
            info.InfoText = infoText;
            // Visibility is written only when it differs, avoiding redundant property changes on
            // each call.
            if( ! hasInfoText && info.Visibility != Visibility.Collapsed )
                info.Visibility = Visibility.Collapsed;
            else if( hasInfoText && info.Visibility != Visibility.Visible )
                info.Visibility = Visibility.Visible;

            UpdateDebugConnectorLines();

            if (views.Count() == 0)
            {
                // With no steps, the any-block draws its own left connector only when nested, and
                // carries the front label whenever there is info text.
                anyBlock.ShowLeftConnector = Model != null && Model.ParentGroup != null;
                anyBlock.HasFrontLabel = hasInfoText;
            }
            else
            {
                anyBlock.ShowLeftConnector = true;
                anyBlock.HasFrontLabel = false;

                // With one step, the last-view lines below overwrite these, leaving IsFirst,
                // IsLast and HasFrontLabel all true. With three steps, the first gets
                // HasFrontLabel, the middle gets all false, and the last gets only IsLast.
                views[0].IsFirst = Model.ParentGroup == null;
                views[0].IsLast = (Model.ParentGroup != null && views.Length <= 1);
                views[0].HasFrontLabel = true;
                // Middle views only; the loop body never runs for fewer than three views.
                for (int i = 1; i < views.Length - 1; i++) {
                    views[i].IsFirst = false;
                    views[i].IsLast = false;
                    views[i].HasFrontLabel = false;
                }

                views[views.Length - 1].IsFirst = views.Length == 1;
                views[views.Length - 1].IsLast = true;
                views[views.Length - 1].HasFrontLabel = views.Length == 1;
            }
        }

        internal void UpdateDebugConnectorLines() {
            var any = AnyContainer;
            // The any-block is highlighted on the current path when the any-container's model is
            // current or on the path. It shows failure once that model has completed with any
            // failed descendant.
            anyBlock.IsOnCurrentPath = any != null && any.Model != null && (any.Model.DebugCurrent || any.Model.DebugCurrentPath);
            anyBlock.IsFailure = any != null && any.Model != null && any.Model.DebugCompleted && any.Model.Descendants().Any(i => i.DebugFailure);
            // Success is read from this group's own model, not from the any-container.
            anyBlock.IsSuccess = Model != null && Model.DebugCompleted && Model.DebugCurrentPath;
        }
    }
}
