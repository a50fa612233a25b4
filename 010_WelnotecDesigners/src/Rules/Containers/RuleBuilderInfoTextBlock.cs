/*
 * A styled content control that shows info text, tracks hover and holds validation issues, with
 * each of these raised through PropertyChanged. OnApplyTemplate moves the mouse handlers from the
 * previous template "LayoutRoot" to the new one. A left press there captures the mouse and records
 * the point. A release frees the capture and raises Click only when the release point equals the
 * recorded one. The validation flags are computed from the stored array, so the ValidationIssues
 * setter announces all of them together.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using DecisionsFramework;

namespace Welnotec.Designers.Rules.Containers
{
    /// <summary>
    /// Info block that can display validation issues and area info.
    /// </summary>
    [TemplatePart(Name = "btnDelete", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "LayoutRoot", Type = typeof(FrameworkElement))]
    public sealed class RuleBuilderInfoTextBlock : ContentControl, INotifyPropertyChanged
    {
        #region Local...
        /// <summary>
        /// Backs the internal Click event. The handlers receive this instance.
        /// </summary>
        private Action<RuleBuilderInfoTextBlock> click = null;
        private PropertyChangedEventHandler propertyChanged = null;

        /// <summary>
        /// Null means no issues, and every reader substitutes an empty array.
        /// </summary>
        private ValidationIssue[] validationIssues = null;
        private bool mouseOver = false;
        private string infoText = string.Empty;

        internal FrameworkElement LayoutRoot { get; private set; }
        #endregion
        #region Events...
        internal event Action<RuleBuilderInfoTextBlock> Click
        {
            add { this.click += value; }
            remove { this.click -= value; }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyChanged += value; }
            remove { this.propertyChanged -= value; }
        }
        #endregion

        #region Constructor...
        public RuleBuilderInfoTextBlock()
        {
            // The style is set in code, so every instance starts with Text_InfoBlock_Style unless
            // a caller replaces it.
            this.Style = RuleStyles.Text_InfoBlock_Style;
        }
        #endregion

        #region Base Member Overrides...
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            FrameworkElement newLayoutRoot = this.GetTemplateChild("LayoutRoot") as FrameworkElement;
            // Handlers change only when the template returns a different root. Reapplying a
            // template with the same root leaves exactly one subscription per event.
            if (newLayoutRoot != this.LayoutRoot)
            {
                // Unhook
                if (this.LayoutRoot != null)
                {
                    // Detaching from the old root stops a replaced template part from still
                    // driving MouseOver and Click.
                    this.LayoutRoot.MouseEnter -= this.OnLayoutRootMouseEnter;
                    this.LayoutRoot.MouseLeftButtonDown -= this.OnLayoutRootMouseLeftButtonDown;
                    this.LayoutRoot.MouseLeftButtonUp -= this.OnLayoutRootMouseLeftButtonUp;
                    this.LayoutRoot.MouseLeave -= this.OnLayoutRootMouseLeave;
                }

                this.LayoutRoot = newLayoutRoot;

                // Rehook
                if (this.LayoutRoot != null)
                {
                    this.LayoutRoot.MouseEnter += this.OnLayoutRootMouseEnter;
                    this.LayoutRoot.MouseLeftButtonDown += this.OnLayoutRootMouseLeftButtonDown;
                    this.LayoutRoot.MouseLeftButtonUp += this.OnLayoutRootMouseLeftButtonUp;
                    this.LayoutRoot.MouseLeave += this.OnLayoutRootMouseLeave;
                }
            }
        }
        #endregion

        #region Local Handlers...
        private void OnLayoutRootMouseEnter(object sender, MouseEventArgs e)
        {
            this.MouseOver = true;
        }

        /// <summary>
        /// Holds the press point while a press is pending and is null otherwise.
        /// </summary>
        private GlobalPoint mouseDownLocation = null;
        private void OnLayoutRootMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.LayoutRoot == null) return;
            this.mouseDownLocation = e; // Implicit...
            // Capturing the mouse sends the release to LayoutRoot even if the pointer has moved
            // off it.
            this.LayoutRoot.CaptureMouse();

            // Obviate...
            e.Handled = true;
        }

        private void OnLayoutRootMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.LayoutRoot == null) return;
            // Capture is released whether or not the press and release points match.
            this.LayoutRoot.ReleaseMouseCapture();

            // Obviate...
            e.Handled = true;

            // Check the knockout...
            if (this.mouseDownLocation != null && this.mouseDownLocation.Equals((GlobalPoint)e))
            {
                // Click fires only when the points are equal, so a press that moves before release
                // raises nothing.
                if(this.click != null) 
                    this.click(this);
            }
            // Clearing the point means a later release with no press on this root cannot raise
            // Click.
            this.mouseDownLocation = null;
        }

        private void OnLayoutRootMouseLeave(object sender, MouseEventArgs e)
        {
            this.MouseOver = false;
        }
        #endregion

        #region INotifyPropertChanged Implementation...
        private void OnPropertyChanged(string propertyName)
        {
            if (this.propertyChanged != null)
                this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Set by the enter and leave handlers. It notifies only when the value actually changes.
        /// </summary>
        public bool MouseOver
        {
            get
            {
                return this.mouseOver;
            }

            set
            {
                if (this.mouseOver == value) return;
                this.mouseOver = value;
                this.OnPropertyChanged("MouseOver");
            }
        }

        public string InfoText
        {
            get
            {
                return this.infoText;
            }

            set
            {
                // Assigning an equal string sends no notification.
                if (this.infoText == value) return;
                this.infoText = value;
                this.OnPropertyChanged("InfoText");
            }
        }

        public ValidationIssue[] ValidationIssues
        {
            get
            {
                // Never returns null. An unset or null array reads as empty.
                return this.validationIssues ?? new ValidationIssue[0];
            }

            set
            {
                // All four names are announced on every set, even for the same array, because the
                // three flags derive from this field.
                this.validationIssues = value;
                this.OnPropertyChanged("ValidationIssues");
                this.OnPropertyChanged("HasValidationIssues");
                this.OnPropertyChanged("HasValidationErrors");
                this.OnPropertyChanged("HasValidationWarnings");
            }
        }

        public bool HasValidationIssues
        {
            get
            {
                // True when the array has at least one issue of any level.
                return (this.validationIssues ?? new ValidationIssue[0]).Count() > 0;
            }
        }

        public bool HasValidationErrors
        {
            get
            {
                return (this.validationIssues ?? new ValidationIssue[0]).Any(v => v.Level == BreakLevel.Error);
            }
        }

        public bool HasValidationWarnings
        {
            get
            {
                // Errors take precedence. For issues with levels Error and Warning,
                // HasValidationErrors is true and HasValidationWarnings is false, so at most one
                // of the two is true.
                if (this.HasValidationErrors) return false;
                return (this.validationIssues ?? new ValidationIssue[0]).Any(v => v.Level == BreakLevel.Warning);
            }
        }
        #endregion
    }
}
