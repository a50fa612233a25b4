/*
 * Displays an image flow annotation as a movable, resizable box. The image can come from stored
 * bytes, a URL or a document, depending on the annotation's ImageType. The view listens to the
 * annotation: any change marks it dirty. Unless the change came from its own Resize or Move, it
 * also relayouts the host panel and reloads the image or updates the stretch mode. Position and
 * size come from the annotation's display fields, with NaN read as 0 and size held at the
 * annotation's minimums. A right-click that is pressed and released at the same point opens a
 * Delete menu, and deletion runs through the flow edit service on a background thread.
 */
namespace Welnotec.Designers.Flows.AnnotationViews
{
    using DecisionsFramework.Design.Flow;
    using DecisionsFramework.Design.Flow.Annotations;
    using DecisionsFramework.Design.Properties;
    using DecisionsFramework.SL;
    using NorbeTix.UI;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Controls.Imaging;
    using NorbeTix.UI.Controls.PropertyGrid;
    using Welnotec.Designers.Common;
    using Welnotec.Designers.Flows.Adorners;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class ImageAnnotationView : ContentControl, INotifyPropertyChanged, IAnnotationView, ISelectableObject, IResizableComponent
    {
        private ImageAnnotation annotation;
        private bool isDirty = false;
        /// <summary>
        /// True only inside Resize and Move. It lets OnAnnotationPropertyChanged mark the view
        /// dirty while skipping the relayout and reload those methods handle themselves.
        /// </summary>
        private bool isSettingProperty = false;
        private bool selected = false;
        /// <summary>
        /// The "image" template part; it stays null until OnApplyTemplate runs, and UpdateImage
        /// does nothing while it is null.
        /// </summary>
        private SilverImage image = null;
        /// <summary>
        /// Where the right button went down, in root visual coordinates. The button-up handler
        /// reads it and clears it, so the menu opens only after a matching press on this view.
        /// </summary>
        private GlobalPoint mouseRightButtonLocation = null;

        public ImageAnnotationView(ImageAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException("annotation");

            this.annotation = annotation;
            this.annotation.PropertyChanged += OnAnnotationPropertyChanged;
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Edits made through Resize and Move still set the dirty flag, because it is raised before
        /// the isSettingProperty check.
        /// </summary>
        private void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            isDirty = true;
            if (isSettingProperty)
                return;

            Panel panel = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<Panel>(this);
            if (panel != null)
            {
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
            }

            // Any of the four source-related properties reloads the image. KeepAspectRatio only
            // notifies ImageStretch, and other properties cause only the relayout.
            if (e.PropertyName == "ImageUrl" || e.PropertyName == "StaticImage" || e.PropertyName == "DocumentId" || e.PropertyName == "ImageType")
                UpdateImage();
            else if (e.PropertyName == "KeepAspectRatio")
                OnPropertyChanged("ImageStretch");
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template part is looked up here and the image loaded right away, because changes
            // made before the template was applied could not load anything.
            image = GetTemplateChild("image") as SilverImage;
            UpdateImage();
        }

        private void UpdateImage()
        {
            if (image == null)
                return;

            // A Static type with no bytes, or a Url type with an empty URL, loads nothing, so the
            // image loaded before stays visible. Document loads whatever DocumentId holds, and any
            // other type loads nothing.
            if (annotation.ImageType == ImageAnnotationType.Static)
            {
                if (annotation.StaticImage != null)
                    image.LoadImage(new BinaryImageSource(annotation.StaticImage));
            }
            else if (annotation.ImageType == ImageAnnotationType.Url)
            {
                if (!string.IsNullOrEmpty(annotation.ImageUrl))
                    image.LoadImage(new UrlImageSource(annotation.ImageUrl));
            }
            else if (annotation.ImageType == ImageAnnotationType.Document)
            {
                image.LoadImage(new DocumentImageSource(annotation.DocumentId));
            }
        }

        public ImageAnnotation Annotation
        {
            get { return annotation; }
        }

        FlowAnnotation IAnnotationView.Annotation
        {
            get { return annotation; }
        }

        /// <summary>
        /// Uniform keeps the image's proportions inside the box; Fill stretches it to the box on
        /// both axes.
        /// </summary>
        public Stretch ImageStretch
        {
            get
            {
                if (annotation.KeepAspectRatio)
                    return Stretch.Uniform;
                return Stretch.Fill;
            }
        }

        /// <summary>
        /// NaN position or size counts as 0, and size is raised to the annotation's minimum.
        /// Example: DisplayWidth NaN with MinDisplayWidth 50 gives width 50; DisplayWidth 30 with
        /// minimum 50 also gives 50.
        /// </summary>
        public Rect GetBounds()
        {
            return new Rect(
                double.IsNaN(annotation.DisplayX) ? 0d : annotation.DisplayX,
                double.IsNaN(annotation.DisplayY) ? 0d : annotation.DisplayY,
                Math.Max(annotation.MinDisplayWidth, double.IsNaN(annotation.DisplayWidth) ? 0d : annotation.DisplayWidth),
                Math.Max(annotation.MinDisplayHeight, double.IsNaN(annotation.DisplayHeight) ? 0d : annotation.DisplayHeight));
        }

        /// <summary>
        /// Uses the same clamping as GetBounds, so the arranged box, hit testing and the resizer
        /// all agree on the size.
        /// </summary>
        public void ArrangeSelf(Rect area)
        {
            double width = Math.Max(annotation.MinDisplayWidth, double.IsNaN(annotation.DisplayWidth) ? 0d : annotation.DisplayWidth);
            double height = Math.Max(annotation.MinDisplayHeight, double.IsNaN(annotation.DisplayHeight) ? 0d : annotation.DisplayHeight);

            // The position is shifted by the area's top-left corner because Arrange works in the
            // parent's coordinates.
            Arrange(new Rect(
                (double.IsNaN(annotation.DisplayX) ? 0d : annotation.DisplayX) - area.Left,
                (double.IsNaN(annotation.DisplayY) ? 0d : annotation.DisplayY) - area.Top,
                width,
                height));

            // Width and Height are written only when they change, so an arrange pass with
            // unchanged geometry does not set them again.
            if (Width != width)
                Width = width;
            if (Height != height)
                Height = height;
        }

        /// <summary>
        /// Uses strict comparisons, so points on the edge miss. With bounds at (10,10) of size
        /// 50x50, (10,20) misses and (11,20) hits.
        /// </summary>
        public bool HitTest(Point point)
        {
            Rect bounds = GetBounds();
            return bounds.Left < point.X && bounds.Right > point.X && bounds.Top < point.Y && bounds.Bottom > point.Y;
        }

        public bool IsDirty
        {
            get { return isDirty; }
        }

        /// <summary>
        /// Returns the live annotation instance, not a copy, and clears the dirty flag only when
        /// asked to.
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
        /// Accepts only an ImageAnnotation with the Id this view already shows; anything else
        /// throws.
        /// </summary>
        public void Update(FlowAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException("annotation");
            if (!(annotation is ImageAnnotation) || annotation.Id != Id)
                throw new ArgumentException("Invalid annotation object.", "annotation");

            // Moves the change subscription to the new instance so the replaced one can no longer
            // mark this view dirty.
            if (this.annotation != null)
                this.annotation.PropertyChanged -= OnAnnotationPropertyChanged;

            this.annotation = (ImageAnnotation)annotation;
            this.annotation.PropertyChanged += OnAnnotationPropertyChanged;

            Panel panel = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<Panel>(this);
            if (panel != null)
            {
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
            }

            // Reloads the image from the new instance, since its source fields may differ from the
            // old one's.
            UpdateImage();
            OnPropertyChanged("ImageSource");
            OnPropertyChanged("ImageStretch");
        }

        /// <summary>
        /// The whole control is the view, unlike the arrow view, which exposes only its arrow
        /// shape.
        /// </summary>
        public UIElement View
        {
            get { return this; }
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                if (selected == value)
                    return;

                selected = value;
                OnPropertyChanged("Selected");

                // Deselecting asks the enclosing designer content, if found, to save display data,
                // which covers moves and resizes made while the view was selected.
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
            get { return new RectangleAnnotationAdornerFactory(); }
        }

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
        /// arguments, so the service call runs off the UI thread.
        /// </summary>
        public void Delete(string flowSessionId, string annotationId)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<string, string>(new Action<string, string>(Delete), flowSessionId, annotationId);
            }
            else
            {
                // Sends an empty annotation array with a one-element id array, then asks the
                // client event handler to fetch events at once.
                FlowEditServiceClient client = new FlowEditServiceClient();
                client.UpdateAnnotations(SilverServices.Context, flowSessionId, new FlowAnnotation[0], new string[] { annotationId });
                ClientEventsHandler.GetNow();
            }
        }

        public void ShowContextMenu()
        {
            ContextMenuItem[] items = new ContextMenuItem[1];
            items[0] = new ContextMenuItem("Delete", new Action<ContextMenuItem>(OnDeleteMenuItemClick));

            ContextMenuView menu = new ContextMenuView(items)
            {
                Title = "Actions",
                HasCloseButton = true,
                HasTitle = true,
                Highlighted = false,
                AutoCloseMenu = true,
                AutoHideMenu = true,
                HasRightConnector = true,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };

            // The menu is anchored to the image part when it exists, otherwise to the control
            // itself before the template is applied.
            UIElement target = image;
            if (target == null)
                target = this;

            menu.ShowAtLeft(target);
        }

        private void OnDeleteMenuItemClick(ContextMenuItem item)
        {
            Delete();
        }

        /// <summary>
        /// The resizer reads position and size through GetBounds, so it sees the same NaN-to-0 and
        /// minimum-size clamping as layout.
        /// </summary>
        double IResizableComponent.Left
        {
            get { return GetBounds().Left; }
        }

        double IResizableComponent.Top
        {
            get { return GetBounds().Top; }
        }

        double IResizableComponent.Width
        {
            get { return GetBounds().Width; }
        }

        double IResizableComponent.Height
        {
            get { return GetBounds().Height; }
        }

        public bool CanResize
        {
            get { return true; }
        }

        public bool CanMove
        {
            get { return true; }
        }

        public bool CanMoveFromResizer
        {
            get { return true; }
        }

        /// <summary>
        /// The flag is reset in finally so an exception from a setter cannot leave later annotation
        /// changes without relayout.
        /// </summary>
        public void Resize(double width, double height)
        {
            try
            {
                isSettingProperty = true;
                annotation.DisplayWidth = width;
                annotation.DisplayHeight = height;
            }
            finally
            {
                isSettingProperty = false;
            }

            // Layout is invalidated here instead of in OnAnnotationPropertyChanged, which returns
            // early while the flag is set.
            Panel panel = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<Panel>(this);
            if (panel != null)
            {
                panel.InvalidateMeasure();
                InvalidateArrange();
            }
        }

        /// <summary>
        /// Uses the same guard pattern as Resize, so the dirty flag is still raised while the
        /// handler's relayout and image reload are skipped.
        /// </summary>
        public void Move(double left, double top)
        {
            try
            {
                isSettingProperty = true;
                annotation.DisplayX = left;
                annotation.DisplayY = top;
            }
            finally
            {
                isSettingProperty = false;
            }

            Panel panel = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<Panel>(this);
            if (panel != null)
            {
                panel.InvalidateMeasure();
                InvalidateArrange();
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Marks the press handled and records where it happened, in root visual coordinates.
        /// </summary>
        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseRightButtonLocation = ((GlobalPoint)e).GetRootVisualPoint();
            e.Handled = true;
        }

        /// <summary>
        /// Without a recorded press, for example when the button went down elsewhere, the release
        /// is ignored.
        /// </summary>
        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mouseRightButtonLocation == null)
                return;

            // Both points are compared in this control's own coordinates. Any movement between
            // press and release, even one pixel, is treated as a drag and shows no menu.
            Point pressedAt = mouseRightButtonLocation.GetPoint(this);
            Point releasedAt = e.GetPosition(this);
            mouseRightButtonLocation = null;

            if (pressedAt.X == releasedAt.X && pressedAt.Y == releasedAt.Y)
            {
                ShowContextMenu();
                e.Handled = true;
            }
        }
    }
}
