/*
 * Draws a minimap of one or more source elements into a bitmap and lets the user click or drag on
 * it to move the visible area of a diagram. The six View and Diagram dependency properties are
 * copied into viewArea and diagramSize, and each change triggers a re-render, as does a size
 * change during arrange. A render scales the sources to fit, cancels the container's zoom, and,
 * once view and diagram sizes are known, draws a blue rectangle for the visible area and stores
 * the rendered extent in image.Tag. Mouse input maps a point back through that extent to the
 * diagram offsets passed to UpdateViewAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using NorbeTix.UI;

namespace Welnotec.Designers.Flows
{
    public class ZoomWindow : Panel, IDisposable
    {
        /// <summary>
        /// All six dependency properties share this callback. A change to any one of them rebuilds
        /// both cached values from the current properties and re-renders, so setting four view
        /// values causes four renders.
        /// </summary>
        private static void OnViewPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            ZoomWindow dynamicMinimap = source as ZoomWindow;
            if (dynamicMinimap == null)
                return;

            dynamicMinimap.viewArea = new Rect(dynamicMinimap.ViewLeft, dynamicMinimap.ViewTop, dynamicMinimap.ViewWidth, dynamicMinimap.ViewHeight);
            dynamicMinimap.diagramSize = new Size(dynamicMinimap.DiagramWidth, dynamicMinimap.DiagramHeight);

            dynamicMinimap.UpdateImage();
        }

        #region Dependency properties

        public static DependencyProperty ViewLeftProperty = DependencyProperty.Register("ViewLeft", typeof(Double), typeof(ZoomWindow), new PropertyMetadata(OnViewPropertyChanged));
        public static DependencyProperty ViewTopProperty = DependencyProperty.Register("ViewTop", typeof(Double), typeof(ZoomWindow), new PropertyMetadata(OnViewPropertyChanged));
        public static DependencyProperty ViewWidthProperty = DependencyProperty.Register("ViewWidth", typeof(Double), typeof(ZoomWindow), new PropertyMetadata(OnViewPropertyChanged));
        public static DependencyProperty ViewHeightProperty = DependencyProperty.Register("ViewHeight", typeof(Double), typeof(ZoomWindow), new PropertyMetadata(OnViewPropertyChanged));
        public static DependencyProperty DiagramWidthProperty = DependencyProperty.Register("DiagramWidth", typeof(Double), typeof(ZoomWindow), new PropertyMetadata(OnViewPropertyChanged));
        public static DependencyProperty DiagramHeightProperty = DependencyProperty.Register("DiagramHeight", typeof(Double), typeof(ZoomWindow), new PropertyMetadata(OnViewPropertyChanged));

        public double ViewLeft
        {
            get { return (double)GetValue(ViewLeftProperty); }
            set { SetValue(ViewLeftProperty, value); }
        }

        public double ViewTop
        {
            get { return (double)GetValue(ViewTopProperty); }
            set { SetValue(ViewTopProperty, value); }
        }

        public double ViewWidth
        {
            get { return (double)GetValue(ViewWidthProperty); }
            set { SetValue(ViewWidthProperty, value); }
        }

        public double ViewHeight
        {
            get { return (double)GetValue(ViewHeightProperty); }
            set { SetValue(ViewHeightProperty, value); }
        }

        public double DiagramWidth
        {
            get { return (double)GetValue(DiagramWidthProperty); }
            set { SetValue(DiagramWidthProperty, value); }
        }
        
        public double DiagramHeight
        {
            get { return (double)GetValue(DiagramHeightProperty); }
            set { SetValue(DiagramHeightProperty, value); }
        }
       
        #endregion
        
        private FrameworkElement sourceContainer;
        private FrameworkElement[] sources;
        private bool disposed;

        /// <summary>
        /// Both arguments are required, and sources must hold at least one element. The image
        /// ignores hit testing, so the white Background keeps the whole panel receiving mouse
        /// events, and Stretch.Fill lets the image follow the arranged size.
        /// </summary>
        public ZoomWindow(FrameworkElement sourceContainer, params FrameworkElement[] sources)
        {
            if (sourceContainer == null)
                throw new ArgumentNullException("sourceContainer");
            if (sources == null || sources.Length == 0)
                throw new ArgumentNullException("source");

            Background = new SolidColorBrush(Colors.White);

            this.sourceContainer = sourceContainer;
            this.sources = sources;

            image = new Image { IsHitTestVisible = false };
            image.Stretch = Stretch.Fill;
            Children.Add(image);
            MouseLeftButtonDown += OnMouseButtonDown;
            MouseMove += OnMouseMove;
            MouseLeftButtonUp += OnMouseButtonUp;
        }

        ~ZoomWindow()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit Dispose path drops the bitmap reference and sets disposed. The
        /// finalizer path leaves all state unchanged.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                bitmap = null;
                disposed = true;
            }
        }

        private void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse capture keeps later moves and the button release arriving after the pointer
            // leaves the panel. Dragging is enabled only if capture succeeds, but the click itself
            // still moves the view.
            if (CaptureMouse())
                mouseDown = true;

            UpdateViewArea(e);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!mouseDown)
                return;

            UpdateViewArea(e);
        }

        private void OnMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!mouseDown)
                return;

            ReleaseMouseCapture();
            mouseDown = false;
        }

        Action<double, double> updateViewAction;
        private Rect viewArea = Rect.Empty;
        private Size diagramSize = Size.Empty;

        /// <summary>
        /// Receives the clamped horizontal and vertical diagram offsets. Only this class can read
        /// it, and while it is null, mouse input does nothing.
        /// </summary>
        internal Action<double, double> UpdateViewAction
        {
            private get { return updateViewAction; }
            set { updateViewAction = value; }
        }

        private bool mouseDown = false;
        /// <summary>
        /// Centers the view on the pointer. It needs view and diagram sizes that are neither zero
        /// nor NaN, and a rendered extent in image.Tag, which only a render that drew the marker
        /// sets.
        /// </summary>
        private void UpdateViewArea(GlobalPoint center)
        {
            if (diagramSize.Width == 0 || diagramSize.Height == 0 || viewArea.Width == 0 || viewArea.Height == 0)
                return;

            if (double.IsNaN(diagramSize.Width) || double.IsNaN(diagramSize.Height) || double.IsNaN(viewArea.Left) || double.IsNaN(viewArea.Top) || double.IsNaN(viewArea.Width) || double.IsNaN(viewArea.Height))
                return;

            if (!(image.Tag is Point) || UpdateViewAction == null)
                return;

            Point position = center.GetPoint(this); 

            Point transform = (Point)image.Tag;
            // Maps panel coordinates to diagram coordinates through the rendered extent, then
            // subtracts half the view so the point becomes the center. Example: a 2000x1000
            // diagram, a 400x300 view, an extent of (200,100) and a pointer at (50,40) give
            // 2000*50/200-200 = 300 and 1000*40/100-150 = 250.
            double xOffset = diagramSize.Width * position.X / transform.X - viewArea.Width / 2.0;
            double yOffset = diagramSize.Height * position.Y / transform.Y - viewArea.Height / 2.0;

            // Keeps the view inside the diagram: in that example x stays within 0..1600 and y
            // within 0..700. If the view is larger than the diagram the upper bound is negative
            // and Max yields 0.
            xOffset = Math.Max(0, Math.Min(diagramSize.Width - viewArea.Width, xOffset));
            yOffset = Math.Max(0, Math.Min(diagramSize.Height - viewArea.Height, yOffset));

            UpdateViewAction(xOffset, yOffset);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            image.Measure(availableSize);
            return image.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            image.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));

            // Re-renders only when the floored pixel size differs from the current bitmap, so
            // repeated arranges at one size reuse it. arrangingSize hands finalSize to the render,
            // since ActualWidth and ActualHeight may not hold it yet during arrange. It is then
            // cleared so that UpdateImage uses the actual size.
            int width = (int)Math.Floor(finalSize.Width);
            int height = (int)Math.Floor(finalSize.Height);
            if (bitmap == null || bitmap.PixelWidth != width || bitmap.PixelHeight != height)
            {
                arrangingSize = finalSize;
                OnSourceLayoutUpdated(null, EventArgs.Empty);
                arrangingSize = null;
            }

            return finalSize;
        }

        /// <summary>
        /// Rebuilds the whole minimap. It allocates a fresh bitmap at the panel's pixel size,
        /// renders every source in array order, draws the view marker, then invalidates the bitmap
        /// so the image shows the new pixels.
        /// </summary>
        private void OnSourceLayoutUpdated(object sender, EventArgs e)
        {
            int width = (int)Math.Floor(arrangingSize.HasValue ? arrangingSize.Value.Width : ActualWidth);
            int height = (int)Math.Floor(arrangingSize.HasValue ? arrangingSize.Value.Height : ActualHeight);
            // WPF makes no bitmap of no size (before the first layout).
            if (width <= 0 || height <= 0)
                return;

            image.Source = bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Pbgra32, null);

            double sourceWidth, sourceHeight;
            // Uses the container's laid-out size when both dimensions are non-zero. Otherwise it
            // measures the container unconstrained and uses its desired size, so a container that
            // has not been laid out still yields a scale.
            if (sourceContainer.ActualHeight != 0 && sourceContainer.ActualWidth != 0)
            {
                sourceWidth = sourceContainer.ActualWidth;
                sourceHeight = sourceContainer.ActualHeight;
            }
            else
            {
                sourceContainer.Measure(new Size(double.MaxValue, double.MaxValue));
                sourceWidth = sourceContainer.DesiredSize.Width;
                sourceHeight = sourceContainer.DesiredSize.Height;
            }

            ScaleTransform scale = new ScaleTransform();
            scale.ScaleX = bitmap.PixelWidth / sourceWidth;
            scale.ScaleY = bitmap.PixelHeight / sourceHeight;
            // Uses the smaller factor on both axes to keep the aspect ratio. For example, a
            // 200x150 bitmap and a 1000x500 source give 0.2 and 0.3, so both become 0.2 and the
            // render fills 200x100.
            scale.ScaleX = Math.Min(scale.ScaleX, scale.ScaleY);
            scale.ScaleY = scale.ScaleX;
            Transform matrix = scale;

            // Compensates for the zoom level of the source when rendering.
            MatrixTransform diagramTransform = sourceContainer.RenderTransform as MatrixTransform;
            // Dividing by the matrix scale cancels the container's zoom. The group applies this
            // before the fit scale, so with M11 = 2 and a fit of 0.2 a point is scaled by 0.5 and
            // then by 0.2.
            if (diagramTransform != null)
            {
                ScaleTransform diagram = new ScaleTransform
                {
                    ScaleX = 1 / diagramTransform.Matrix.M11,
                    ScaleY = 1 / diagramTransform.Matrix.M22
                };

                TransformGroup transformGroup = new TransformGroup();
                transformGroup.Children.Add(diagram);
                transformGroup.Children.Add(scale);
                matrix = transformGroup;
            }

            foreach (FrameworkElement source in sources)
                bitmap.Render(source, matrix);

            // Render the bounds-marker rectangle
            if (viewArea.Width > 0 && viewArea.Height > 0 && diagramSize.Width > 0 && diagramSize.Height > 0)
            {
                // The source's far corner after transformation is the rendered extent in bitmap
                // pixels. Storing it in Tag lets UpdateViewArea map mouse points back to the
                // diagram.
                Point transformValue = matrix.Transform(new Point(sourceWidth, sourceHeight));
                image.Tag = transformValue;

                ScaleTransform transform = new ScaleTransform { ScaleX = transformValue.X / diagramSize.Width, ScaleY = transformValue.Y / diagramSize.Height };
                Rect rect = transform.TransformBounds(viewArea);
                // The marker is drawn only if its top-left corner lies inside the rendered extent.
                // Its right and bottom edges are trimmed to that extent.
                if (rect.Left < transformValue.X && rect.Top < transformValue.Y)
                {
                    if (rect.Right > transformValue.X)
                        rect.Width = transformValue.X - rect.Left;
                    if (rect.Bottom > transformValue.Y)
                        rect.Height = transformValue.Y - rect.Top;

                    // The Grid hosts the Rectangle so that its Margin places it at the marker's
                    // left and top. The Grid is rendered without a transform because rect is
                    // already in bitmap pixels.
                    Grid containerGrid = new Grid();
                    Rectangle marker = new Rectangle
                    {
                        RadiusX = 4,
                        RadiusY = 4,
                        Margin = new Thickness(rect.Left, rect.Top, 0, 0),
                        Width = rect.Width,
                        Height = rect.Height,
                        StrokeThickness = 1,
                        Stroke = new SolidColorBrush(Colors.Blue)
                    };
                    containerGrid.Children.Add(marker);

                    bitmap.Render(containerGrid, null);
                }
            }

            bitmap.Invalidate();
        }

        internal void UpdateImage()
        {
            OnSourceLayoutUpdated(null, EventArgs.Empty);
        }

        private Image image;
        private WriteableBitmap bitmap;
        private Size? arrangingSize;
    }
}
