/*
 * Draws a dashed horizontal line, 8 units on and 8 off, that measures 1 unit high across whatever
 * width the panel is given. MeasureOverride sets the line's end point to the available width or,
 * when that width is unbounded, to the width the base panel measures. ArrangeOverride fills in the
 * end point from the final width if it is still 0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Welnotec.Designers.Rules.Containers
{
    public class CustomLineContainer : Panel
    {
        /// <summary>
        /// Y1 and Y2 are both 0, so the line is horizontal; X2 is set during layout.
        /// </summary>
        Line line = new Line()
        {
            Stroke = new SolidColorBrush(Color.FromArgb(255, 169, 169, 169)),
            StrokeThickness = 1,
            X1 = 0,
            Y1 = 0,
            Y2 = 0,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            Stretch = Stretch.Fill,
        };

        public CustomLineContainer()
        {
            this.line.StrokeDashArray.Clear();
            this.line.StrokeDashOffset = 8;
            this.line.StrokeDashArray.Add(8);
            this.line.StrokeDashArray.Add(8);
            base.Children.Add(this.line);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var desiredSize = availableSize;
            desiredSize.Height = 1;
            // An infinite or NaN width, as under an auto-width column, counts as 0, and the base
            // measurement is used instead.
            desiredSize.Width = (double.IsNaN(availableSize.Width)
                              || double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width);

            if (desiredSize.Width == 0)
                desiredSize.Width = base.MeasureOverride(availableSize).Width;

            // X2 is written only when it differs, so a repeated measure with the same width leaves
            // the line untouched.
            if (this.line.X2 != desiredSize.Width)
            {
                this.line.X2 = desiredSize.Width;
            }

            return base.MeasureOverride(desiredSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Covers the case where measuring left X2 at 0 but arrange supplies a real width.
            if (this.line.X2 == 0 && finalSize.Width != 0)
                this.line.X2 = finalSize.Width;

            return base.ArrangeOverride(finalSize);
        }
    }
}
