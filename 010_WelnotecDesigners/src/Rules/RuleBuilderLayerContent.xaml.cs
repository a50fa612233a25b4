/*
 * Frames rule builder content in a resizable layer that has Next and Close buttons and optional
 * top and bottom arrows, and passes the silver and mapping contexts down to its children through
 * IProvider. The constructor takes the mapping context out of the given context, so that context
 * must provide one. OnApplyTemplate hooks up the template's buttons and size grip, unhooking any
 * earlier parts, and button clicks are passed on as the NextButtonClick and CloseButtonClick
 * events. Dragging the grip resizes the control from the width and height it had when the drag
 * began, with a minimum size.
 */
namespace Welnotec.Designers.Rules
{
    using Welnotec.Designers.Common.Mapping;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using NorbeTix.UI;
    using NorbeTix.UI.Contexts;
    using NorbeTix.UI.Providers;

    [TemplatePart(Name="btnNext", Type=typeof(ButtonBase))]
    [TemplatePart(Name="btnClose", Type=typeof(ButtonBase))]
    public partial class RuleBuilderLayerContent : ContentControl, IProvider<IMappingContext>, IProvider<ISilverContext>, INotifyPropertyChanged
    {
        private ISilverContext context;
        private IMappingContext mappingContext;
        private ButtonBase btnNext = null;
        private ButtonBase btnClose = null;
        private bool showTopArrow = false;
        private bool showBottomArrow = false;
        private string customButtonText = null;
        private FrameworkElement sizeGrip = null;
        /// <summary>
        /// Press point on the grip, kept as a root-visual point; null when no drag is in progress.
        /// </summary>
        private GlobalPoint initialSizeGripMousePosition = null;
        
        public RuleBuilderLayerContent(ISilverContext context, bool wizardMode, string customButton)
        {
            if (context == null) throw new ArgumentNullException("context");
            // Checked up front so that the cast when reading the mapping context cannot fail.
            if (!(context is IProvider<IMappingContext>)) throw new ArgumentException("Mapping context can't be obtained from provided context.", "context");

            // OnApplyTemplate reads both values to decide the Next button's text.
            this.WizardMode = wizardMode;
            this.customButtonText = customButton;

            this.InitializeComponent();

            this.context = context;
            this.mappingContext = ((IProvider<IMappingContext>)context).GetProvidedStuff();
        }

        public bool WizardMode { get; set; }

        /// <summary>
        /// The Next button shows in wizard mode or when custom text is given; Close shows only
        /// outside wizard mode, so in wizard mode with custom text only Next is shown.
        /// </summary>
        public bool ShowNextButton
        {
            get
            {
                return this.WizardMode || !string.IsNullOrWhiteSpace(this.customButtonText);
            }
        }

        public bool ShowCloseButton
        {
            get
            {
                return !this.WizardMode;
            }
        }

        public bool ShowTopArrow
        {
            get
            {
                return this.showTopArrow;
            }
            set
            {
                // PropertyChanged is raised only when the value really changes; the same holds for
                // ShowBottomArrow.
                if (this.showTopArrow == value)
                    return;
                this.showTopArrow = value;
                this.OnPropertyChanged("ShowTopArrow");
            }
        }

        public bool ShowBottomArrow
        {
            get
            {
                return this.showBottomArrow;
            }
            set
            {
                if (this.showBottomArrow == value)
                    return;
                this.showBottomArrow = value;
                this.OnPropertyChanged("ShowBottomArrow");
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is compared with the one already held, so applying the same template again
            // does not subscribe twice; a replaced part is unsubscribed before the new one is
            // hooked up.
            ButtonBase newNext = this.GetTemplateChild("btnNext") as ButtonBase;
            if (newNext != this.btnNext)
            {
                if (this.btnNext != null)
                    this.btnNext.Click -= this.OnNextButtonClick;

                this.btnNext = newNext;

                if (this.btnNext != null)
                {
                    // Custom text replaces the button content only outside wizard mode; in wizard
                    // mode the template's own content stays.
                    if (!this.WizardMode && !string.IsNullOrWhiteSpace(this.customButtonText))
                        this.btnNext.Content = this.customButtonText;
                    this.btnNext.Click += this.OnNextButtonClick;
                }
            }
            
            ButtonBase newClose = this.GetTemplateChild("btnClose") as ButtonBase;
            if (newClose != this.btnClose)
            {
                if (this.btnClose != null)
                    this.btnClose.Click -= this.OnClosetButtonClick;
                
                this.btnClose = newClose;
                
                if (this.btnClose != null)
                    this.btnClose.Click += this.OnClosetButtonClick;
            }

            // The size grip is optional; without a template part named SizeGrip the control cannot
            // be resized by dragging.
            FrameworkElement newSizeGrip = this.GetTemplateChild("SizeGrip") as FrameworkElement;
            if (newSizeGrip != this.sizeGrip)
            {
                if (this.sizeGrip != null)
                {
                    this.sizeGrip.MouseLeftButtonDown -= this.OnSizeGripMouseLeftButtonDown;
                    this.sizeGrip.MouseLeftButtonUp -= this.OnSizeGripMouseLeftButtonUp;
                    this.sizeGrip.MouseMove -= this.OnSizeGripMouseMove;
                }

                this.sizeGrip = newSizeGrip;

                if (this.sizeGrip != null)
                {
                    this.sizeGrip.MouseLeftButtonDown += this.OnSizeGripMouseLeftButtonDown;
                    this.sizeGrip.MouseLeftButtonUp += this.OnSizeGripMouseLeftButtonUp;
                    this.sizeGrip.MouseMove += this.OnSizeGripMouseMove;
                }
            }
        }

        private void OnNextButtonClick(object sender, RoutedEventArgs e)
        {
            // With no subscribers a click does nothing.
            if (this.NextButtonClick != null)
                this.NextButtonClick();
        }

        private void OnClosetButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.CloseButtonClick != null)
                this.CloseButtonClick();
        }
        
        public event Action NextButtonClick;

        public event Action CloseButtonClick;

        /// <summary>
        /// Explicit implementations, so children reach the contexts only through the IProvider
        /// interfaces.
        /// </summary>
        IMappingContext IProvider<IMappingContext>.GetProvidedStuff()
        {
            return mappingContext;
        }

        ISilverContext IProvider<ISilverContext>.GetProvidedStuff()
        {
            return context;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// True only when CaptureMouse succeeded on the grip; mouse moves are ignored while it is
        /// false.
        /// </summary>
        private bool isMouseCaptured;

        private double initialWidth;

        private double initialHeight;

        /// <summary>
        /// False between the press and the first move; the first move records the starting width
        /// and height, so each drag resizes from the size the control had when it began.
        /// </summary>
        private bool resizeStarted;

        private void OnSizeGripMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.sizeGrip == null)
                return;

            this.initialSizeGripMousePosition = ((GlobalPoint)e).GetRootVisualPoint();
            this.resizeStarted = false;

            // Capturing the mouse keeps move and button-up events coming to the grip when the
            // pointer leaves it during the drag.
            this.isMouseCaptured = this.sizeGrip.CaptureMouse();
        }

        private void OnSizeGripMouseMove(object sender, MouseEventArgs e)
        {
            if (!this.isMouseCaptured)
                return;

            if (this.sizeGrip == null || this.initialSizeGripMousePosition == null)
                return;

            // Both points are mapped into this control's coordinates on every move, and the new
            // size is the starting size plus the pointer's offset from the press point.
            GlobalPoint initialMousePressPoint = this.initialSizeGripMousePosition.GetRootVisualPoint();
            GlobalPoint currentPoint = ((GlobalPoint)e).GetRootVisualPoint();

            if (!this.resizeStarted)
            {
                this.initialWidth = this.Width;
                this.initialHeight = this.Height;
                this.resizeStarted = true;
            }

            Point oldPoint = initialMousePressPoint.GetPoint(this);
            Point newPoint = currentPoint.GetPoint(this);

            // Example: starting width 400, press X 390 and current X 350 give width 360; a current
            // X of 60 would give 70, which is raised to the minimum of 100. Height has a minimum
            // of 30.
            this.Width = Math.Max(100, this.initialWidth - oldPoint.X + newPoint.X);
            this.Height = Math.Max(30, this.initialHeight - oldPoint.Y + newPoint.Y);
            this.InvalidateArrange();
        }

        private void OnSizeGripMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing capture and clearing the press point make later moves do nothing until the
            // next press.
            this.sizeGrip.ReleaseMouseCapture();
            this.initialSizeGripMousePosition = null;
            this.isMouseCaptured = false;
        }
    }
}
