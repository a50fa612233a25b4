/*
 * Draws one unconnected outgoing path as a templated control with top, bottom, left and right line
 * segments, a label and a connect button, and turns mouse gestures on it into drag or quick-add
 * events. Each line has a normal and a highlighted variant whose visibility is computed from the
 * Show*Line flags, OnTop and the two highlight flags, and each setter raises PropertyChanged for
 * every computed property that reads it so template bindings refresh. Mouse handling only works
 * after OnApplyTemplate has wired the LayoutRoot handlers and found the connect button and
 * connection point. A press captures the mouse, moves either start and continue a drag or wait
 * while the pointer stays on the button, and the release either ends the drag or fires
 * QuickAddClick.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI;
using NorbeTix.UI.Themes;
using Welnotec.Designers.Common;

namespace Welnotec.Designers.Flows.Adorners
{
    [TemplatePart(Name = "lnTop", Type = typeof(UIElement))]
    [TemplatePart(Name = "label", Type = typeof(TextBlock))]
    [TemplatePart(Name = "ConnectionPoint", Type = typeof(UIElement))]
    [TemplatePart(Name = "LayoutRoot", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "lnBottom", Type = typeof(UIElement))]
    [TemplatePart(Name = "lnLeft", Type = typeof(UIElement))]
    public partial class LoosePath : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The reversed flag only picks which of two theme style keys is applied; no other state
        /// depends on it.
        /// </summary>
        public LoosePath(bool reversed)
        {
            InitializeComponent();
            if (reversed)
            {
                ThemeManager.SetStyleKey( this,"FlowDesigner.LoosePathReversed");
            }
            else
            {
                ThemeManager.SetStyleKey(this, "FlowDesigner.LoosePath");
            }
        }

        private string labelText = null;
        /// <summary>
        /// PropertyChanged for Label is raised only when the text actually differs, through the
        /// equality check in ChangePropertyValue.
        /// </summary>
        public string Label
        {
            get
            {
                return this.labelText;
            }
            set
            {
                this.ChangePropertyValue(ref this.labelText, value, "Label");
            }
        }

        private bool showTop = false;
        /// <summary>
        /// Changing this also notifies the normal and highlighted top-line properties, which are
        /// derived from it.
        /// </summary>
        public bool ShowTopLine
        {
            get
            {
                return this.showTop;
            }
            set
            {
                this.ChangePropertyValue(ref this.showTop, value, "ShowTopLine", "ShowNormalTopLine", "ShowHighlightedTopLine");
            }
        }

        private bool showBottom = false;
        /// <summary>
        /// Changing this also notifies the normal and highlighted bottom-line properties, which are
        /// derived from it.
        /// </summary>
        public bool ShowBottomLine
        {
            get
            {
                return this.showBottom;
            }
            set
            {
                this.ChangePropertyValue(ref this.showBottom, value, "ShowBottomLine", "ShowNormalBottomLine", "ShowHighlightedBottomLine");
            }
        }

        private bool showLeft = false;
        public bool ShowLeftLine
        {
            get
            {
                return this.showLeft;
            }
            set
            {
                this.ChangePropertyValue(ref this.showLeft, value, "ShowLeftLine");
            }
        }

        /// <summary>
        /// The normal top line is shown only when ShowTopLine is set and the highlighted one is
        /// not, so at most one of the two is visible.
        /// </summary>
        public bool ShowNormalTopLine
        {
            get
            {
                return this.ShowTopLine && !this.ShowHighlightedTopLine;
            }
        }
        /// <summary>
        /// When not OnTop, the top line lights up for its own or a sibling's highlight and needs
        /// ShowTopLine; when OnTop, it lights up only for a sibling's highlight and does not check
        /// ShowTopLine. Example: ShowTopLine true, OnTop false, Highlighted true gives true; the
        /// same values with OnTop true and SiblingHighlighted false give false.
        /// </summary>
        public bool ShowHighlightedTopLine
        {
            get
            {
                return (this.ShowTopLine && !this.OnTop && (this.Highlighted || this.SiblingHighlighted)) ||
                    (this.OnTop && this.SiblingHighlighted);
            }
        }
        public bool ShowNormalBottomLine
        {
            get
            {
                return this.ShowBottomLine && !this.ShowHighlightedBottomLine;
            }
        }
        /// <summary>
        /// Mirrors the top-line rule: when OnTop the bottom line lights up for its own or a
        /// sibling's highlight, otherwise only for a sibling's, and it always needs ShowBottomLine.
        /// Example: OnTop true, Highlighted true, ShowBottomLine true gives true, while OnTop false
        /// with the same values gives false.
        /// </summary>
        public bool ShowHighlightedBottomLine
        {
            get
            {
                return this.ShowBottomLine &&
                    ((!this.OnTop && this.SiblingHighlighted) || (this.OnTop && (this.SiblingHighlighted || this.Highlighted)));
            }
        }

        /// <summary>
        /// The left line switches to highlighted for either highlight flag, regardless of OnTop.
        /// </summary>
        public bool ShowNormalLeftLine
        {
            get
            {
                return this.ShowLeftLine && !this.Highlighted && !this.SiblingHighlighted;
            }
        }
        public bool ShowHighlightedLeftLine
        {
            get
            {
                return this.ShowLeftLine && (this.Highlighted || this.SiblingHighlighted);
            }
        }

        /// <summary>
        /// The right line has no Show flag: it is always drawn and switches between normal and
        /// highlighted using only this control's own Highlighted.
        /// </summary>
        public bool ShowNormalRightLine
        {
            get
            {
                return !this.Highlighted;
            }
        }
        public bool ShowHighlightedRightLine
        {
            get
            {
                return this.Highlighted;
            }
        }

        private bool highlighted = false;
        /// <summary>
        /// Set by MouseEnter and MouseLeave on LayoutRoot; it notifies every derived line property
        /// because all of them read this flag.
        /// </summary>
        public bool Highlighted
        {
            get
            {
                return this.highlighted;
            }
            set
            {
                this.ChangePropertyValue(ref this.highlighted, value, "Highlighted",
                    "ShowNormalTopLine", "ShowHighlightedTopLine", "ShowNormalBottomLine", "ShowHighlightedBottomLine",
                    "ShowNormalLeftLine", "ShowHighlightedLeftLine", "ShowNormalRightLine", "ShowHighlightedRightLine");
            }
        }

        private bool siblingHighlighted = false;
        /// <summary>
        /// Set from outside this class, by the container's highlight walk; it notifies the same
        /// derived properties as Highlighted.
        /// </summary>
        public bool SiblingHighlighted
        {
            get
            {
                return this.siblingHighlighted;
            }
            set
            {
                this.ChangePropertyValue(ref this.siblingHighlighted, value, "SiblingHighlighted",
                    "ShowNormalTopLine", "ShowHighlightedTopLine", "ShowNormalBottomLine", "ShowHighlightedBottomLine",
                    "ShowNormalLeftLine", "ShowHighlightedLeftLine", "ShowNormalRightLine", "ShowHighlightedRightLine");
            }
        }

        private bool ontop = false;
        /// <summary>
        /// Only the top and bottom lines read OnTop, so only those are notified.
        /// </summary>
        public bool OnTop
        {
            get
            {
                return this.ontop;
            }
            set
            {
                this.ChangePropertyValue(ref this.ontop, value, "OnTop",
                    "ShowNormalTopLine", "ShowHighlightedTopLine", "ShowNormalBottomLine", "ShowHighlightedBottomLine");
            }
        }

        private UIElement connectionPoint = null;
        /// <summary>
        /// Falls back to this control's origin when the template has no ConnectionPoint part;
        /// otherwise it anchors at a fixed 2.5,2.5 offset inside that element. A new GlobalPoint is
        /// built on each read.
        /// </summary>
        public GlobalPoint ConnectionPoint
        {
            get
            {
                return this.connectionPoint == null ? new GlobalPoint(this, new Point(0, 0)) : new GlobalPoint(this.connectionPoint, new Point(2.5, 2.5));
            }
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Either part may be missing: a null connectionPoint falls back in ConnectionPoint,
            // and a null btnConnect means no press ever counts as inside the button, so quick-add
            // cannot fire.
            this.connectionPoint = this.GetTemplateChild("ConnectionPoint") as UIElement;
            this.btnConnect = this.GetTemplateChild("btnConnect") as Button;

            // Handlers on the previous LayoutRoot are detached first, so re-applying the template
            // neither leaves the old root raising events into this control nor doubles the
            // handlers if the same root comes back.
            if (this.layoutRoot != null)
            {
                this.layoutRoot.MouseEnter -= this.OnLayoutRootMouseEnter;
                this.layoutRoot.MouseLeave -= this.OnLayoutRootMouseLeave;
                this.layoutRoot.MouseLeftButtonDown -= this.OnLayoutRootMouseLeftButtonDown;
                this.layoutRoot.MouseMove -= this.OnLayoutRootMouseMove;
                this.layoutRoot.MouseLeftButtonUp -= this.OnLayoutRootMouseLeftButtonUp;
            }
            this.layoutRoot = this.GetTemplateChild("LayoutRoot") as FrameworkElement;
            if (this.layoutRoot != null)
            {
                this.layoutRoot.MouseEnter += this.OnLayoutRootMouseEnter;
                this.layoutRoot.MouseLeave += this.OnLayoutRootMouseLeave;
                this.layoutRoot.MouseLeftButtonDown += this.OnLayoutRootMouseLeftButtonDown;
                this.layoutRoot.MouseMove += this.OnLayoutRootMouseMove;
                this.layoutRoot.MouseLeftButtonUp += new MouseButtonEventHandler(OnLayoutRootMouseLeftButtonUp);
            }
        }

        private FrameworkElement layoutRoot = null;
        private Button btnConnect = null;

        private void OnLayoutRootMouseLeave(object sender, MouseEventArgs e)
        {
            this.Highlighted = false;
        }
        private void OnLayoutRootMouseEnter(object sender, MouseEventArgs e)
        {
            this.Highlighted = true;
        }

        private bool initialMouseLocationInsideButton = false;
        private GlobalPoint lastMouseLocation = null;
        private bool dragStarted = false;
        private UIElement mouseCatcher = null;
        private void OnLayoutRootMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing on the element under the pointer keeps later move and button-up events
            // arriving while the pointer leaves the control during a drag; marking the event
            // handled stops it bubbling further.
            this.mouseCatcher = (UIElement)e.OriginalSource;
            this.mouseCatcher.CaptureMouse();
            e.Handled = true;
            // A non-null lastMouseLocation is what marks a press as in progress for
            // OnLayoutRootMouseMove.
            this.lastMouseLocation = e;
            // Whether the press began on the connect button later decides between quick-add and
            // drag.
            this.initialMouseLocationInsideButton = (this.btnConnect != null && this.lastMouseLocation.IsInside(this.btnConnect));
            this.dragStarted = false;
        }

        private void OnLayoutRootMouseMove(object sender, MouseEventArgs e)
        {
            // Moves with no preceding press are ignored.
            if (this.lastMouseLocation == null) return;
            // A drag is reported unless the press began on the button and the pointer is still on
            // it; leaving the button starts the drag, and once started it continues even if the
            // pointer returns. Example: press on the button, move within it (no event), move
            // outside (DragStart then DragProgress), move back onto it (DragProgress).
            if (!this.initialMouseLocationInsideButton ||
                this.dragStarted ||
                !((GlobalPoint)e).IsInside(this.btnConnect))
            {
                if (!this.dragStarted)
                {
                    // DragStart fires once per press, and the same move also raises DragProgress
                    // right after it.
                    if (this.DragStart != null) this.DragStart(this, new ResizeHandleEventArgs(this.lastMouseLocation, e));
                    this.dragStarted = true;
                }

                if (this.DragProgress != null) this.DragProgress(this, new ResizeHandleEventArgs(this.lastMouseLocation, e));
            }
            // Updated on every move, even while waiting on the button, so each event carries the
            // previous and the current position.
            this.lastMouseLocation = e;
        }

        private void OnLayoutRootMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Capture is released before any event is raised, whether or not a drag happened.
            if (this.mouseCatcher != null)
            {
                this.mouseCatcher.ReleaseMouseCapture();
                this.mouseCatcher = null;
            }

            e.Handled = true;
            // A drag takes precedence: releasing on the button after dragging only ends the drag
            // and never counts as a quick-add click.
            if (this.dragStarted)
            {
                if (this.DragEnd != null) this.DragEnd(this, new ResizeHandleEventArgs(this.lastMouseLocation, e));
                this.dragStarted = false;
            }
            else if (this.initialMouseLocationInsideButton &&
                ((GlobalPoint)e).IsInside(this.btnConnect))
            {
                // Quick-add needs both the press and the release on the connect button with no
                // drag in between.
                if (this.QuickAddClick != null) this.QuickAddClick(this, EventArgs.Empty);
            }

            // Clearing this ends the press, so later moves are ignored until the next button-down.
            this.lastMouseLocation = null;
        }

        public event ResizeHandleEventHandler DragStart;
        public event ResizeHandleEventHandler DragEnd;
        public event ResizeHandleEventHandler DragProgress;
        public event EventHandler QuickAddClick;


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Returns without raising anything when the new value equals the current one by
        /// Object.Equals, so repeated sets do not flood bindings. Otherwise it stores the value and
        /// raises PropertyChanged once for each given name, in order; a null name array raises
        /// nothing.
        /// </summary>
        private void ChangePropertyValue<T>(ref T property, T newValue, params string[] propertyNames)
        {
            if (Object.Equals(property, newValue)) return;
            property = newValue;
            foreach (string propertyName in propertyNames ?? new string[0])
            {
                this.OnPropertyChanged(propertyName);
            }
        }
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
