/*
 * Lays out children at absolute positions taken from two attached properties, Left and Top, both
 * defaulting to 0. Changing either on a child whose visual parent is this panel makes the panel
 * arrange again. Measuring gives every child unlimited room and reports a bounding size that
 * reaches from the origin to the furthest right and bottom edges of the children. Arranging places
 * each child at its position at its desired size.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Forms.Containers.Internals
{
    /// <summary>
    /// The panel inside a SilverCanvas: places each child at its Left and Top, and sizes to the
    /// furthest child so the canvas's scroll viewer can scroll to it.
    /// </summary>
    public class SilverCanvasPanel : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached(
            "Left", typeof(double), typeof(SilverCanvasPanel), new PropertyMetadata(0.0, OnPositionChanged));

        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached(
            "Top", typeof(double), typeof(SilverCanvasPanel), new PropertyMetadata(0.0, OnPositionChanged));

        public static double GetLeft(DependencyObject element)
        {
            return (double)element.GetValue(LeftProperty);
        }

        public static void SetLeft(DependencyObject element, double value)
        {
            element.SetValue(LeftProperty, value);
        }

        public static double GetTop(DependencyObject element)
        {
            return (double)element.GetValue(TopProperty);
        }

        public static void SetTop(DependencyObject element, double value)
        {
            element.SetValue(TopProperty, value);
        }

        /// <summary>
        /// A change on an element outside this panel, or on one not yet in a visual tree, finds no
        /// parent panel and does nothing.
        /// </summary>
        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var parent = System.Windows.Media.VisualTreeHelper.GetParent(d) as SilverCanvasPanel;
            if (parent != null)
                parent.InvalidateArrange();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // The size starts at 0, so an empty panel measures 0 by 0. A child placed at a
            // negative position never widens it: at Left -50 with width 30 its edge is -20, and
            // the width stays 0.
            double width = 0, height = 0;
            Size infinite = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in Children)
            {
                child.Measure(infinite);
                // Example: a child at Left 40 with desired width 100 makes the width at least 140,
                // and a second child at Left 200 with width 10 raises it to 210.
                width = Math.Max(width, GetLeft(child) + child.DesiredSize.Width);
                height = Math.Max(height, GetTop(child) + child.DesiredSize.Height);
            }
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Each child gets exactly its desired size at its Left and Top, however large
            // finalSize is, and the panel reports back the size it was given.
            foreach (UIElement child in Children)
                child.Arrange(new Rect(new Point(GetLeft(child), GetTop(child)), child.DesiredSize));
            return finalSize;
        }
    }
}
