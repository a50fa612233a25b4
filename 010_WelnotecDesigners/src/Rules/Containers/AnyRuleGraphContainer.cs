/*
 * Lays out an "any" rule group as a horizontal graph: each child "all" group view takes two grid
 * columns, a thin line runs along the top, and an "(Add)" button sits near the right end. The
 * button only asks the model to add a group. AddAllGroup places a new view in the first free pair
 * of columns, and RemoveAllGroup takes a view out and closes the gap. Both then call
 * OnChildrenCollectionChanged, which re-spans the top line, moves the add button to the
 * second-to-last column and lets each child reposition its own contents. In debug mode the add
 * button is hidden and the line is drawn shorter.
 */
using NorbeTix.UI;
using NorbeTix.UI.Themes;
using Welnotec.Designers.Rules.Models;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

namespace Welnotec.Designers.Rules.Containers
{
    public sealed class AnyRuleGraphContainer
        : AnyRuleContainerBase<AllRuleGraphContainer>
    {
        /// <summary>
        /// Starts in column 1 and is re-spanned by OnChildrenCollectionChanged. It is skipped when
        /// searching for free columns and is never shifted on removal.
        /// </summary>
        Rectangle topLine = null;
        /// <summary>
        /// Holds the (Add) button. Its column follows the column count, so it stays to the right of
        /// the last child view.
        /// </summary>
        Border addContainer = null;

        public AnyRuleGraphContainer()
            : base()
        {
            // Starts with four auto-width columns; child views are placed two columns at a time
            // from column 0.
            this.ColumnDefinitions.Clear();
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            this.RowDefinitions.Clear();
            this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            this.topLine = new Rectangle()
            {
                Stroke = new SolidColorBrush(Color.FromArgb(255, 169, 169, 169)),
                StrokeThickness = 1,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                Height = 2,
            };

            Grid.SetColumn(this.topLine, 1);
            this.Children.Add(this.topLine);

            // The -7 vertical translation draws the box above its layout slot, over the top line,
            // without changing the space it takes in the grid.
            this.addContainer = new Border
            {
                BorderThickness = new Thickness(1),
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 169, 169, 169)),
                Background = new SolidColorBrush(Colors.White),
                Margin = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                RenderTransform = new TranslateTransform { X = 0, Y = -7 }
            };

            Grid.SetColumn(this.addContainer, 3);
            // A span of 2 from column 3 reaches past the four initial columns, so the grid clamps
            // it; OnChildrenCollectionChanged moves the box as columns change.
            Grid.SetColumnSpan(this.addContainer, 2);

            var b = new Button();
            ThemeManager.SetStyleKey(b, "Text_AllGroup_AddButton");
            b.Margin = new Thickness(0);
            b.Content = "(Add)";
            b.Click += OnAddAllGroupButtonClick;
            this.addContainer.Child = b;

            this.Children.Add(this.addContainer);
        }

        public override void Initialize(AnyGroupModel model)
        {
            base.Initialize(model);
            // Debug mode hides the add button, so no group can be added from this view.
            if (model.IsInDebugMode && this.addContainer != null)
                this.addContainer.Visibility = Visibility.Collapsed;
        }

        public bool HasChildRules
        {
            get { return this.Children.OfType<AllRuleGraphContainer>().Count() > 0; }
        }

        void OnAddAllGroupButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.Model != null)
                this.Model.AddAllGroup();
        }

        protected override void AddAllGroup(AllRuleGraphContainer view)
        {
            // Scans the even columns 0, 2, 4, ... for the first one with no view, ignoring the top
            // line and the add box. For example, with views at columns 0 and 2 the new view goes
            // to column 4, and EnsureColumn receives 4 + 1 + 2 = 7.
            var index = 0;
            while (this.Children.OfType<FrameworkElement>().FirstOrDefault(c => c != this.topLine && c != this.addContainer && Grid.GetColumn(c) == index) != null)
            {
                index += 2;
            }

            this.EnsureColumn(index + 1 + 2);

            Grid.SetColumn(view, index);
            Grid.SetColumnSpan(view, 2);
            Grid.SetRow(view, 0);

            view.HorizontalAlignment = HorizontalAlignment.Center;
            view.VerticalAlignment = VerticalAlignment.Top;
            view.Margin = new Thickness(10, 0, 10, 0);
            // Drawn 6 units above its layout slot, close to the add box's 7; the layout space is
            // unchanged.
            view.RenderTransform = new TranslateTransform { X = 0, Y = -6 };

            this.Children.Add(view);
            // Recomputes the top line span and the add box column from the new column count before
            // listeners read HasChildRules.
            this.OnChildrenCollectionChanged();
            this.OnPropertyChanged("HasChildRules");
        }

        protected override bool RemoveAllGroup(AllGroupModel view)
        {
            // Matches by model Id rather than by reference, and returns false when no child view
            // holds that Id.
            var c = this.Children.OfType<AllRuleGraphContainer>().FirstOrDefault(v => v.Model.Id == view.Id);
            if (c == null)
                return false;

            var index = Grid.GetColumn(c);

            this.Children.Remove(c);
            // Closes the gap: every child right of the removed view moves two columns left,
            // including the add box. Only the top line stays at column 1.
            foreach (var child in this.Children.OfType<FrameworkElement>())
            {
                if (child == this.topLine)
                    continue;

                var col = Grid.GetColumn(child);
                if (col > index)
                    Grid.SetColumn(child, col - 2);
            }

            // Drops two column definitions from the end to match the two the view occupied.
            // OnChildrenCollectionChanged then resets the add box to the new count minus 2.
            this.ColumnDefinitions.RemoveAt(this.ColumnDefinitions.Count - 1);
            this.ColumnDefinitions.RemoveAt(this.ColumnDefinitions.Count - 1);

            this.OnChildrenCollectionChanged();
            this.OnPropertyChanged("HasChildRules");

            return true;
        }

        /// <summary>
        /// Reads Model.IsInDebugMode, so a model must be set. With 8 columns the top line spans 6
        /// columns from column 1 (4 in debug mode) and the add box sits in column 6.
        /// </summary>
        void OnChildrenCollectionChanged()
        {
            if (this.topLine != null)
            {
                if (!this.Model.IsInDebugMode)
                    Grid.SetColumnSpan(this.topLine, Math.Max(1, this.ColumnDefinitions.Count - 2));
                else
                    Grid.SetColumnSpan(this.topLine, Math.Max(1, this.ColumnDefinitions.Count - 4));
            }

            if (this.addContainer != null)
            {
                Grid.SetColumn(this.addContainer, Math.Max(0, this.ColumnDefinitions.Count - 2));
            }

            // Each child graph view re-lays its own contents after the columns here have moved.
            foreach(var child in this.Children.OfType<AllRuleGraphContainer>())
            {
                child.UpdateChildrenPosition();
            }
        }
    }
}
