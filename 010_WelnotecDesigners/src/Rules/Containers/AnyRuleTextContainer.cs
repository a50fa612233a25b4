/*
 * Lays out an "any" rule group as a vertical text list. Each child "all" group view fills column 1
 * of its own row, with a bold clickable label in column 0 that reads "Either" on the first row and
 * "or" on the rest, and an "(Add)" button sits in the row below the newest view. AddAllGroup fills
 * the first free row, and RemoveAllGroup shifts later rows up to keep them compact. The container
 * watches each view's validation issues and copies them onto the label in the same row. Clicking a
 * label opens the context menu of that row's model.
 */
using NorbeTix.UI;
using NorbeTix.UI.Themes;
using Welnotec.Designers.Rules.Models;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Welnotec.Designers.Rules.Containers
{
    public sealed class AnyRuleTextContainer
        : AnyRuleContainerBase<AllRuleTextContainer>
    {
        /// <summary>
        /// Column-0 elements whose Tag is this object are neither removed nor relabelled when the
        /// view in their row goes away.
        /// </summary>
        object fixedChildMarker = new object();

        /// <summary>
        /// Moved to the row after the newest view on add, and shifted up with the other rows on
        /// removal.
        /// </summary>
        System.Windows.Controls.Primitives.ButtonBase addRowButton = null;

        public AnyRuleTextContainer()
            : base()
        {
            this.ColumnDefinitions.Clear();
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // Labels take their natural width in column 0; views stretch over the rest.
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            this.RowDefinitions.Clear();
            this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            this.addRowButton = new Button();
            ThemeManager.SetStyleKey(this.addRowButton, "Text_AllGroup_AddButton");
            this.addRowButton.Content = "(Add)";
            // With Release mode, Click is raised when the button is released, not when it is
            // pressed.
            this.addRowButton.ClickMode = ClickMode.Release;
            this.addRowButton.Click += OnMenuButtonClick;
            this.addRowButton.HorizontalAlignment = HorizontalAlignment.Left;
            this.addRowButton.Margin = new Thickness(0, 4, 0, 0);

            Grid.SetRow(this.addRowButton, 1);
            Grid.SetColumn(this.addRowButton, 0);
            this.Children.Add(this.addRowButton);

            this.IsBracketed = true;
            this.InnerGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
        }

        public override void Initialize(AnyGroupModel model)
        {
            base.Initialize(model);

            // Debug mode hides only the add button; labels and views still appear.
            if (this.Model.IsInDebugMode)
                this.addRowButton.Visibility = Visibility.Collapsed;
        }

        void OnMenuButtonClick(object sender, RoutedEventArgs args)
        {
            if (this.Model != null)
                this.Model.AddAllGroup();
        }

        protected override void AddAllGroup(AllRuleTextContainer view)
        {
            // Finds the first row whose column 1 is empty. With views in rows 0 and 1, the new
            // view gets row 2 and the button moves to row 3.
            var index = 0;
            while (this.Children.OfType<FrameworkElement>().FirstOrDefault(c => Grid.GetRow(c) == index && Grid.GetColumn(c) == 1) != null)
            {
                index++;
            }

            this.EnsureRow(index);

            //show info block
            var block = new RuleBuilderInfoTextBlock
            {
                InfoText = index == 0 ? "Either" : "or",
                Tag = view,
                HorizontalAlignment = HorizontalAlignment.Right,
                FontWeight = System.Windows.FontWeights.Bold,
                Margin = new Thickness(0, 18, 0, 0)
            };
            // The Tag ties the label to its view for the click handler, and RemoveAllGroup
            // detaches this handler again.
            block.Click += OnInfoBlockClick;

            Grid.SetColumn(block, 0);
            Grid.SetRow(block, index);
            this.Children.Add(block);

            //show rule
            view.HorizontalAlignment = HorizontalAlignment.Stretch;
            view.VerticalAlignment = VerticalAlignment.Top;
            view.ShowIfStartingBlock = false;
            // Unsubscribed in RemoveAllGroup, so a removed view no longer updates any label.
            view.PropertyChanged += this.OnAllViewPropertyChanged;

            Grid.SetColumn(view, 1);
            Grid.SetRow(view, index);
            this.Children.Add(view);


            // Keeps the button one row below the newest view.
            if (this.addRowButton != null)
            {
                index++;
                this.EnsureRow(index);
                Grid.SetRow(this.addRowButton, index);
            }
        }

        void OnAllViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The view's row is read when the event fires, so it stays correct after rows shift.
            // Only a RuleBuilderInfoTextBlock in column 0 of that row receives the issues.
            if (e.PropertyName == "ValidationIssues" && sender is AllRuleTextContainer)
            {
                var view = (AllRuleTextContainer)sender;
                var row = Grid.GetRow(view);
                var block = this.Children.OfType<RuleBuilderInfoTextBlock>().Where(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == 0).FirstOrDefault();
                if (block != null)
                    block.ValidationIssues = view.ValidationIssues;
            }
        }

        protected override bool RemoveAllGroup(AllGroupModel view)
        {
            // index holds the child view whose model Id matches; the method returns false when
            // there is none.
            var index = this.Children.OfType<AllRuleTextContainer>().FirstOrDefault(c => c.Model.Id == view.Id);
            if (index == null)
                return false;

            var row = Grid.GetRow(index);
            index.PropertyChanged -= this.OnAllViewPropertyChanged;
            this.Children.Remove(index);

            // The column-0 element in the same row is the view's label. It is unhooked and removed
            // unless tagged with fixedChildMarker.
            var field = this.Children.OfType<FrameworkElement>().Where(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == 0).FirstOrDefault();
            if (field != null && field.Tag != this.fixedChildMarker)
            {
                if (field is RuleBuilderInfoTextBlock)
                    ((RuleBuilderInfoTextBlock)field).Click -= this.OnInfoBlockClick;

                this.Children.Remove(field);
            }

            // Every element below the removed row, including the add button, moves up one row. For
            // example, removing row 1 when views fill rows 0 to 2 moves row 2 to row 1 and the
            // button from row 3 to row 2.
            foreach (var child in this.Children.OfType<FrameworkElement>())
            {
                var childRow = Grid.GetRow(child);
                if (childRow > row)
                    Grid.SetRow(child, childRow - 1);
            }

            // When the first view is removed, the label that moved up into row 0 still reads "or",
            // so it is reset to "Either".
            if (row == 0)
            {
                var firstBlock = this.Children.OfType<RuleBuilderInfoTextBlock>().Where(c => Grid.GetRow(c) == 0 && Grid.GetColumn(c) == 0).FirstOrDefault();
                if (firstBlock != null && firstBlock.Tag != this.fixedChildMarker)
                {
                    firstBlock.InfoText = "Either";
                }
            }

            return true;
        }

        void OnInfoBlockClick(RuleBuilderInfoTextBlock block)
        {
            // Labels with no Tag, or with a Tag that is not an all-group text view, are ignored.
            // Otherwise the clicked label is passed to that view's model's ShowContextMenu.
            if (block == null || block.Tag == null)
                return;

            if (block.Tag is AllRuleTextContainer)
            {
                ((AllRuleTextContainer)block.Tag).Model.ShowContextMenu(block, false);
            }
        }
    }
}
