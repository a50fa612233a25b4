/*
 * Displays one rectangle annotation on a flow design surface and lets the user select, move,
 * resize and delete it. The view wraps a RectangleAnnotation model and listens to its
 * PropertyChanged event. It re-raises those changes under its own derived property names, such as
 * AnnotationBackground, so bindings on the view refresh, and it marks itself dirty so the surface
 * can collect the updated model. Move and Resize write display coordinates back into the model
 * behind the isSettingProperty guard, then invalidate layout themselves. Deletion is a flow edit
 * service request made off the UI thread, reached from a right-click context menu.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Utilities;
using DecisionsFramework;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Annotations;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.ProcessFocusedExperience;
using DecisionsFramework.SL;
using Welnotec.Designers.Common;
using Welnotec.Designers.Flows.Adorners;

namespace Welnotec.Designers.Flows.AnnotationViews
{
    public partial class RectangleAnnotationView : ContentControl, INotifyPropertyChanged, IAnnotationView, ISelectableObject, IResizableComponent
    {
        /// <summary>
        /// The model shown by this view. It stays subscribed through OnAnnotationPropertyChanged,
        /// and Update moves that subscription to a replacement model.
        /// </summary>
        private RectangleAnnotation annotation;
        /// <summary>
        /// Set by every model property change, including those made by Move and Resize. Only
        /// GetUpdatedAnnotation(true) clears it.
        /// </summary>
        private bool isDirty = false;
        /// <summary>
        /// While true, model changes still mark the view dirty but skip layout invalidation and
        /// re-notification, because Move and Resize invalidate layout themselves.
        /// </summary>
        private bool isSettingProperty = false;
        private bool selected = false;
        /// <summary>
        /// Where the right button went down, in root-visual coordinates. It is null when no press
        /// is pending, and OnMouseRightButtonUp uses it to tell a click from a drag.
        /// </summary>
        private GlobalPoint mouseRightButtonLocation = null;

        public RectangleAnnotationView(RectangleAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException("annotation");

            this.annotation = annotation;
            this.annotation.PropertyChanged += OnAnnotationPropertyChanged;

            this.InitializeComponent();
        }

        /// <summary>
        /// Maps model property names to this view's derived properties. For example, a "HasShadow"
        /// change raises both shadow properties, because both getters read HasShadow. Other names,
        /// such as display coordinates, only invalidate layout.
        /// </summary>
        private void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.isDirty = true;

            if (!this.isSettingProperty)
            {
                // The hosting Panel may not be provided, for example before the view is placed.
                // When it is, invalidating measure and arrange makes it re-read GetBounds.
                Panel panel = this.GetProvidedStuff<Panel>(); ;
                if (panel != null)
                {
                    panel.InvalidateMeasure();
                    panel.InvalidateArrange();
                }

                if (e.PropertyName == "CornerRadius")
                    this.OnPropertyChanged("AnnotationCornerRadius");
                else if (e.PropertyName == "BackgroundBrush")
                    this.OnPropertyChanged("AnnotationBackground");
                else if (e.PropertyName == "BorderBrush")
                    this.OnPropertyChanged("AnnotationBorder");
                else if (e.PropertyName == "ShadowColor")
                    this.OnPropertyChanged("AnnotationShadowColor");
                else if (e.PropertyName == "ShadowDepth")
                    this.OnPropertyChanged("AnnotationShadowDepth");
                else if (e.PropertyName == "HasShadow")
                {
                    this.OnPropertyChanged("AnnotationShadowColor");
                    this.OnPropertyChanged("AnnotationShadowDepth");
                }
            }
        }


        public RectangleAnnotation Annotation
        {
            get { return this.annotation; }
        }

        FlowAnnotation IAnnotationView.Annotation
        {
            get { return this.annotation; }
        }

        public CornerRadius AnnotationCornerRadius
        {
            get
            {
                // Negative radii are clamped, so a stored -5 gives a uniform radius of 0.
                return new CornerRadius(Math.Max(0, this.Annotation.CornerRadius));
            }
        }

        public Brush AnnotationBackground
        {
            get
            {
                // A colour string that fails to parse yields a brush with the default colour
                // instead of throwing into the binding.
                try
                {
                    return new SolidColorBrush(ColorUtilities.GetColorFromString(Annotation.BackgroundBrush));
                }
                catch
                {
                    return new SolidColorBrush();
                }
            }
        }

        public Brush AnnotationBorder
        {
            get
            {
                try
                {
                    return new SolidColorBrush(ColorUtilities.GetColorFromString(this.Annotation.BorderBrush));
                }
                catch
                {
                    return new SolidColorBrush();
                }
            }
        }

        public Color AnnotationShadowColor
        {
            get
            {
                try
                {
                    // Transparent is returned both when the shadow is off and when the colour
                    // string cannot be parsed.
                    return this.Annotation.HasShadow ? ColorUtilities.GetColorFromString(this.Annotation.ShadowColor) : Colors.Transparent;
                }
                catch
                {
                    return Colors.Transparent;
                }
            }
        }

        public double AnnotationShadowDepth
        {
            get
            {
                // When HasShadow is false, -1 is returned in place of the stored depth.
                return this.Annotation.HasShadow ? this.Annotation.ShadowDepth : -1;
            }
        }

        #region IAnnotationView Members

        /// <summary>
        /// NaN position values become 0, and sizes are raised to the model minimums. For example,
        /// DisplayX 40 and DisplayWidth NaN with MinDisplayWidth 100 give left 40 and width 100.
        /// </summary>
        public Rect GetBounds()
        {
            return new Rect(
                double.IsNaN(this.annotation.DisplayX) ? 0 : this.annotation.DisplayX,
                double.IsNaN(this.annotation.DisplayY) ? 0 : this.annotation.DisplayY,
                Math.Max(this.annotation.MinDisplayWidth, double.IsNaN(this.annotation.DisplayWidth) ? 0 : this.annotation.DisplayWidth),
                Math.Max(this.annotation.MinDisplayHeight, double.IsNaN(this.annotation.DisplayHeight) ? 0 : this.annotation.DisplayHeight));
        }

        public void ArrangeSelf(Rect area)
        {
            // Uses the same NaN and minimum handling as GetBounds, but offsets the position by the
            // area's top-left corner. For example, DisplayX 300 with area.Left 100 arranges the
            // view at x 200.
            this.Arrange(new Rect(
                (double.IsNaN(this.annotation.DisplayX) ? 0 : this.annotation.DisplayX) - area.Left,
                (double.IsNaN(this.annotation.DisplayY) ? 0 : this.annotation.DisplayY) - area.Top,
                Math.Max(this.annotation.MinDisplayWidth, double.IsNaN(this.annotation.DisplayWidth) ? 0 : this.annotation.DisplayWidth),
                Math.Max(this.annotation.MinDisplayHeight, double.IsNaN(this.annotation.DisplayHeight) ? 0 : this.annotation.DisplayHeight)));
        }

        public bool HitTest(Point point)
        {
            Rect bounds = this.GetBounds();
            // The comparisons are strict, so a point lying exactly on an edge is not a hit.
            return bounds.Left < point.X && bounds.Right > point.X && bounds.Top < point.Y && bounds.Bottom > point.Y;
        }

        public bool IsDirty
        {
            get { return this.isDirty; }
        }

        /// <summary>
        /// Returns the live model instance this view holds. Passing false lets a caller read it
        /// without clearing the dirty state.
        /// </summary>
        public FlowAnnotation GetUpdatedAnnotation(bool clearDirtyFlag)
        {
            if (clearDirtyFlag)
                this.isDirty = false;

            return this.annotation;
        }

        public string Id
        {
            get { return this.annotation.Id; }
        }

        public void Update(FlowAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException("annotation");
            // Only a RectangleAnnotation with this view's Id is accepted, so the view keeps
            // representing the same annotation.
            if (!(annotation is RectangleAnnotation) || annotation.Id != this.Id)
                throw new ArgumentException("Invalid annotation object.", "annotation");

            // Unsubscribing from the old model stops its later changes from dirtying or refreshing
            // this view.
            if (this.annotation != null)
                this.annotation.PropertyChanged -= OnAnnotationPropertyChanged;
            this.annotation = (RectangleAnnotation)annotation;
            this.annotation.PropertyChanged += OnAnnotationPropertyChanged;

            Panel panel = this.GetProvidedStuff<Panel>(); ;
            if (panel != null)
            {
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
            }

            // Every derived property is re-raised because any field of the new model may differ.
            // Update does not set isDirty.
            this.OnPropertyChanged("AnnotationCornerRadius");
            this.OnPropertyChanged("AnnotationBackground");
            this.OnPropertyChanged("AnnotationBorder");
            this.OnPropertyChanged("AnnotationShadowColor");
            this.OnPropertyChanged("AnnotationShadowDepth");
        }

        #endregion

        #region ISelectableObject Members

        public UIElement View
        {
            get { return this; }
        }

        public bool Selected
        {
            get { return this.selected; }
            // Assigning the current value does nothing. Deselecting asks the provided
            // FlowDesignerContent, if any, to save the flow elements' display data.
            set
            {
                if (this.selected == value)
                    return;

                this.selected = value;
                this.OnPropertyChanged("Selected");

                if (!this.selected)
                {
                    FlowDesignerContent flowDesignerContent = this.GetProvidedStuff<FlowDesignerContent>();
                    if (flowDesignerContent != null)
                        flowDesignerContent.SaveFlowElementsDisplayData(true);
                }
            }
        }

        public IAdornerManagerFactory AdornerManagerFactory
        {
            // Each read creates a new factory.
            get { return new RectangleAnnotationAdornerFactory(); }
        }

        public ContextBuilder ContextBuilder
        {
            // The context is built by reflecting over the annotation model, not over this view,
            // and a new builder is created on each read.
            get { return new KnownContextBuilder(new ReflectionContextProvider(this.annotation)); }
        }

        /// <summary>
        /// Does nothing when no FlowDesigner is provided.
        /// </summary>
        public void Delete()
        {
            FlowDesigner flowDesigner = this.GetProvidedStuff<FlowDesigner>();
            if (flowDesigner != null)
                Delete(flowDesigner.FlowSessionId, this.annotation.Id);
        }
        public void Delete(string flowSessionId, string annotationId)
        {
            // When called on the UI thread, this method restarts itself on a separate thread with
            // the same arguments, so the service call below never runs on the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<string, string>(this.Delete, flowSessionId, annotationId);
                return;
            }

            FlowEditServiceClient client = new FlowEditServiceClient();

            // Sends no annotations to update and this single Id to remove.
            client.UpdateAnnotations(SilverServices.Context, flowSessionId, new FlowAnnotation[0], new string[] { annotationId });
            ClientEventsHandler.GetNow();
        }

        /// <summary>
        /// Offers a single Delete action in a menu shown to the left of this view.
        /// </summary>
        public void ShowContextMenu()
        {
            new ContextMenuView(
                new ContextMenuItem[] 
                {
                    new ContextMenuItem("Delete", this.OnDeleteMenuItemClick)
                })
            {
                Title = "Actions",
                HasCloseButton = true,
                HasTitle = true,
                Highlighted = false,
                AutoCloseMenu = true,
                AutoHideMenu = true,
                HasRightConnector = true,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            }.ShowAtLeft(this);
        }

	    private void OnDeleteMenuItemClick(ContextMenuItem item)
	    {
		    this.Delete();
	    }

        #endregion

        #region IResizableComponent

        /// <summary>
        /// All four IResizableComponent dimensions come from GetBounds, so they share its NaN and
        /// minimum-size handling.
        /// </summary>
        double IResizableComponent.Left
        {
            get { return this.GetBounds().Left; }
        }

        double IResizableComponent.Top
        {
            get { return this.GetBounds().Top; }
        }
        
        double IResizableComponent.Width
        {
            get { return this.GetBounds().Width; }
        }
        
        double IResizableComponent.Height
        {
            get { return this.GetBounds().Height; }
        }

        /// <summary>
        /// Resizing, moving and moving from the resizer are all always allowed.
        /// </summary>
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
        /// The guard makes the model's change events mark the view dirty without re-notifying. The
        /// finally block resets the guard even if a setter throws. Afterwards the panel's measure
        /// and this view's arrange are invalidated, but only when a Panel is provided.
        /// </summary>
        public void Resize(double width, double height)
        {
            try
            {
                this.isSettingProperty = true;
                this.annotation.DisplayWidth = width;
                this.annotation.DisplayHeight = height;
            }
            finally
            {
                this.isSettingProperty = false;
            }

            Panel panel = this.GetProvidedStuff<Panel>(); ;
            if (panel != null)
            {
                panel.InvalidateMeasure();
                this.InvalidateArrange();
            }
        }

        /// <summary>
        /// Follows the same guarded write and invalidation order as Resize, for position instead of
        /// size.
        /// </summary>
        public void Move(double left, double top)
        {
            try
            {
                this.isSettingProperty = true;
                this.annotation.DisplayX = left;
                this.annotation.DisplayY = top;
            }
            finally
            {
                this.isSettingProperty = false;
            }

            Panel panel = this.GetProvidedStuff<Panel>(); ;
            if (panel != null)
            {
                panel.InvalidateMeasure();
                this.InvalidateArrange();
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the change for this view's own property names, which differ from the model's
        /// names.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Records the press point and marks the event handled. The release handler needs this
        /// stored point to decide whether to show the menu.
        /// </summary>
        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.mouseRightButtonLocation = e.GetRootVisualPoint();
            e.Handled = true;
        }

        /// <summary>
        /// A release without a recorded press is ignored. The stored root point is converted into
        /// this element's coordinates and compared exactly with the release point, so any movement
        /// at all suppresses the menu.
        /// </summary>
        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.mouseRightButtonLocation == null)
                return;

            Point original = this.mouseRightButtonLocation.GetPoint(this);
            Point current = e.GetPosition(this);
            // Clearing the stored point first means one press opens the menu at most once.
            this.mouseRightButtonLocation = null;

            if (original.X == current.X && original.Y == current.Y)
            {
                this.ShowContextMenu();
                e.Handled = true;
            }
        }
    }



}
