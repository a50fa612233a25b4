/*
 * Lays out children the way a dock panel does, except that docked children sit just outside the
 * panel's own bounds. A top child goes above, a bottom child below, a left child to the left, and
 * a right child to the right. Undocked children fill the panel. Only undocked children count
 * toward the desired size, so docked ones never enlarge it. The attached `Dock` property is
 * checked in its change callback. An out-of-range value is rolled back to the old value and then
 * an exception is thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;

namespace Welnotec.Designers.Reports.Matrix
{
    public class OuterDockPanel : Panel
    {
        /// <summary>
        /// Specifies docking style.
        /// </summary>
        public static readonly DependencyProperty DockProperty =
            DependencyProperty.RegisterAttached(
                "Dock",
                typeof(Dock?),
                typeof(OuterDockPanel),
                new PropertyMetadata(null, OnDockPropertyChanged));

        /// <summary>
        /// Static, so it is shared by every element. It is set just before the rollback `SetValue`,
        /// so the callback raised by that rollback clears the flag and skips validation.
        /// </summary>
        private static bool _ignorePropertyChange = false;


        /// <summary>
        /// Gets the AttachedProperty indicating how the child element
        /// should be docked in the OuterDockPanel.  Works in the 
        /// same fashion as the DockPanel.
        /// </summary>

        public static Dock? GetDock(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Dock?)element.GetValue(DockProperty);
        }

        /// <summary>
        /// Specifies how the child element should be docked in the OuterDockPanel.  Works in 
        /// the same fashion as the DockPanel.
        /// </summary>

        public static void SetDock(UIElement element, Dock? dock)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(DockProperty, dock);
        }

        /// <summary>
        /// `Dock` has four named members, so only an integer cast such as `(Dock)7` is rejected.
        /// Null means undocked and is accepted.
        /// </summary>
        private static void OnDockPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Dock? dockVal = (Dock?)e.NewValue;
            if (_ignorePropertyChange)
            {
                _ignorePropertyChange = false;
            }
            else if (!(dockVal == null || dockVal == Dock.Left || dockVal == Dock.Top || dockVal == Dock.Right || dockVal == Dock.Bottom))
            {
                _ignorePropertyChange = true;
                UIElement element = (UIElement)d;
                // Restores the previous value before throwing, so the element never keeps the
                // invalid value.
                element.SetValue(DockProperty, (Dock?)e.OldValue);
                string message = string.Format(CultureInfo.InvariantCulture, "Invalid Dock value '{0}'", dockVal);
                throw new ArgumentException(message, "value");
            }
            else
            {
                // The visual parent is asked to re-measure only when it is a `DockPanel`.
                DockPanel parent = VisualTreeHelper.GetParent(d) as DockPanel;
                if(parent!=null)
                    parent.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Each child is measured with the full available size. Example: undocked children of
        /// 100x50 and 80x70 give 100x70, whatever the docked children request.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            double maxChildWidth = 0.0;
            double maxChildHeight = 0.0;
            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);
                if (GetDock(child) == null)
                {
                    Size childDesiredSize = child.DesiredSize;
                    maxChildWidth = Math.Max(maxChildWidth, childDesiredSize.Width);
                    maxChildHeight = Math.Max(maxChildHeight, childDesiredSize.Height);
                }
            }
            return new Size(maxChildWidth, maxChildHeight);
        }

        /// <summary>
        /// Example: with `arrangeSize` of 200x100 and a top child of desired size 200x30, the child
        /// is placed at (0,-30,200,30), directly above the panel. A bottom child starts at y=100.
        /// Docked children keep their desired size and a 0 offset on the other axis.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = Children;
            foreach (UIElement child in Children)
            {
                Dock? dock = GetDock(child);
                int y = 0;
                int x = 0;
                double height = 0;
                double width = 0; 
                
                
                Size size = child.DesiredSize;
                if(dock!=null)
                {
                    height = size.Height;
                    width = size.Width;
                    switch(dock.Value)
                    {
                        case Dock.Bottom:
                            // `Convert.ToInt32` rounds the offset to a whole number, with halves
                            // going to the even neighbour, so fractional sizes can shift a child
                            // by up to half a unit.
                            y = Convert.ToInt32(arrangeSize.Height);
                            break;
                        case Dock.Top:
                            y = Convert.ToInt32(-size.Height);
                            break;
                        case Dock.Right:
                            x = Convert.ToInt32(arrangeSize.Width);
                            break;
                        case Dock.Left:
                            x = Convert.ToInt32(-size.Width);
                            break;
                    }
                }
                else
                {
                    // An undocked child is stretched over the whole panel from (0,0).
                    height = arrangeSize.Height;
                    width = arrangeSize.Width;
                }


                child.Arrange(new Rect(x, y, width, height));
            }
            // The base implementation returns the size it was given, so the panel claims exactly
            // `arrangeSize`.
            return base.ArrangeOverride(arrangeSize);
        }
    }
}
