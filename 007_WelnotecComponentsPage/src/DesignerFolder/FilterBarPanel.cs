/*
 * Lays out children left to right in rows that wrap at the available width, and while Expanded is
 * false keeps only the first row in its measured size. MeasureOverride walks the visible children
 * to size the panel and, as a side effect, writes through HasMoreContext to the FilterBarContext
 * in DataContext whether any child spilled past the first row. ArrangeOverride wraps the children
 * again into rows and places each row through ArrangeLine, then clips to the measured size so rows
 * beyond it stay hidden. Changing Expanded or LineHeight raises PropertyChanged and invalidates
 * measure, which reruns both passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnotec.Components.Page.DesignerFolder
{
    /// <summary>
    /// This panel is a similar implementation as WrapPanel, but it works round an alternative feature
    /// It implements the aim of having a number of items, that when the container reaches a maximum height,
    /// will stop including additional components.
    /// </summary>
    public sealed class FilterBarPanel : Panel, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to false, so a new panel shows one row; the change callback re-measures so the
        /// height grows or shrinks with it.
        /// </summary>
        public static DependencyProperty ExpandedProperty = DependencyProperty.Register(
            "Expanded",
            typeof(bool),
            typeof(FilterBarPanel),
            new PropertyMetadata(false, OnExpandedPropertyChanged));

        /// <summary>
        /// Raises PropertyChanged for Expanded and invalidates measure so the row count in
        /// MeasureOverride is recomputed; sources that are not a FilterBarPanel are ignored.
        /// </summary>
        private static void OnExpandedPropertyChanged(
            DependencyObject source,
            DependencyPropertyChangedEventArgs args)
        {
            if (!((source is FilterBarPanel) && (args.NewValue != args.OldValue)))
            {
                return;
            }

            FilterBarPanel panel = (FilterBarPanel)source;
            panel.OnPropertyChanged("Expanded");
            panel.InvalidateMeasure();
        }

        /// <summary>
        /// NaN means no fixed row height, so each row takes the height of its tallest child; any
        /// other value is used as the height of every row in both measure and arrange.
        /// </summary>
        private double lineHeight = Double.NaN;

        /// <summary>
        /// Toggles whether the control has more filter items than currently displayed
        /// </summary>
        public bool Expanded
        {
            get { return (bool)this.GetValue(ExpandedProperty); }
            set { this.SetValue(ExpandedProperty, value); }
        }

        public double LineHeight
        {
            get { return lineHeight; }
            set
            {
                // Values closer than Double.Epsilon count as equal, so no event or re-measure
                // follows.
                if (Math.Abs(lineHeight - value) < Double.Epsilon)
                {
                    return;
                }

                lineHeight = value;
                OnPropertyChanged("LineHeight");
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Reads and writes CanExpandItems on the DataContext when it is a FilterBarContext;
        /// otherwise the getter gives false and the setter does nothing.
        /// </summary>
        public bool HasMoreContext
        {
            get { return (this.DataContext as FilterBarContext) != null && ((FilterBarContext)this.DataContext).CanExpandItems; }
            private set {
                if(this.DataContext is FilterBarContext)
                    ((FilterBarContext)this.DataContext).CanExpandItems = value; }
        }

        public FilterBarPanel()
        {
        }

        /// <summary>
        /// Example: available width 100 and three visible children 40 wide and 20 high. The first
        /// two fit (running width 80); the third would reach 120, so a second row begins.
        /// Collapsed, the loop stops there and the result is 100 by 20; expanded, the third child
        /// opens row two and the result is 100 by 40. Either way HasMoreContext becomes true.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            int rowCount = 0;
            double rowHeight = 0;
            double totalHeight = 0;
            Size totalSize = new Size(0, 0);

            // Children are measured with no size limit, so each reports its full natural size and
            // is never squeezed to fit a row.
            Size size = new Size(double.MaxValue, double.MaxValue);
            // Stays 1 while everything fits in one row; any wrap raises it, which drives
            // HasMoreContext below.
            int groupEndIndex = 1;
            foreach (UIElement child in this.Children)
            {
                if (child == null || child.Visibility != Visibility.Visible)
                {
                    continue;
                }

                child.Measure(size);

                // totalHeight holds the running width of the current row. The rowCount > 0 test
                // keeps a child wider than the panel on its own row instead of opening an empty
                // one.
                if (rowCount > 0 && totalHeight + child.DesiredSize.Width > availableSize.Width)
                {
                    groupEndIndex += 1;

                    /* Skip all #s after first group if we not expanded (we still
                     * need to get the correct count)
                     */
                    if (!Expanded)
                    {
                        break;
                    }

                    // move on to next group
                    rowCount = 1;
                    // Closes the finished row: its width widens the result if larger, and its
                    // height (tallest child or LineHeight) is added.
                    totalSize.Width = Math.Max(totalSize.Width, totalHeight);

                    if (Double.IsNaN(LineHeight))
                        totalSize.Height += rowHeight;
                    else
                        totalSize.Height += LineHeight;

                    // The wrapping child opens the new row, so its width and height seed the
                    // running values.
                    totalHeight = child.DesiredSize.Width;
                    rowHeight = child.DesiredSize.Height;
                }
                else
                {
                    rowCount++;
                    totalHeight += child.DesiredSize.Width;
                    rowHeight = Math.Max(rowHeight, child.DesiredSize.Height);
                }
            }

            // add the last line...
            if (rowCount > 0)
            {
                // Row heights are otherwise added only when the next row starts, so the current
                // row is closed here; with no visible children the size stays 0 by 0.
                totalSize.Width = Math.Max(totalSize.Width, totalHeight);
                if (Double.IsNaN(LineHeight))
                    totalSize.Height += rowHeight;
                else
                    totalSize.Height += LineHeight;
            }

            // A finite width other than Double.MaxValue is taken whole, so the panel fills the
            // offered width; an unbounded width keeps the widest row instead.
            if (!Double.IsNaN(availableSize.Width) && !Double.IsInfinity(availableSize.Width) && Math.Abs(Double.MaxValue - availableSize.Width) > Double.Epsilon)
            {
                totalSize.Width = availableSize.Width;
            }

            // if extra items, enable expand button
            HasMoreContext = groupEndIndex > 1;

            return totalSize;
        }

        /// <summary>
        /// Wraps rows with the same test as MeasureOverride but against finalSize.Width, and lays
        /// out every row even when collapsed; the clip below hides what falls outside. It returns
        /// DesiredSize rather than finalSize.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The list is reused for each row, so ArrangeLine must finish enumerating it before it
            // is cleared.
            List<UIElement> uiElements = new List<UIElement>();
            double lineHeight = 0;
            double totalWidth = 0;
            Size totalSize = new Size(0, 0);

            foreach (UIElement child in this.Children)
            {
                if (child == null || child.Visibility != Visibility.Visible)
                {
                    continue;
                }

                if (uiElements.Count > 0 && totalWidth + child.DesiredSize.Width > finalSize.Width)
                {
                    ArrangeLine(uiElements, lineHeight, ref totalSize);

                    uiElements.Clear();
                    uiElements.Add(child);
                    totalWidth = child.DesiredSize.Width;
                    lineHeight = child.DesiredSize.Height;
                }
                else
                {
                    uiElements.Add(child);
                    totalWidth += child.DesiredSize.Width;
                    lineHeight = Math.Max(lineHeight, child.DesiredSize.Height);
                }
            }

            if (uiElements.Count > 0)
                ArrangeLine(uiElements, lineHeight, ref totalSize);

            // Limits drawing to the measured rectangle, so with Expanded false the rows arranged
            // below the first row's height are not shown.
            this.Clip = new RectangleGeometry
            {
                Rect = new Rect(0, 0, DesiredSize.Width, DesiredSize.Height)
            };

            return DesiredSize;
        }

        /// <summary>
        /// Places one row at the height already used in totalSize, then adds the row's width and
        /// height to totalSize so the next row starts below it.
        /// </summary>
        private void ArrangeLine(IEnumerable<UIElement> elements, double lineHeight, ref Size totalSize)
        {
            if (elements == null)
            {
                throw new ArgumentNullException("elements");
            }

            if (!Double.IsNaN(LineHeight))
                lineHeight = LineHeight;
            double totalWidth = 0;
            double yOffset = totalSize.Height;

            foreach (UIElement element in elements)
            {
                if (element == null || element.Visibility != Visibility.Visible)
                {
                    continue;
                }

                var elementRect = new Rect(
                    new Point(totalWidth, yOffset),
                    element.DesiredSize);
                totalWidth += elementRect.Width;

                FrameworkElement frameworkElement = element as FrameworkElement;
                if (frameworkElement != null)
                {
                    // Aligns within the row height. Example: row 30 high, child 20 high: Bottom
                    // moves it down 10, Center down 5, Stretch makes it 30 high; any other
                    // alignment stays at the row top.
                    if (frameworkElement.VerticalAlignment == VerticalAlignment.Bottom)
                        elementRect.Y = elementRect.Y + lineHeight - elementRect.Height;
                    else if (frameworkElement.VerticalAlignment == VerticalAlignment.Center)
                        elementRect.Y = elementRect.Y + ((lineHeight - elementRect.Height) / 2);
                    else if (frameworkElement.VerticalAlignment == VerticalAlignment.Stretch)
                        elementRect.Height = lineHeight;
                }

                element.Arrange(elementRect);
            }

            totalSize.Width = Math.Max(totalSize.Width, totalWidth);
            totalSize.Height += lineHeight;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
