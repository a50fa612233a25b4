/*
 * Makes a templated child window draggable by its "Chrome" part and resizable by its "SizeGrip"
 * part. OnApplyTemplate finds both parts and attaches mouse handlers to each. A drag starts on
 * left button down, which records the pointer position and captures the mouse. Each move then
 * shifts the render transform (header) or sets Width and Height (grip). Button up clears the
 * stored position and releases capture. The header and grip keep separate position fields, so the
 * two gestures do not share drag state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Themes;

namespace Welnotec.Designers.Forms
{
    public sealed class InlinePageDesignerDecorator : SilverDecorator
    {
        /// <summary>
        /// Width and Height read on the first move of a resize; each later move adds the total
        /// pointer offset to these values.
        /// </summary>
        private double initialWidth;
        private double initialHeight;
        private FrameworkElement header = null;
        private FrameworkElement sizeGrip = null;
        /// <summary>
        /// Pointer position at the last header move, or null when no header drag is active; the
        /// move handler does nothing while it is null.
        /// </summary>
        private GlobalPoint headerMouseDownLocation = null;
        /// <summary>
        /// Pointer position at grip mouse-down; it stays fixed for the whole resize, unlike the
        /// header position.
        /// </summary>
        private GlobalPoint sizeGripMouseDownLocation = null;
        /// <summary>
        /// Reset on grip mouse-down so that the first move takes a fresh snapshot of the size.
        /// </summary>
        private Boolean resizeStarted = false;

        public InlinePageDesignerDecorator()
        {
            ThemeManager.SetStyleKey(this, "SilverChildWindow");
        }

        public String WindowTitle { get { return Title; } }
        public Boolean HasMaximizeButton { get { return false; } }
        public Boolean HasRestoreButton { get { return false; } }
        public Boolean HasCloseButton { get { return false; } }

        /// <summary>
        /// Re-fetches the template parts each time a template is applied. Handlers are moved from
        /// an old part to a new one only when the part changed, so applying the same template twice
        /// never attaches them twice. A missing part gives null, which disables that gesture.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            FrameworkElement newHeader = GetTemplateChild("Chrome") as FrameworkElement;

            if (newHeader != header)
            {
                if (header != null)
                {
                    header.MouseLeftButtonDown -= OnHeaderMouseLeftButtonDown;
                    header.MouseMove -= OnHeaderMouseMove;
                    header.MouseLeftButtonUp -= OnHeaderMouseLeftButtonUp;
                }

                header = newHeader;

                if (header != null)
                {
                    header.MouseLeftButtonDown += OnHeaderMouseLeftButtonDown;
                    header.MouseMove += OnHeaderMouseMove;
                    header.MouseLeftButtonUp += OnHeaderMouseLeftButtonUp;
                }
            }

            FrameworkElement newSizeGrip = GetTemplateChild("SizeGrip") as FrameworkElement;

            if (newSizeGrip != sizeGrip)
            {
                if (sizeGrip != null)
                {
                    sizeGrip.MouseLeftButtonDown -= OnSizeGripMouseLeftButtonDown;
                    sizeGrip.MouseMove -= OnSizeGripMouseMove;
                    sizeGrip.MouseLeftButtonUp -= OnSizeGripMouseLeftButtonUp;
                }

                sizeGrip = newSizeGrip;

                if (sizeGrip != null)
                {
                    sizeGrip.MouseLeftButtonDown += OnSizeGripMouseLeftButtonDown;
                    sizeGrip.MouseMove += OnSizeGripMouseMove;
                    sizeGrip.MouseLeftButtonUp += OnSizeGripMouseLeftButtonUp;
                }
            }
        }

        #region Move Header

        private void OnHeaderMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            if (header == null) return;

            // Capturing the mouse keeps move and button-up events arriving at the header even when
            // the pointer leaves it during a fast drag.
            headerMouseDownLocation = e.GetRootVisualPoint();
            header.CaptureMouse();
        }
        /// <summary>
        /// Moves the window by the pointer's step since the last event. Example: last point (10,5)
        /// and new point (14,2) in local coordinates give X -= (10-14), so +4, and Y -= (5-2), so
        /// -3.
        /// </summary>
        private void OnHeaderMouseMove(Object sender, MouseEventArgs e)
        {
            if (header == null || headerMouseDownLocation == null) return;

            GlobalPoint point = e.GetRootVisualPoint();

            Point position = headerMouseDownLocation.GetPoint(this);
            Point newPosition = point.GetPoint(this);

            TranslateTransform translate = RenderTransform as TranslateTransform;

            // Any render transform that is not a TranslateTransform is replaced, starting from
            // zero offset.
            if (translate == null) translate = new TranslateTransform() { X = 0, Y = 0 };
            translate.X -= position.X - newPosition.X;
            translate.Y -= position.Y - newPosition.Y;

            RenderTransform = translate;

            // Storing the new point makes the next move relative to this one, so the offsets build
            // up step by step.
            headerMouseDownLocation = point;
        }
        private void OnHeaderMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            if (header == null) return;

            headerMouseDownLocation = null;
            header.ReleaseMouseCapture();
        }

        #endregion

        #region Resize

        private void OnSizeGripMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            if (sizeGrip == null) return;

            sizeGripMouseDownLocation = e.GetRootVisualPoint();
            sizeGrip.CaptureMouse();

            resizeStarted = false;
        }
        private void OnSizeGripMouseMove(Object sender, MouseEventArgs e)
        {
            if (sizeGrip == null || sizeGripMouseDownLocation == null) return;

            GlobalPoint sizeGripPosition = sizeGripMouseDownLocation.GetRootVisualPoint();
            GlobalPoint point = e.GetRootVisualPoint();

            if (!resizeStarted)
            {
                initialWidth = Width;
                initialHeight = Height;

                resizeStarted = true;
            }

            Point sizePoint = sizeGripPosition.GetPoint(this);
            Point newPoint = point.GetPoint(this);

            // Size is the start size plus the offset from mouse-down, clamped to at least 100 by
            // 30. Example: start width 300, down at x=500, pointer at 450 gives 250; pointer at
            // 280 gives 80, which is clamped to 100.
            Width = Math.Max(100, initialWidth - sizePoint.X + newPoint.X);
            Height = Math.Max(30, initialHeight - sizePoint.Y + newPoint.Y);
        }
        private void OnSizeGripMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            if (sizeGrip == null) return;

            sizeGripMouseDownLocation = null;
            sizeGrip.ReleaseMouseCapture();
        }

        #endregion
    }
}
