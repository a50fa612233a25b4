/*
 * Displays a rich-text flow annotation as a content control on a flow designer canvas, exposing
 * its colors, shadow, corner radius and text alignment as properties derived from the annotation.
 * The view listens to the annotation's PropertyChanged, marks itself dirty, invalidates the layout
 * of any provided Panel and re-raises the change under its own property names. The template part
 * named "rich" is reloaded from the annotation's rich-text XML. Move and Resize write position and
 * size back to the annotation while a flag suppresses that echo handling. Deleting sends a removal
 * request to the flow edit service away from the UI thread, and a right-click released without
 * pointer movement opens a context menu with a Delete item.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Annotations;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using Welnotec.Controls;
using Welnotec.Designers.Common;
using Welnotec.Designers.Flows.Adorners;

namespace Welnotec.Designers.Flows.AnnotationViews
{
    public partial class RichTextAnnotationView : ContentControl, INotifyPropertyChanged, IAnnotationView, ISelectableObject, IResizableComponent
    {
        #region Data

        /// <summary>
        /// The annotation model this view reads from; Update replaces it and moves the
        /// PropertyChanged subscription to the new instance.
        /// </summary>
        private RichTextAnnotation annotation;
        /// <summary>
        /// Set by every annotation property change, including the ones Move and Resize make; only
        /// GetUpdatedAnnotation(true) clears it.
        /// </summary>
        private bool isDirty = false;
        /// <summary>
        /// True only inside the try blocks of Move and Resize, so OnAnnotationPropertyChanged skips
        /// layout invalidation and re-notification for those writes; the finally blocks reset it
        /// even if a setter throws.
        /// </summary>
        private bool isSettingProperty = false;
        private bool selected = false;

        /// <summary>
        /// Null until OnApplyTemplate finds a RichTextBlock named "rich"; UpdateText and
        /// UpdateTextBackground do nothing while it is null.
        /// </summary>
        private NorbeTix.UI.Controls.RichText.RichTextBlock rte = null;
        #endregion

        #region Construction

        public RichTextAnnotationView(RichTextAnnotation annotation)
        {
            if (annotation == null) throw new ArgumentNullException("annotation");
            this.annotation = annotation;

            // Only Update detaches this handler, so the subscription otherwise lasts as long as
            // the annotation.
            this.annotation.PropertyChanged += OnAnnotationPropertyChanged;
            InitializeComponent();
        }

        /// <summary>
        /// Translates annotation property names into this view's property names. HasShadow raises
        /// AnnotationShadowColor because that getter returns Transparent when HasShadow is false.
        /// BackgroundBrush also pushes the new brush into the rich text block, whose Background is
        /// assigned in code.
        /// </summary>
        private void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Set before the isSettingProperty check, so changes made by Move and Resize still
            // count as dirty.
            isDirty = true;
            if (!isSettingProperty)
            {
                var root = this.GetProvidedStuff<Panel>();
                if (root != null) { root.InvalidateMeasure(); root.InvalidateArrange(); }

                // Names not listed here, such as the display position and size, cause only the
                // dirty flag and the layout invalidation.
                if (e.PropertyName == "CornerRadius")
                    this.OnPropertyChanged("AnnotationCornerRadius");
                else if (e.PropertyName == "BackgroundBrush")
                {
                    this.OnPropertyChanged("AnnotationBackground");
                    UpdateTextBackground();
                }
                else if (e.PropertyName == "BorderBrush")
                    this.OnPropertyChanged("AnnotationBorder");
                else if (e.PropertyName == "ShadowColor")
                    this.OnPropertyChanged("AnnotationShadowColor");
                else if (e.PropertyName == "ShadowDepth")
                    this.OnPropertyChanged("AnnotationShadowDepth");
                else if (e.PropertyName == "HasShadow")
                    this.OnPropertyChanged("AnnotationShadowColor");
                else if (e.PropertyName == "RichText")
                    UpdateText();
                else if (e.PropertyName == "HorizontalTextAlignment")
                    this.OnPropertyChanged("TextHorizontalAlignment");
                else if (e.PropertyName == "VerticalTextAlignment")
                    this.OnPropertyChanged("TextVerticalAlignment");
            }
        }

        #endregion

        #region Properties

        public RichTextAnnotation Annotation
        {
            get { return annotation; }
        }

        FlowAnnotation IAnnotationView.Annotation
        {
            get { return annotation; }
        }

        public double AnnotationCornerRadius
        {
            // A negative radius is clamped, so a CornerRadius of -5 gives 0.
            get { return Math.Max(0, annotation.CornerRadius); }
        }

        public Brush AnnotationBackground
        {
            get
            {
                // Any exception while parsing the color string falls back to white, and each read
                // creates a new brush.
                try
                {
                    return new SolidColorBrush(ColorUtilities.GetColorFromString(Annotation.BackgroundBrush));
                }
                catch
                {
                    return new SolidColorBrush(Colors.White);
                }
            }
        }

        public Brush AnnotationBorder
        {
            get
            {
                try
                {
                    return new SolidColorBrush(ColorUtilities.GetColorFromString(Annotation.BorderBrush));
                }
                catch
                {
                    // A border color that fails to parse falls back to black.
                    return new SolidColorBrush(Colors.Black);
                }
            }
        }

        public Color AnnotationShadowColor
        {
            get
            {
                try
                {
                    // Transparent both when the shadow is turned off and when its color string
                    // fails to parse.
                    return Annotation.HasShadow ? ColorUtilities.GetColorFromString(Annotation.ShadowColor) : Colors.Transparent;
                }
                catch
                {
                    return Colors.Transparent;
                }
            }
        }

        public double AnnotationShadowDepth
        {
            get { return Annotation.ShadowDepth; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as-cast leaves rte null if the part is missing or of another type.
            rte = GetTemplateChild("rich") as NorbeTix.UI.Controls.RichText.RichTextBlock;
            UpdateText();
        }

        private void UpdateText()
        {
            if (rte == null) return;

            // The block content is rebuilt from the annotation's XML, and the background is then
            // applied again.
            NorbeTix.UI.Controls.RichText.RichAreaUtils.LoadBlockCollectionFromXml(rte, annotation.RichText);
            UpdateTextBackground();
        }

        private void UpdateTextBackground()
        {
            if (rte == null) return;
            rte.Background = AnnotationBackground;
        }

        public HorizontalAlignment TextHorizontalAlignment
        {
            get
            {
                // Any value other than Left, Right or Center maps to Stretch.
                switch (annotation.HorizontalTextAlignment)
                {
                    case AnnotationHorizontalAlignment.Left:
                        return HorizontalAlignment.Left;
                    case AnnotationHorizontalAlignment.Right:
                        return HorizontalAlignment.Right;
                    case AnnotationHorizontalAlignment.Center:
                        return HorizontalAlignment.Center;
                    default:
                        return HorizontalAlignment.Stretch;
                }
            }
        }

        public VerticalAlignment TextVerticalAlignment
        {
            get
            {
                // Any value other than Top, Bottom or Center maps to Stretch.
                switch (annotation.VerticalTextAlignment)
                {
                    case AnnotationVerticalAlignment.Top:
                        return VerticalAlignment.Top;
                    case AnnotationVerticalAlignment.Bottom:
                        return VerticalAlignment.Bottom;
                    case AnnotationVerticalAlignment.Center:
                        return VerticalAlignment.Center;
                    default:
                        return VerticalAlignment.Stretch;
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Backing delegate for the explicit add/remove accessors of PropertyChanged.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedEvent;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { PropertyChangedEvent += value; }
            remove { PropertyChangedEvent -= value; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Null when there are no subscribers, in which case nothing is raised.
            if (PropertyChangedEvent != null)
                PropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Measure/Arrange

        /// <summary>
        /// A NaN position becomes 0, and a NaN size becomes 0 before being raised to the minimum;
        /// for example DisplayWidth NaN with MinDisplayWidth 100 gives a width of 100.
        /// </summary>
        public Rect GetBounds()
        {
            return new Rect(
                double.IsNaN(annotation.DisplayX) ? 0 : annotation.DisplayX,
                double.IsNaN(annotation.DisplayY) ? 0 : annotation.DisplayY,
                Math.Max(annotation.MinDisplayWidth, double.IsNaN(annotation.DisplayWidth) ? 0 : annotation.DisplayWidth),
                Math.Max(annotation.MinDisplayHeight, double.IsNaN(annotation.DisplayHeight) ? 0 : annotation.DisplayHeight));
        }

        public void ArrangeSelf(Rect area)
        {
            // Uses the same size rule as GetBounds, so the arranged size matches the reported
            // bounds.
            double w = Math.Max(annotation.MinDisplayWidth, double.IsNaN(annotation.DisplayWidth) ? 0 : annotation.DisplayWidth);
            double h = Math.Max(annotation.MinDisplayHeight, double.IsNaN(annotation.DisplayHeight) ? 0 : annotation.DisplayHeight);

            // The position is made relative to the arranged area's origin; for example DisplayX
            // 300 with area.Left 100 places the view at 200.
            var desiredRect = new Rect(
                (double.IsNaN(annotation.DisplayX) ? 0 : annotation.DisplayX) - area.Left,
                (double.IsNaN(annotation.DisplayY) ? 0 : annotation.DisplayY) - area.Top,
                w, h);

            Arrange(desiredRect);

            // Setting Width or Height invalidates layout, so each is written only when it differs.
            if (Width != w) Width = w;
            if (Height != h) Height = h;
        }

        public bool HitTest(Point point)
        {
            var rect = GetBounds();
            // The comparisons are strict, so a point lying exactly on an edge is not a hit.
            return rect.Left < point.X && rect.Right > point.X && rect.Top < point.Y && rect.Bottom > point.Y;
        }

        #endregion

        #region IAnnotationView Members

        public bool IsDirty
        {
            get { return isDirty; }
        }

        /// <summary>
        /// Returns the same annotation instance that the view holds, not a copy.
        /// </summary>
        public FlowAnnotation GetUpdatedAnnotation(bool clearDirtyFlag)
        {
            if (clearDirtyFlag) isDirty = false;
            return annotation;
        }

        public string Id
        {
            get { return annotation.Id; }
        }

        public void Update(FlowAnnotation annotation)
        {
            if (annotation == null) throw new ArgumentNullException("annotation");
            // The replacement must be a RichTextAnnotation with the same Id; anything else is
            // rejected with an ArgumentException.
            if (!(annotation is RichTextAnnotation) || annotation.Id != Id)
                throw new ArgumentException("Invalid annotation object.", "annotation");

            // Detaching from the old annotation stops its later changes from marking this view
            // dirty.
            if (this.annotation != null) this.annotation.PropertyChanged -= OnAnnotationPropertyChanged;
            this.annotation = (RichTextAnnotation)annotation;
            this.annotation.PropertyChanged += OnAnnotationPropertyChanged;

            Panel root = this.GetProvidedStuff<Panel>();
            if (root != null) { root.InvalidateMeasure(); root.InvalidateArrange(); }

            // Every derived property is raised, because any of them may differ on the new
            // annotation.
            OnPropertyChanged("AnnotationCornerRadius");
            OnPropertyChanged("AnnotationBackground");
            OnPropertyChanged("AnnotationBorder");
            OnPropertyChanged("AnnotationShadowColor");
            OnPropertyChanged("AnnotationShadowDepth");
            // The rich text block has no bound property, so it is reloaded directly.
            UpdateText();
            OnPropertyChanged("TextHorizontalAlignment");
            OnPropertyChanged("TextVerticalAlignment");
        }

        #endregion

        #region ISelectableObject Members

        public UIElement View
        {
            get { return this; }
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                // Returning early on an unchanged value avoids a repeat notification and a repeat
                // save.
                if (selected == value) return;
                selected = value;
                OnPropertyChanged("Selected");

                // Deselection saves the display data of the flow elements through
                // FlowDesignerContent, if one is provided.
                if (!selected)
                {
                    var flowDesignerContent = this.GetProvidedStuff<FlowDesignerContent>();
                    if (flowDesignerContent != null) flowDesignerContent.SaveFlowElementsDisplayData(true);
                }
            }
        }

        public IAdornerManagerFactory AdornerManagerFactory
        {
            // Returns a new factory on every read.
            get { return new RectangleAnnotationAdornerFactory(); }
        }

        public ContextBuilder ContextBuilder
        {
            get
            {
                // Builds a new context on every read, using reflection over the current
                // annotation.
                return new KnownContextBuilder(new ReflectionContextProvider(annotation));
            }
        }

        #endregion

        #region Actions

        public void Delete()
        {
            FlowDesigner designer = this.GetProvidedStuff<FlowDesigner>();
            // Nothing happens when no FlowDesigner is provided.
            if (designer != null) Delete(designer.FlowSessionId, annotation.Id);
        }

        public void Delete(string flowSessionId, string annotationId)
        {
            // On the UI thread the method starts itself again through StartSafeThread with the
            // same arguments, so the service call runs only in the else branch.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<string, string>(Delete, flowSessionId, annotationId);
            }
            else
            {
                FlowEditServiceClient flowEditServiceClient = new FlowEditServiceClient();
                // Sends an empty annotation array together with an array holding only this
                // annotation's Id.
                flowEditServiceClient.UpdateAnnotations(SilverServices.Context, flowSessionId, new FlowAnnotation[0], new string[] { annotationId });
                ClientEventsHandler.GetNow();
            }
        }

        public void ShowContextMenu()
        {
            ContextMenuItem miDelete = new ContextMenuItem("Delete", OnDeleteMenuItemClick);
            ContextMenuItem[] items = { miDelete };
            // The menu has a single Delete item and is shown at the left of this view.
            new ContextMenuView(items)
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
            }.ShowAtLeft(this);
        }

        private void OnDeleteMenuItemClick(ContextMenuItem item)
        {
            Delete();
        }

        #endregion

        #region IResizableComponent Members

        /// <summary>
        /// These geometry members all read GetBounds, so they report the NaN- and minimum-adjusted
        /// values rather than the raw annotation fields.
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
        /// The annotation receives the size as given. GetBounds and ArrangeSelf still raise it to
        /// the minimum when they read it back. The root Panel's measure and this view's own arrange
        /// are invalidated afterwards.
        /// </summary>
        public void Resize(double width, double height)
        {
            try
            {
                isSettingProperty = true;
                annotation.DisplayWidth = width;
                annotation.DisplayHeight = height;
            }
            finally { isSettingProperty = false; }

            var root = this.GetProvidedStuff<Panel>();
            if (root != null) { root.InvalidateMeasure(); InvalidateArrange(); }
        }

        /// <summary>
        /// The annotation receives the new position as given, and the view's NaN handling applies
        /// when it is read back.
        /// </summary>
        public void Move(double left, double top)
        {
            try
            {
                isSettingProperty = true;
                annotation.DisplayX = left;
                annotation.DisplayY = top;
            }
            finally { isSettingProperty = false; }

            var root = this.GetProvidedStuff<Panel>();
            if (root != null) { root.InvalidateMeasure(); InvalidateArrange(); }
        }

        #endregion

        /// <summary>
        /// The press location in root-visual coordinates, recorded on right-button down and cleared
        /// on release.
        /// </summary>
        private GlobalPoint mouseRightButtonLocation = null;
        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseRightButtonLocation = e.GetRootVisualPoint();
            e.Handled = true;
        }

        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release with no press recorded by this view is ignored.
            if (mouseRightButtonLocation == null) return;

            // Converts the recorded press point into this view's coordinates so it can be compared
            // with the release point.
            Point p = mouseRightButtonLocation.GetPoint(this);
            Point q = e.GetPosition(this);
            mouseRightButtonLocation = null;

            // The comparison is exact, so any pointer movement between press and release
            // suppresses the menu.
            if (p.X == q.X && p.Y == q.Y)
            {
                ShowContextMenu();
                e.Handled = true;
            }
        }
    }
}
