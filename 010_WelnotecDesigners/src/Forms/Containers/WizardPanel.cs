using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// The template part of SilverWizardPanel: a panel drawn with a navigation strip of width
    /// Extent on the Position side, joined to the body by a curve of the given Radius (bulging
    /// into the strip, or into the body when InsideCurve is set). With AutoAdjustMargins the
    /// children are kept out of the strip.
    /// </summary>
    public class WizardPanel : Grid
    {
        public double Radius { get; set; }
        public double Extent { get; set; }
        public Dock Position { get; set; }
        public bool InsideCurve { get; set; }
        public bool AutoAdjustMargins { get; set; }

        public Brush StripBrush { get; set; }

        public WizardPanel()
        {
            StripBrush = new SolidColorBrush(Color.FromArgb(255, 220, 220, 220));
        }

        /// <summary>
        /// Applies changed settings: moves the children's margin and redraws the strip.
        /// </summary>
        public void RefreshPanel()
        {
            Thickness margin = new Thickness(0);
            if (AutoAdjustMargins)
            {
                switch (Position)
                {
                    case Dock.Left: margin.Left = Extent; break;
                    case Dock.Top: margin.Top = Extent; break;
                    case Dock.Bottom: margin.Bottom = Extent; break;
                    default: margin.Right = Extent; break;
                }
            }
            foreach (UIElement child in Children)
            {
                FrameworkElement e = child as FrameworkElement;
                if (e != null)
                    e.Margin = margin;
            }
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            double w = ActualWidth, h = ActualHeight;
            double extent = Math.Max(0, Math.Min(Extent, (Position == Dock.Left || Position == Dock.Right) ? w : h));
            if (extent <= 0 || StripBrush == null)
                return;

            Rect strip;
            switch (Position)
            {
                case Dock.Left: strip = new Rect(0, 0, extent, h); break;
                case Dock.Top: strip = new Rect(0, 0, w, extent); break;
                case Dock.Bottom: strip = new Rect(0, h - extent, w, extent); break;
                default: strip = new Rect(w - extent, 0, extent, h); break;
            }

            Geometry shape = new RectangleGeometry(strip);
            double radius = Math.Max(0, Radius);
            if (radius > 0)
            {
                // The curve is a circle on the edge between strip and body, cut out of the strip
                // (inside curve) or added to it.
                Point center;
                switch (Position)
                {
                    case Dock.Left: center = new Point(strip.Right, h / 2); break;
                    case Dock.Top: center = new Point(w / 2, strip.Bottom); break;
                    case Dock.Bottom: center = new Point(w / 2, strip.Top); break;
                    default: center = new Point(strip.Left, h / 2); break;
                }
                Geometry curve = new EllipseGeometry(center, radius, radius);
                shape = new CombinedGeometry(InsideCurve ? GeometryCombineMode.Exclude : GeometryCombineMode.Union, shape, curve);
            }
            dc.DrawGeometry(StripBrush, null, shape);
        }
    }
}
