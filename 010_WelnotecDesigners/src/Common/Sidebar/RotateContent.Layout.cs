/*
 * Lays out its content with width and height swapped, then turns it a quarter turn
 * counterclockwise. This way content laid out as a wide strip fills a tall, narrow slot.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Welnotec.Designers.Common.Sidebar
{
    public sealed partial class RotateContent
    {
        private RotateTransform rotate = null;
        private TranslateTransform translate = null;

        protected override Size MeasureOverride(Size availableSize)
        {
            // Measuring with swapped dimensions and swapping the result back lets the content size
            // itself in rotated space while reporting its footprint in the parent's orientation.
            Size desiredSize = base.MeasureOverride(new Size(availableSize.Height, availableSize.Width));
            return new Size(desiredSize.Height, desiredSize.Width);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size size = new Size(finalSize.Height, finalSize.Width);
            UpdateTranform(size);
            size = base.ArrangeOverride(size);
            return new Size(size.Height, size.Width);
        }

        /// <summary>
        /// Rotates -90 degrees about (h/2, h/2) of the swapped size, then shifts down by width
        /// minus height. Example: a final 30 x 200 gives a size of 200 x 30 and centre (15, 15).
        /// The rotation puts the content at y -170..30, and Y = 170 moves it to 0..200.
        /// </summary>
        private void UpdateTranform(Size size)
        {
            bool updated = false;

            if (rotate == null)
            {
                rotate = new RotateTransform()
                {
                    Angle = -90
                };

                updated = true;
            }

            if (translate == null)
            {
                translate = new TranslateTransform();

                updated = true;
            }

            double
                x = size.Height / 2,
                y = size.Height / 2;

            if (rotate.CenterX != x)
            {
                rotate.CenterX = x;

                updated = true;
            }

            if (rotate.CenterY != y)
            {
                rotate.CenterY = y;

                updated = true;
            }

            x = 0;
            y = size.Width - size.Height;

            if (translate.X != x)
            {
                translate.X = x;

                updated = true;
            }

            if (translate.Y != y)
            {
                translate.Y = y;

                updated = true;
            }

            // The group is rebuilt only when a transform was created or changed, so repeated
            // arranges at one size leave RenderTransform as it is.
            if (updated)
            {
                TransformGroup group = new TransformGroup();

                group.Children.Add(rotate);
                group.Children.Add(translate);
                RenderTransform = group;
            }
        }
    }
}
