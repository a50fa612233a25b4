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
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Annotations;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using Welnotec.Designers.Common;
using Welnotec.Designers.Flows.Adorners;

namespace Welnotec.Designers.Flows.AnnotationViews
{
    /// <summary>
    /// Shows a plain text note of a flow in its box. Like the other annotation views it can be
    /// selected, moved and resized (through the rectangle adorners), edited in the property grid
    /// and deleted; every change marks it dirty until the designer saves the annotations.
    /// </summary>
    public sealed class SimpleTextAnnotationView : ContentControl, INotifyPropertyChanged, IAnnotationView, IResizableComponent
    {
        private SimpleAnnotation annotation;
        private readonly TextBlock text;
        private bool isDirty = false;
        private bool isSettingProperty = false;
        private bool selected = false;
        private GlobalPoint mouseRightButtonLocation = null;

        public SimpleTextAnnotationView(SimpleAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException("annotation");

            this.text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
            this.Content = new Border { BorderThickness = new Thickness(1), BorderBrush = Brushes.Gray, Background = Brushes.LightYellow, Child = this.text };
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Stretch;
            this.MouseRightButtonDown += this.OnMouseRightButtonDown;
            this.MouseRightButtonUp += this.OnMouseRightButtonUp;
            this.SetAnnotation(annotation);
        }

        private void SetAnnotation(SimpleAnnotation value)
        {
            if (this.annotation != null)
                this.annotation.PropertyChanged -= this.OnAnnotationPropertyChanged;
            this.annotation = value;
            this.annotation.PropertyChanged += this.OnAnnotationPropertyChanged;
            this.text.Text = this.annotation.Text ?? string.Empty;
        }

        private void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.isDirty = true;
            if (e.PropertyName == "Text")
                this.text.Text = this.annotation.Text ?? string.Empty;
            if (!this.isSettingProperty)
                this.InvalidatePanel();
        }

        private void InvalidatePanel()
        {
            Panel panel = this.GetProvidedStuff<Panel>();
            if (panel != null)
            {
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
            }
        }

        #region IAnnotationView

        public FlowAnnotation Annotation
        {
            get { return this.annotation; }
        }

        public string Id
        {
            get { return this.annotation.Id; }
        }

        public bool IsDirty
        {
            get { return this.isDirty; }
        }

        /// <summary>NaN counts as 0, and the minimum size wins over a smaller one.</summary>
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
            Rect bounds = this.GetBounds();
            this.Arrange(new Rect(bounds.Left - area.Left, bounds.Top - area.Top, bounds.Width, bounds.Height));
        }

        public bool HitTest(Point point)
        {
            Rect bounds = this.GetBounds();
            return bounds.Left < point.X && bounds.Right > point.X && bounds.Top < point.Y && bounds.Bottom > point.Y;
        }

        public FlowAnnotation GetUpdatedAnnotation(bool clearDirtyFlag)
        {
            if (clearDirtyFlag)
                this.isDirty = false;
            return this.annotation;
        }

        /// <summary>Accepts only a SimpleAnnotation with the same Id.</summary>
        public void Update(FlowAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException("annotation");
            if (!(annotation is SimpleAnnotation) || annotation.Id != this.Id)
                throw new ArgumentException("Invalid annotation object.", "annotation");
            this.SetAnnotation((SimpleAnnotation)annotation);
            this.InvalidatePanel();
        }

        /// <summary>Removes the annotation from the flow's edit session; the designer drops the view when the server reports it.</summary>
        public void Delete()
        {
            FlowDesigner flowDesigner = this.GetProvidedStuff<FlowDesigner>();
            if (flowDesigner == null) return;
            string flowSessionId = flowDesigner.FlowSessionId;
            string annotationId = this.annotation.Id;
            SilverDispatcher.StartSafeThread(() =>
            {
                new FlowEditServiceClient().UpdateAnnotations(SilverServices.Context, flowSessionId, new FlowAnnotation[0], new string[] { annotationId });
                ClientEventsHandler.GetNow();
            });
        }

        #endregion

        #region ISelectableObject

        public UIElement View
        {
            get { return this; }
        }

        public bool Selected
        {
            get { return this.selected; }
            set
            {
                if (this.selected == value) return;
                this.selected = value;
                this.OnPropertyChanged("Selected");
                // Losing selection ends a move or resize, so the layout is saved then.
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
            get { return new RectangleAnnotationAdornerFactory(); }
        }

        public ContextBuilder ContextBuilder
        {
            get { return new KnownContextBuilder(new ReflectionContextProvider(this.annotation)); }
        }

        public void ShowContextMenu()
        {
            new ContextMenuView(new ContextMenuItem[] { new ContextMenuItem("Delete", item => this.Delete()) })
            {
                Title = "Actions",
                HasCloseButton = true,
                HasTitle = true,
                AutoCloseMenu = true,
                AutoHideMenu = true,
                HasRightConnector = true,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            }.ShowAtLeft(this);
        }

        #endregion

        #region IResizableComponent

        double IResizableComponent.Left { get { return this.GetBounds().Left; } }
        double IResizableComponent.Top { get { return this.GetBounds().Top; } }
        double IResizableComponent.Width { get { return this.GetBounds().Width; } }
        double IResizableComponent.Height { get { return this.GetBounds().Height; } }
        public bool CanResize { get { return true; } }
        public bool CanMove { get { return true; } }
        public bool CanMoveFromResizer { get { return true; } }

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
            this.InvalidatePanel();
        }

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
            this.InvalidatePanel();
        }

        #endregion

        /// <summary>The menu opens when the right button comes up where it went down.</summary>
        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.mouseRightButtonLocation = e.GetRootVisualPoint();
            e.Handled = true;
        }

        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.mouseRightButtonLocation == null) return;
            Point original = this.mouseRightButtonLocation.GetPoint(this);
            Point current = e.GetPosition(this);
            this.mouseRightButtonLocation = null;
            if (original.X == current.X && original.Y == current.Y)
            {
                this.ShowContextMenu();
                e.Handled = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
