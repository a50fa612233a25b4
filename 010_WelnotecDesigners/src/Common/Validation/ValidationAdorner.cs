/*
 * Draws a 12-pixel circle with a white outline and a bold white "!" in the same Grid cell, so the
 * text sits centred over the circle. Setting HasErrors or HasWarnings repaints the circle's fill
 * at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Welnotec.Designers.Common.Validation
{
    /// <summary>
    /// The mark a designer puts beside an element that has validation issues: red when it has
    /// errors, orange when it has only warnings, grey for other issues.
    /// </summary>
    public class ValidationAdorner : ContentControl
    {
        private readonly Ellipse mark;
        private bool hasErrors;
        private bool hasWarnings;

        public ValidationAdorner()
        {
            mark = new Ellipse { Width = 12, Height = 12, Stroke = new SolidColorBrush(Colors.White), StrokeThickness = 1 };
            Grid content = new Grid();
            content.Children.Add(mark);
            content.Children.Add(new TextBlock
            {
                Text = "!",
                FontWeight = FontWeights.Bold,
                FontSize = 9,
                Foreground = new SolidColorBrush(Colors.White),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            });
            Content = content;
            // Paints the starting grey, since both flags start false.
            UpdateMark();
        }

        public bool HasErrors
        {
            get { return hasErrors; }
            set { hasErrors = value; UpdateMark(); }
        }

        public bool HasWarnings
        {
            get { return hasWarnings; }
            set { hasWarnings = value; UpdateMark(); }
        }

        private void UpdateMark()
        {
            // Errors take precedence over warnings: with both flags true the mark is red, and with
            // neither it is grey.
            Color color = hasErrors ? Colors.Red : hasWarnings ? Colors.Orange : Colors.Gray;
            mark.Fill = new SolidColorBrush(color);
        }
    }
}
