/*
 * Draws a THEN/ELSE branch diagram for the rule designer in a grid of two rows and four columns,
 * and shows the value returned on the true side and on the false side. Each "(Change)" button does
 * two things: it records which result block the editor anchors to and which context type (true or
 * false) to edit, and then it re-assigns the designer's current editable step to this view. The
 * base class calls the UpdateFromModel override to refresh the two result texts. It reads
 * GetLastContextType when it builds the editor and its header. The selectionTarget and
 * lastContextType fields are what the button handlers share with those overrides.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Linq.Expressions;

using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;

using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;

using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers
{
    /// <summary>
    /// Supplies the layout and the true/false state for the abstract outcome view. The base class
    /// decides visibility, so this class only fills in the result texts once the view is shown.
    /// </summary>
    public sealed class OutcomeDataGraphView : OutcomeDataView
    {
        #region Members

        /// <summary>
        /// Both blocks are created in the constructor, so after construction they are never null,
        /// and UpdateFromModel relies on that.
        /// </summary>
        private RuleBuilderInfoTextBlock trueBlock = null;
        private RuleBuilderInfoTextBlock falseBlock = null;

        /// <summary>
        /// Stays null until a Change button is clicked, so StickToTarget returns null before the
        /// first click.
        /// </summary>
        private UIElement selectionTarget = null;

        /// <summary>
        /// Defaults to True, so an editor or header built before any click targets the true
        /// outcome.
        /// </summary>
        private RuleOutcomeDataContextType lastContextType = RuleOutcomeDataContextType.True;

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="OutcomeDataGraphView"/> class.
        /// </summary>
        public OutcomeDataGraphView()
            : base()
        {
            // Setup grid graphic structure
            this.RowDefinitions.Clear();
            // Row 0 has a fixed height of 55 pixels and holds the connector lines, diamonds and
            // THEN/ELSE labels. Row 1 sizes to the result boxes.
            this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(55, GridUnitType.Pixel) });
            this.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            this.ColumnDefinitions.Clear();
            // Each branch spans two of these auto-sized columns: the true side uses columns 0–1
            // and the false side uses 2–3. The horizontal line spans the inner columns 1–2.
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            // Create content controls
            Rectangle lineTop = new Rectangle() { Height = 1, StrokeThickness = 1, Stroke = new SolidColorBrush(Color.FromArgb(0xff, 0x8f, 0x8f, 0x8f)), HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(15, 15, 15, 0) };
            // The horizontal line sits at the top of row 0, inset 15 pixels on each side and 15
            // from the top.
            Grid.SetRow(lineTop, 0);
            Grid.SetColumn(lineTop, 1);
            Grid.SetColumnSpan(lineTop, 2);
            this.Children.Add(lineTop);
            // A 30×30 square rotated 45° about its centre (15,15) draws a diamond behind the THEN
            // label, in the same grey as the lines.
            Rectangle lineTopArrow = new Rectangle() { Width = 30, Height = 30, Fill = new SolidColorBrush(Color.FromArgb(0xff, 0x8f, 0x8f, 0x8f)), RenderTransform = new RotateTransform() { CenterX = 15, CenterY = 15, Angle = 45 }, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top };
            Grid.SetRow(lineTopArrow, 0);
            Grid.SetColumn(lineTopArrow, 0);
            Grid.SetColumnSpan(lineTopArrow, 2);
            this.Children.Add(lineTopArrow);
            // Hit testing is off so clicks pass through the label. The 7-pixel top margin places
            // the text over the diamond.
            TextBlock thenBlock = new TextBlock() { Text = "THEN", IsHitTestVisible = false, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 7, 0, 0), FontWeight = FontWeights.Bold, Foreground = new SolidColorBrush(Colors.White) };
            Grid.SetRow(thenBlock, 0);
            Grid.SetColumn(thenBlock, 0);
            Grid.SetColumnSpan(thenBlock, 2);
            this.Children.Add(thenBlock);

            // A 20-pixel vertical stub at the bottom of row 0 runs from the diamond area down
            // toward the result box in row 1.
            Rectangle lineTopT = new Rectangle() { Width = 1, Height = 20, StrokeThickness = 1, Stroke = new SolidColorBrush(Color.FromArgb(0xff, 0x8f, 0x8f, 0x8f)), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom };
            Grid.SetRow(lineTopT, 0);
            Grid.SetColumn(lineTopT, 0);
            Grid.SetColumnSpan(lineTopT, 2);
            this.Children.Add(lineTopT);

            // This is the same diamond as on the true side, centred over columns 2–3.
            Rectangle lineTopElseArrow = new Rectangle() { Width = 30, Height = 30, Fill = new SolidColorBrush(Color.FromArgb(0xff, 0x8f, 0x8f, 0x8f)), RenderTransform = new RotateTransform() { CenterX = 15, CenterY = 15, Angle = 45 }, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top };
            Grid.SetRow(lineTopElseArrow, 0);
            Grid.SetColumn(lineTopElseArrow, 2);
            Grid.SetColumnSpan(lineTopElseArrow, 2);
            this.Children.Add(lineTopElseArrow);
            TextBlock elseBlock = new TextBlock() { Text = "ELSE", IsHitTestVisible = false, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 7, 0, 0), FontWeight = FontWeights.Bold, Foreground = new SolidColorBrush(Colors.White) };
            Grid.SetRow(elseBlock, 0);
            Grid.SetColumn(elseBlock, 2);
            Grid.SetColumnSpan(elseBlock, 2);
            this.Children.Add(elseBlock);

            Rectangle lineTopElseT = new Rectangle() { Width = 1, Height = 20, StrokeThickness = 1, Stroke = new SolidColorBrush(Color.FromArgb(0xff, 0x8f, 0x8f, 0x8f)), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom };
            Grid.SetRow(lineTopElseT, 0);
            Grid.SetColumn(lineTopElseT, 2);
            Grid.SetColumnSpan(lineTopElseT, 2);
            this.Children.Add(lineTopElseT);

            // The result box for the true branch: a light grey border and fill, with 30 pixels of
            // outer margin and 20 of inner padding at each side.
            Border trueBorder = new Border() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, BorderThickness = new Thickness(1), BorderBrush = new SolidColorBrush(Color.FromArgb(0xff, 0xb8, 0xb8, 0xb8)), Background = new SolidColorBrush(Color.FromArgb(0xff, 0xf5, 0xf5, 0xf5)), Margin = new Thickness(30, 0, 30, 0), Padding = new Thickness(20, 0, 20, 0) };
            StackPanel trueStack = new StackPanel() { Orientation = Orientation.Vertical };
            TextBlock returnTrueBlock = new TextBlock() { Text = "Return", IsHitTestVisible = false, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0), FontWeight = FontWeights.Bold };
            trueStack.Children.Add(returnTrueBlock);
            // Shows "n/a" until UpdateFromModel replaces it with the model's result info.
            trueBlock = new RuleBuilderInfoTextBlock() { InfoText = "n/a", IsHitTestVisible = false, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0), FontWeight = FontWeights.Normal };
            trueStack.Children.Add(trueBlock);
            // ClickMode.Release raises Click on mouse-up over the button rather than on press.
            Button trueButton = new Button() { Content = "(Change)", ClickMode = ClickMode.Release, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0) };
            ThemeManager.SetStyleKey(trueButton, "Text_AllGroup_AddButton");
            trueButton.Click += new RoutedEventHandler(OnChangeTrueButtonClick);
            trueStack.Children.Add(trueButton);
            trueBorder.Child = trueStack;
            Grid.SetRow(trueBorder, 1);
            Grid.SetColumn(trueBorder, 0);
            Grid.SetColumnSpan(trueBorder, 2);
            this.Children.Add(trueBorder);

            Border falseBorder = new Border() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, BorderThickness = new Thickness(1), BorderBrush = new SolidColorBrush(Color.FromArgb(0xff, 0xb8, 0xb8, 0xb8)), Background = new SolidColorBrush(Color.FromArgb(0xff, 0xf5, 0xf5, 0xf5)), Margin = new Thickness(30, 0, 30, 0), Padding = new Thickness(20, 0, 20, 0) };
            StackPanel falseStack = new StackPanel() { Orientation = Orientation.Vertical };
            TextBlock returnFalseBlock = new TextBlock() { Text = "Return", IsHitTestVisible = false, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0), FontWeight = FontWeights.Bold };
            falseStack.Children.Add(returnFalseBlock);
            falseBlock = new RuleBuilderInfoTextBlock() { InfoText = "n/a", IsHitTestVisible = false, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, FontWeight = FontWeights.Normal };
            falseStack.Children.Add(falseBlock);
            Button falseButton = new Button() { Content = "(Change)", ClickMode = ClickMode.Release, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0) };
            ThemeManager.SetStyleKey(falseButton, "Text_AllGroup_AddButton");
            falseButton.Click += new RoutedEventHandler(OnChangeFalseButtonClick);
            falseStack.Children.Add(falseButton);
            falseBorder.Child = falseStack;
            // This replaces the 30-pixel side margin set in the initializer, so only the true box
            // keeps outer side spacing.
            falseBorder.Margin = new Thickness(0);
            Grid.SetRow(falseBorder, 1);
            Grid.SetColumn(falseBorder, 2);
            Grid.SetColumnSpan(falseBorder, 2);
            this.Children.Add(falseBorder);
        }

        #endregion

        private void OnChangeTrueButtonClick(object sender, RoutedEventArgs e)
        {
            // Stores the anchor element returned by StickToTarget and the context type that
            // CreateEditor and CreateHeaderView read. Both must be set before the step is
            // re-assigned below.
            this.selectionTarget = this.trueBlock;
            this.lastContextType = RuleOutcomeDataContextType.True;
            RuleDesigner designer = Extenders.GetProvidedStuff<RuleDesigner>(this);
            if (designer != null)
            {
                // Clearing the step before setting it back to this view gives the designer a new
                // value even when this view is already current. For example, this happens when
                // switching from editing the true side to the false side.
                designer.CurrentEditableStep = null;
                designer.CurrentEditableStep = this;
            }
        }

        private void OnChangeFalseButtonClick(object sender, RoutedEventArgs e)
        {
            // This mirrors the true handler, but anchors to the false block and selects the False
            // context.
            this.selectionTarget = this.falseBlock;
            this.lastContextType = RuleOutcomeDataContextType.False;
            RuleDesigner designer = Extenders.GetProvidedStuff<RuleDesigner>(this);
            if (designer != null)
            {
                designer.CurrentEditableStep = null;
                designer.CurrentEditableStep = this;
            }
        }

        /// <summary>
        /// Returns whichever result block the last Change click chose, or null if there has been
        /// none.
        /// </summary>
        public override UIElement StickToTarget { get { return this.selectionTarget; } }

        protected override RuleOutcomeDataContextType GetLastContextType() { return this.lastContextType; }

        /// <summary>
        /// The base class calls this only when the view is visible. Null result strings are shown
        /// as empty text rather than "n/a".
        /// </summary>
        protected override void UpdateFromModel(AllGroupModel model)
        {
            if (model == null) return;

            (this.trueBlock as RuleBuilderInfoTextBlock).InfoText = model.DisplayData.RuleResultInfo ?? string.Empty;
            (this.falseBlock as RuleBuilderInfoTextBlock).InfoText = model.DisplayData.RuleFalseResultInfo ?? string.Empty;
        }
    }
}
