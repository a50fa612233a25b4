/*
 * Builds the "Then / Return … / Else Return …" row of a rule and reports which of its two result
 * blocks the user chose to change. The grid has one auto-height row, with a bold "Then" label in
 * an auto-width column and a bracketed, two-line holder in a star-width column. Each "(Change)"
 * button records its result block and the matching True or False context type. It then sets the
 * designer's CurrentEditableStep to null and back to this view. The base class reads that choice
 * through StickToTarget and GetLastContextType, and UpdateFromModel refreshes both result texts
 * from the model's display data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers
{
    public sealed class OutcomeDataTextView : OutcomeDataView
    {
        /// <summary>
        /// Shows the result text for the true branch. It reads "n/a" until UpdateFromModel receives
        /// a non-null model.
        /// </summary>
        private RuleBuilderInfoTextBlock trueBlock = null;
        private RuleBuilderInfoTextBlock falseBlock = null;
        /// <summary>
        /// Stays null until a "(Change)" button is clicked, so StickToTarget returns null before
        /// that.
        /// </summary>
        private UIElement selectionTarget = null;
        /// <summary>
        /// Starts as True, so GetLastContextType reports True even if neither button has been
        /// clicked.
        /// </summary>
        private RuleOutcomeDataContextType lastContextType = RuleOutcomeDataContextType.True;

        public OutcomeDataTextView()
        {
            // Any existing row and column definitions are removed first, so the layout is exactly
            // one row and two columns.
            this.RowDefinitions.Clear();
            this.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            this.ColumnDefinitions.Clear();
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            // The star column takes whatever width the auto-width "Then" column leaves over.
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // Then...
            var thenBlock = new RuleBuilderInfoTextBlock()
            {
                InfoText = "Then",
                IsHitTestVisible = false,
                FontWeight = FontWeights.Bold
            };
            Grid.SetColumn(thenBlock, 0);
            Grid.SetRow(thenBlock, 0);
            // The label is top-aligned with a 13-unit top margin, so it stays put however tall the
            // two-line holder on its right grows.
            thenBlock.Margin = new Thickness(0, 13, 0, 0);
            thenBlock.HorizontalAlignment = HorizontalAlignment.Left;
            thenBlock.VerticalAlignment = VerticalAlignment.Top;
            this.Children.Add(thenBlock);

            // Panel Holder
            var thenPanel = new StackPanel() { Orientation = Orientation.Horizontal };

            // Return...
            var returnBlock = new RuleBuilderInfoTextBlock()
            {
                InfoText = "Return",
                IsHitTestVisible = false,
                FontWeight = FontWeights.Bold
            };
            returnBlock.HorizontalAlignment = HorizontalAlignment.Left;
            returnBlock.VerticalAlignment = VerticalAlignment.Center;
            thenPanel.Children.Add(returnBlock);

            // True display...
            this.trueBlock = new RuleBuilderInfoTextBlock()
            {
                InfoText = "n/a",
                IsHitTestVisible = false,
                FontWeight = FontWeights.Normal
            };
            this.trueBlock.HorizontalAlignment = HorizontalAlignment.Left;
            this.trueBlock.VerticalAlignment = VerticalAlignment.Center;
            // The 10-unit side margins keep the result text apart from the "Return" label and the
            // button.
            this.trueBlock.Margin = new Thickness(10, 0, 10, 0);
            thenPanel.Children.Add(this.trueBlock);

            var moreButton = new Button()
            {
                Content = "(Change)",
                ClickMode = ClickMode.Release
            };
            // Each button has its own handler, and that handler fixes which block and context type
            // become the selection.
            moreButton.Click += this.OnChangeTrueButtonClick;
            moreButton.HorizontalAlignment = HorizontalAlignment.Left;
            moreButton.VerticalAlignment = VerticalAlignment.Center;
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(moreButton, "Text_AllGroup_AddButton");
            thenPanel.Children.Add(moreButton);

            // Else panel
            var elsePanel = new StackPanel() { Orientation = Orientation.Horizontal };

            // Else Return...
            var elseReturnBlock = new RuleBuilderInfoTextBlock()
            {
                InfoText = "Else Return",
                IsHitTestVisible = false,
                FontWeight = FontWeights.Bold
            };
            elseReturnBlock.HorizontalAlignment = HorizontalAlignment.Left;
            elseReturnBlock.VerticalAlignment = VerticalAlignment.Center;
            elsePanel.Children.Add(elseReturnBlock);

            // False display...
            this.falseBlock = new RuleBuilderInfoTextBlock()
            {
                InfoText = "n/a",
                IsHitTestVisible = false,
                FontWeight = FontWeights.Normal
            };
            this.falseBlock.HorizontalAlignment = HorizontalAlignment.Left;
            this.falseBlock.VerticalAlignment = VerticalAlignment.Center;
            this.falseBlock.Margin = new Thickness(10, 0, 10, 0);
            elsePanel.Children.Add(this.falseBlock);

            var elseMoreButton = new Button()
            {
                Content = "(Change)",
                ClickMode = ClickMode.Release
            };
            elseMoreButton.Click += this.OnChangeFalseButtonClick;
            elseMoreButton.HorizontalAlignment = HorizontalAlignment.Left;
            elseMoreButton.VerticalAlignment = VerticalAlignment.Center;
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(elseMoreButton, "Text_AllGroup_AddButton");
            elsePanel.Children.Add(elseMoreButton);

            // Dual holder...
            var panelHolder = new StackPanel() { Orientation = Orientation.Vertical };
            // The order of insertion puts the "Return" line above the "Else Return" line.
            panelHolder.Children.Add(thenPanel);
            panelHolder.Children.Add(elsePanel);

            // Edge holder
            var edgeHolder = new BracketsDecorator() {
                Content = panelHolder,
                IsBracketed = true};
            // The bracketed holder goes in the star-width column, next to the "Then" label.
            Grid.SetColumn(edgeHolder, 1);
            Grid.SetRow(edgeHolder, 0);
            this.Children.Add(edgeHolder);
        }

        private void OnChangeTrueButtonClick(object sender, RoutedEventArgs e)
        {
            // The target block and the context type are stored before the designer is touched, so
            // both are current when the designer reads them.
            this.selectionTarget = this.trueBlock;
            this.lastContextType = RuleOutcomeDataContextType.True;

            // Cause selection update...
            var designer = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<RuleDesigner>(this);
            if (designer != null)
            {
                // Clearing the step first makes the next assignment a real change, even when this
                // view is already the current step.
                designer.CurrentEditableStep = null;
                designer.CurrentEditableStep = this;
            }
        }

        private void OnChangeFalseButtonClick(object sender, RoutedEventArgs e)
        {
            // This mirrors the true handler with the false block and the False context type.
            this.selectionTarget = this.falseBlock;
            this.lastContextType = RuleOutcomeDataContextType.False;

            // Cause selection update...
            var designer = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<RuleDesigner>(this);
            if (designer != null)
            {
                designer.CurrentEditableStep = null;
                designer.CurrentEditableStep = this;
            }
        }

        /// <summary>
        /// Returns the result block chosen by the last "(Change)" click, or null if there was none.
        /// </summary>
        public override UIElement StickToTarget
        {
            get
            {
                return this.selectionTarget;
            }
        }

        protected override RuleOutcomeDataContextType GetLastContextType()
        {
            return this.lastContextType;
        }

        protected override void UpdateFromModel(AllGroupModel model)
        {
            // A null model leaves both result texts as they were.
            if (model == null) return;

            // A null result text becomes an empty string, not "n/a".
            this.trueBlock.InfoText = model.DisplayData.RuleResultInfo ?? string.Empty;
            this.falseBlock.InfoText = model.DisplayData.RuleFalseResultInfo ?? string.Empty;
        }
    }
}
