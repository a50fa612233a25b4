/*
 * Displays an arrow flow annotation. The view keeps a reference to the annotation and listens to
 * its PropertyChanged event: any change marks the view dirty, forces the host panel to lay out
 * again and, for ArrowColor, recolors the arrow. Layout uses the same bounding-box math in
 * GetBounds, ArrangeSelf and HitTest. That math turns the annotation's start and end coordinates
 * into a box with a 10-unit minimum size and converts both ends into points local to that box.
 * Deletion runs through the flow edit service on a background thread, reached from the single
 * Delete item of the context menu.
 */
namespace Welnotec.Designers.Flows.AnnotationViews
{
    using DecisionsFramework.Design.Flow;
    using DecisionsFramework.Design.Flow.Annotations;
    using DecisionsFramework.Design.Properties;
    using DecisionsFramework.SL;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using NorbeTix.UI;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Utilities;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Controls.PropertyGrid;
    using Welnotec.Designers.Flows.Adorners;

    public partial class ArrowAnnotationView : ContentControl, INotifyPropertyChanged, IAnnotationView, ISelectableObject
    {
        /// <summary>
        /// The annotation currently shown; Update swaps it for a newer instance with the same Id
        /// and moves the change subscription with it.
        /// </summary>
        private ArrowAnnotation annotation;
        /// <summary>
        /// Set by every annotation property change and cleared only through
        /// GetUpdatedAnnotation(true), so the host can tell which views hold unsaved edits.
        /// </summary>
        private bool isDirty = false;
        private bool isSettingProperty = false;
        private bool selected = false;

        public ArrowAnnotationView(ArrowAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException("annotation");

            this.annotation = annotation;
            this.annotation.PropertyChanged += OnAnnotationPropertyChanged;
            Loaded += ArrowAnnotationView_Loaded;
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Colors the arrow once it is loaded: black when no color string is set, otherwise the
        /// parsed ArrowBrush.
        /// </summary>
        private void ArrowAnnotationView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(annotation.ArrowColor))
                arrow.ArrowBackGround = ArrowBrush;
            else
                arrow.ArrowBackGround = new SolidColorBrush(Colors.Black);
        }

        /// <summary>
        /// The dirty flag is raised before the early return, so a change made while
        /// isSettingProperty is true still counts as an edit and only the relayout is skipped.
        /// </summary>
        private void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            isDirty = true;
            if (isSettingProperty)
                return;

            // Invalidates the panel the helper resolves for this view, if any, so that ArrangeSelf
            // runs again with the new coordinates.
            Panel panel = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<Panel>(this);
            if (panel != null)
            {
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
            }

            // A color change is passed on as an ArrowBrush notification, which also repaints the
            // arrow in OnPropertyChanged.
            if (e.PropertyName == "ArrowColor")
                OnPropertyChanged("ArrowBrush");
        }

        public ArrowAnnotation Annotation
        {
            get { return annotation; }
        }

        FlowAnnotation IAnnotationView.Annotation
        {
            get { return annotation; }
        }

        /// <summary>
        /// Parses ArrowColor into a new brush on every read. If parsing throws, the catch falls
        /// back to blue, which differs from the black used on load when the string is empty.
        /// </summary>
        public Brush ArrowBrush
        {
            get
            {
                try
                {
                    return new SolidColorBrush(ColorUtilities.GetColorFromString(annotation.ArrowColor));
                }
                catch
                {
                    return new SolidColorBrush(Colors.Blue);
                }
            }
        }

        /// <summary>
        /// A NaN coordinate counts as 0, and each side is at least 10 wide. Example: Start (30,50),
        /// End (10,20) gives a rect at (10,20) of size 20x30. Start (0,5), End (40,5) gives height
        /// 0, raised to 10.
        /// </summary>
        public Rect GetBounds()
        {
            double left = Math.Min(double.IsNaN(annotation.EndX) ? 0d : annotation.EndX, double.IsNaN(annotation.StartX) ? 0d : annotation.StartX);
            double top = Math.Min(double.IsNaN(annotation.EndY) ? 0d : annotation.EndY, double.IsNaN(annotation.StartY) ? 0d : annotation.StartY);
            double right = Math.Max(double.IsNaN(annotation.EndX) ? 0d : annotation.EndX, double.IsNaN(annotation.StartX) ? 0d : annotation.StartX);
            double bottom = Math.Max(double.IsNaN(annotation.EndY) ? 0d : annotation.EndY, double.IsNaN(annotation.StartY) ? 0d : annotation.StartY);
            return new Rect(left, top, Math.Max(10d, right - left), Math.Max(10d, bottom - top));
        }

        /// <summary>
        /// Repeats the GetBounds computation so that the control's own box matches what HitTest and
        /// the host see.
        /// </summary>
        public void ArrangeSelf(Rect area)
        {
            double left = Math.Min(double.IsNaN(annotation.EndX) ? 0d : annotation.EndX, double.IsNaN(annotation.StartX) ? 0d : annotation.StartX);
            double top = Math.Min(double.IsNaN(annotation.EndY) ? 0d : annotation.EndY, double.IsNaN(annotation.StartY) ? 0d : annotation.StartY);
            double right = Math.Max(double.IsNaN(annotation.EndX) ? 0d : annotation.EndX, double.IsNaN(annotation.StartX) ? 0d : annotation.StartX);
            double bottom = Math.Max(double.IsNaN(annotation.EndY) ? 0d : annotation.EndY, double.IsNaN(annotation.StartY) ? 0d : annotation.StartY);
            double width = Math.Max(10d, right - left);
            double height = Math.Max(10d, bottom - top);

            // The box is placed relative to the given area's top-left corner, because the area is
            // in designer coordinates and Arrange expects a position inside the parent.
            Arrange(new Rect(left - area.Left, top - area.Top, width, height));

            // Both arrow points are made local to the box. With Start (30,50) and End (10,20) the
            // box origin is (10,20), so point 0 becomes (20,30) and point 1 becomes (0,0).
            arrow.SetPoint(0, new Point(
                double.IsNaN(annotation.StartX) ? 0d : annotation.StartX - left,
                double.IsNaN(annotation.StartY) ? 0d : annotation.StartY - top));
            arrow.SetPoint(1, new Point(
                double.IsNaN(annotation.EndX) ? 0d : annotation.EndX - left,
                double.IsNaN(annotation.EndY) ? 0d : annotation.EndY - top));

            // Width and Height are written only when they differ, so an arrange pass with
            // unchanged geometry does not set them again.
            if (Width != width)
                Width = width;
            if (Height != height)
                Height = height;
        }

        /// <summary>
        /// Moves the point into the box's local space, the same space as the arrow points, then
        /// asks whether it falls within a segment of the arrow's polyline at the given tolerance.
        /// </summary>
        public bool HitTest(Point point)
        {
            Rect bounds = GetBounds();
            point.X -= bounds.Left;
            point.Y -= bounds.Top;
            return NorbeTix.UI.Extenders.IndexOfSegment(arrow.Points, point, 9.42) > -1;
        }

        public bool IsDirty
        {
            get { return isDirty; }
        }

        /// <summary>
        /// Returns the live annotation instance held by the view, not a snapshot, and clears the
        /// dirty flag only on request.
        /// </summary>
        public FlowAnnotation GetUpdatedAnnotation(bool clearDirtyFlag)
        {
            if (clearDirtyFlag)
                isDirty = false;
            return annotation;
        }

        public string Id
        {
            get { return annotation.Id; }
        }

        /// <summary>
        /// Accepts only an ArrowAnnotation with the same Id as the current one; anything else
        /// throws.
        /// </summary>
        public void Update(FlowAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException("annotation");
            if (!(annotation is ArrowAnnotation) || annotation.Id != Id)
                throw new ArgumentException("Invalid annotation object.", "annotation");

            // Unsubscribes from the old instance so its later changes no longer mark this view
            // dirty or trigger relayout.
            if (this.annotation != null)
                this.annotation.PropertyChanged -= OnAnnotationPropertyChanged;

            this.annotation = (ArrowAnnotation)annotation;
            this.annotation.PropertyChanged += OnAnnotationPropertyChanged;

            Panel panel = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<Panel>(this);
            if (panel != null)
            {
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
            }

            OnPropertyChanged("ArrowBrush");
        }

        public UIElement View
        {
            get { return arrow; }
        }

        public Arrow Arrow
        {
            get { return arrow; }
        }

        /// <summary>
        /// Setting the same value does nothing.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                if (selected == value)
                    return;

                selected = value;
                OnPropertyChanged("Selected");

                // On deselection, asks the enclosing designer content, if one is found, to save
                // flow element display data.
                if (!selected)
                {
                    FlowDesignerContent designerContent = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<FlowDesignerContent>(this);
                    if (designerContent != null)
                        designerContent.SaveFlowElementsDisplayData(true);
                }
            }
        }

        public IAdornerManagerFactory AdornerManagerFactory
        {
            get { return new ArrowAdornerFactory(); }
        }

        /// <summary>
        /// Builds a property context by reflection over the current annotation instance.
        /// </summary>
        public ContextBuilder ContextBuilder
        {
            get { return new KnownContextBuilder(new ReflectionContextProvider(annotation)); }
        }

        public void Delete()
        {
            FlowDesigner designer = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<FlowDesigner>(this);
            if (designer != null)
                Delete(designer.FlowSessionId, annotation.Id);
        }

        /// <summary>
        /// On the UI thread this starts itself again on a background thread with the same
        /// arguments, so the service call below never runs on the UI thread.
        /// </summary>
        public void Delete(string flowSessionId, string annotationId)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<string, string>(new Action<string, string>(Delete), flowSessionId, annotationId);
            }
            else
            {
                // Sends an empty annotation array together with a one-element array holding the
                // id, then asks the client event handler to fetch events at once.
                FlowEditServiceClient client = new FlowEditServiceClient();
                client.UpdateAnnotations(SilverServices.Context, flowSessionId, new FlowAnnotation[0], new string[] { annotationId });
                ClientEventsHandler.GetNow();
            }
        }

        /// <summary>
        /// Shows a one-item Delete menu anchored at the center of the arrow's first segment.
        /// </summary>
        public void ShowContextMenu()
        {
            ContextMenuItem[] items = new ContextMenuItem[1];
            items[0] = new ContextMenuItem("Delete", new Action<ContextMenuItem>(OnDeleteMenuItemClick));

            new ContextMenuView(items)
            {
                Title = "Actions",
                HasCloseButton = true,
                HasTitle = true,
                Highlighted = false,
                AutoCloseMenu = true,
                AutoHideMenu = true,
                HasRightConnector = true,
                StickTo = new SegmentCenterPoint(arrow, 0),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            }.Show();
        }

        private void OnDeleteMenuItemClick(ContextMenuItem item)
        {
            Delete();
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // For ArrowBrush the arrow is repainted with a freshly parsed brush before
                // listeners are notified.
                if (propertyName == "ArrowBrush")
                {
                    arrow.ArrowBackGround = ArrowBrush;
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
