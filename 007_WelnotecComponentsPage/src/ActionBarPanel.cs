/*
 * Lays out action buttons in one horizontal row ordered by their SortIndex. Buttons marked with
 * the IsFixed attached property always stay on show, and the other buttons are hidden once the row
 * runs out of width. MeasureOverride and ArrangeOverride each rebuild the same visible, sorted
 * list of ActionButton children and apply the same fit rule, so the width found in measure matches
 * what arrange places. Changing IsFixed on a child starts a fresh measure pass on the panel found
 * for that child.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Providers;

namespace Welnotec.Components.Page
{
    public sealed class ActionBarPanel : Panel
    {
        /// <summary>
        /// A null element reads as not fixed instead of throwing.
        /// </summary>
        public static bool GetIsFixed(UIElement element)
        {
            if (element == null)
            {
                return false;
            }


            return (bool)element.GetValue(IsFixedProperty);
        }

        /// <summary>
        /// A null element is ignored, so nothing is stored.
        /// </summary>
        public static void SetIsFixed(UIElement element, bool value)
        {
            if (element != null)
            {
                element.SetValue(IsFixedProperty, value);
            }
        }

        // Using a DependencyProperty as the backing store for IsFixed.  This enables animation, styling, binding, etc...
        public static DependencyProperty IsFixedProperty =
            DependencyProperty.RegisterAttached(
            "IsFixed",
            typeof(bool),
            typeof(ActionBarPanel),
            new PropertyMetadata(
                false,
                IsFixedPropertyChanged
            )
        );

        /// <summary>
        /// Whether a button is fixed changes how the width is shared, so the panel must measure
        /// again. When no panel is returned for the source, the change has no effect on layout.
        /// </summary>
        private static void IsFixedPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            ActionBarPanel providedStuff = Extenders.GetProvidedStuff<ActionBarPanel>(source);
            if ( providedStuff != null )
            {
                providedStuff.InvalidateMeasure();
            }
        }



        public ActionBarPanel()
        {
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Only visible children that are ActionButtons take part; any other child is neither
            // measured nor arranged here. Buttons with the same SortIndex keep their child order,
            // because orderby is a stable sort.
            var  sorteds =  from  ab  in   (from UIElement child in this.Children
                                    where child.Visibility == Visibility.Visible
                                    select child).OfType<ActionButton>()
                    orderby ab.SortIndex
                    select ab;


            UIElement[] visiblesAndSorteds = sorteds.ToArray();
            // With no visible buttons, the panel asks for no space at all.
            if (visiblesAndSorteds.Length == 0)
            {
                return new Size();
            }
            foreach (UIElement visibleElement in visiblesAndSorteds)
            {
                if (visibleElement.Visibility != Visibility.Visible)
                {
                    continue;
                }

                // Each button is measured against the whole available size, not against the space
                // left over, so DesiredSize is its natural size.
                visibleElement.Measure(availableSize);
            }

            var fixedElements = from UIElement c in visiblesAndSorteds
                                where GetIsFixed(c)
                                select c;
            // Fixed buttons claim their width first, wherever they sit in the sort order.
            double currentUsedWidth = fixedElements.Sum(c => c.DesiredSize.Width);

            // Work out how many children we can fit on this panel
            double totalWidth = currentUsedWidth;
            // Non-fixed buttons are added in sort order, and the loop stops at the first one that
            // does not fit, so a later, narrower button is not counted either. With 200 available,
            // fixed width 50 and non-fixed widths 80, 60 and 30, the total runs 130, then 190,
            // then 220 overflows, so the width is 190.
            foreach (UIElement child in visiblesAndSorteds.Where(c => !GetIsFixed(c)))
            {
                if ((totalWidth + child.DesiredSize.Width) > availableSize.Width)
                {
                    // No room for this child
                    break;
                }
                totalWidth += child.DesiredSize.Width;
            }

            // Height is that of the tallest visible button, including buttons that arrange will
            // later hide.
            double height =  visiblesAndSorteds.Length == 0 ? availableSize.Height : visiblesAndSorteds.Max(ui => ui.DesiredSize.Height);
            return new Size(totalWidth, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var sorteds =   from  ab  in   (from UIElement child in this.Children
                                    where child.Visibility == Visibility.Visible
                                    select child).OfType<ActionButton>()
                    orderby ab.SortIndex
                    select ab;

            // work out the width of the fixed controls
            var fixedElements = from ActionButton c in sorteds
                                where GetIsFixed(c)
                                select c;
            double currentUsedWidth = fixedElements.Sum(c => c.DesiredSize.Width);

            // Work out how many children we can fit on this panel
            double totalWidth = currentUsedWidth;
            // Fixed and non-fixed buttons are placed left to right together in sort order, so a
            // fixed button keeps its sorted position.
            double currentX = 0;

            // Once one non-fixed button overflows, every later non-fixed button is hidden too,
            // which mirrors the break in MeasureOverride.
            bool clippingAfter = false;
            foreach (ActionButton child in sorteds)
            {
                var childRect = new Rect(currentX, 0, child.DesiredSize.Width, child.DesiredSize.Height);
                if (child is FrameworkElement)
                {
                    var childFE = (FrameworkElement)child;
                    // Bottom and Center move the button within the final height, and Stretch makes
                    // it fill that height. Any other alignment leaves it at the top with its
                    // desired height.
                    if (childFE.VerticalAlignment == VerticalAlignment.Bottom)
                    {
                        childRect.Y = finalSize.Height - childRect.Height;
                    }
                    else if (childFE.VerticalAlignment == VerticalAlignment.Center)
                    {
                        childRect.Y = (finalSize.Height - childRect.Height) / 2;
                    }
                    else if (childFE.VerticalAlignment == VerticalAlignment.Stretch)
                    {
                        childRect.Height = finalSize.Height;
                    }
                }
                if (!GetIsFixed(child) && (clippingAfter || ((totalWidth + childRect.Width) > finalSize.Width)))
                {
                    // Then this child must be clipped, this is because:
                    //  clippingAfter == true  - already hit an element until clipping after that...
                    //      or
                    //  showing this one will take no room for the fixed ones
                    clippingAfter = true;
                    // A hidden button is still arranged, but its rectangle is moved wholly above
                    // and to the left of the panel. currentX does not advance, so the next button
                    // shown takes its place.
                    childRect.X = -10 - childRect.Width;
                    childRect.Y = -10 - childRect.Height;
                }
                else
                {
                    // No clip to the RHS, so increment to the next element
                    currentX += childRect.Width;

                    // And use up of the space
                    if (!GetIsFixed(child))
                    {
                        // Fixed widths were counted before the loop, so only non-fixed widths are
                        // added here.
                        totalWidth += childRect.Width;
                    }
                }

                child.Arrange(childRect);
            }

            // And make sure all the sub controls that are clipped will actually be clipped
            Clip = new RectangleGeometry() { Rect = new Rect { X = 0, Y = 0, Width = this.DesiredSize.Width, Height = this.DesiredSize.Height } };

            // Returns the measured size instead of finalSize, so the panel keeps the width worked
            // out in MeasureOverride.
            return DesiredSize;
        }
    }
}
