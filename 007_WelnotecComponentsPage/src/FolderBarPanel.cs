/*
 * Lays out children in a single row, keeping children marked with the IsFixed attached property
 * and fitting the others from left to right until the width runs out. MeasureOverride sizes the
 * panel from the fixed widths plus as many non-fixed children as fit; ArrangeOverride repeats the
 * fit over visible Button children and moves those that don't fit to negative coordinates, where
 * the clip hides them. Changing IsFixed on an element re-measures the panel that
 * Extenders.GetProvidedStuff returns for it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Providers;

namespace Welnotec.Components.Page
{
    public class FolderBarPanel : Panel
    {
        /// <summary>
        /// Null elements count as not fixed, and SetIsFixed ignores null.
        /// </summary>
        public static bool GetIsFixed(UIElement element)
        {
            return element != null && (Boolean)element.GetValue(IsFixedProperty);
        }

        public static void SetIsFixed(UIElement element, bool value)
        {
            if(element != null)
                element.SetValue(IsFixedProperty, value);
        }

        public static DependencyProperty IsFixedProperty = DependencyProperty.RegisterAttached("IsFixed", typeof(Boolean), typeof(UIElement), new PropertyMetadata(false, IsFixedPropertyChanged));
        private static void IsFixedPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            // Nothing happens when no panel comes back for the source.
            var panel = Extenders.GetProvidedStuff<FolderBarPanel>(source);

            if (panel != null)
                panel.InvalidateMeasure();
        }

        public FolderBarPanel()
        {
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            UIElement[] elements = this.Children.ToArray();

            if (elements.Length == 0)
            {
                return new Size(0, 0);
            }

            // Only visible children are measured, against the full available size, while the sums
            // below read DesiredSize of every child.
            foreach (UIElement child in elements.Where(child => child.Visibility == Visibility.Visible))
            {
                child.Measure(availableSize);
            }

            // Fixed widths are reserved first, so non-fixed children only get what is left.
            // Example: available 300, fixed 50, non-fixed 100, 100, 100: running width 150, then
            // 250, then 350 exceeds 300, so the loop stops and the width is 250.
            double fixedWidth = elements.Where(c => GetIsFixed(c)).Sum(c => c.DesiredSize.Width);
            double widthCount = fixedWidth;

            // Stops at the first child that doesn't fit, even if a later narrower one would.
            foreach (var child in elements.Where(c => !GetIsFixed(c)))
            {
                if (widthCount + child.DesiredSize.Width > availableSize.Width)
                {
                    break;
                }

                else widthCount += child.DesiredSize.Width;
            }

            // The height is that of the tallest child.
            double height = elements.Length == 0 ? availableSize.Height : elements.Max(ui => ui.DesiredSize.Height);
            var size = new Size(widthCount, height);

            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Only visible Buttons are placed; other children are never arranged here.
            var children = this.Children.Where(child => child.Visibility == Visibility.Visible).OfType<Button>();
            double fixedWidth = children.Where(c => GetIsFixed(c)).Sum(c => c.DesiredSize.Width);

            // Starts from the fixed widths, as in measure, so fixed buttons always keep their
            // place.
            double widthCount = fixedWidth;
            double x = 0;
            bool overflow = false;

            foreach (var element in children)
            {
                var elementRect = new Rect(
                    x,
                    0,
                    element.DesiredSize.Width,
                    element.DesiredSize.Height);

                if (element is FrameworkElement)
                {
                    var frameworkElement = (FrameworkElement)element;
                    if (frameworkElement.VerticalAlignment == VerticalAlignment.Bottom)
                        elementRect.Y = finalSize.Height - elementRect.Height;
                    else if (frameworkElement.VerticalAlignment == VerticalAlignment.Center)
                        elementRect.Y = ((finalSize.Height - elementRect.Height) / 2);
                    else if (frameworkElement.VerticalAlignment == VerticalAlignment.Stretch)
                        elementRect.Height = finalSize.Height;
                }

                // Once one non-fixed button overflows, every later non-fixed one is hidden too,
                // keeping the shown ones contiguous. Hidden buttons sit fully above and left of
                // the origin, 10 units clear.
                if (!GetIsFixed(element) && (overflow || widthCount + elementRect.Width > finalSize.Width))
                {
                    overflow = true;
                    elementRect.X = -10 - elementRect.Width;
                    elementRect.Y = -10 - elementRect.Height;
                }
                else
                {
                    x += elementRect.Width;
                    // Fixed widths are already counted in widthCount, so for them only x advances.
                    if (!GetIsFixed(element)) widthCount += elementRect.Width;
                }

                element.Arrange(elementRect);
            }

            this.Clip = new RectangleGeometry
            {
                Rect = new Rect(0, 0, DesiredSize.Width, DesiredSize.Height)
            };
            return DesiredSize;
        }
    }
}
