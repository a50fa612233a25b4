/*
 * Base view for a single action: it holds the ActionModel it was built with and turns that model's
 * property changes into notifications for its own bindable properties. Each time a template is
 * applied, it moves its mouse handlers to the LayoutRoot part and its click handlers to the
 * btnPickFlow and btnEdit parts, detaching them from any previous parts. A left press and release
 * at the same spot selects the action by setting CurrentStepId on the provided mapping context. A
 * right press and release at the same spot opens the model's context menu, and both buttons call
 * the model before selecting the action.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NorbeTix.UI;
using NorbeTix.UI.Providers;
using Welnotec.Designers.Rules.Models;
using DecisionsFramework;
using DecisionsFramework.Client;
using Welnotec.Designers.Common.Mapping;
using Welnotec.Controls;

namespace Welnotec.Designers.Rules.Containers
{
    public class ActionViewBase : ContentControl, INotifyPropertyChanged, IActionView, IRuleItemView
    {
        private UIElement layoutRoot = null;
        private ActionModel model = null;
        public ActionViewBase(ActionModel model)
        {
            // A null model is rejected at once with an InvalidOperationException, so later members
            // can read model without checks.
            if (model == null) throw new InvalidOperationException("Model");
            this.model = model;
            // Subscribing here lets notifications flow before any template has been applied.
            this.model.PropertyChanged += new PropertyChangedEventHandler(OnModelPropertyChanged);
        }

        protected ActionModel Model { get { return model; } }

        protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // DisplayData is handled as a change that can affect several displayed values, so it
            // re-announces IsSelected, ActionName and HasEditButton together.
            if (e.PropertyName == "DisplayData" || e.PropertyName == "IsSelected") this.OnPropertyChanged("IsSelected");
            if (e.PropertyName == "DisplayData" || e.PropertyName == "ActionName") this.OnPropertyChanged("ActionName");
            if (e.PropertyName == "DisplayData") this.OnPropertyChanged("HasEditButton");
            // All three validation flags are read from ValidationIssues, so each must be
            // refreshed.
            if (e.PropertyName == "ValidationIssues")
            {
                this.OnPropertyChanged("HasValidationIssues");
                this.OnPropertyChanged("HasValidationErrors");
                this.OnPropertyChanged("HasValidationWarnings");
            }
        }

        private ButtonBase btnPickFlow = null;
        private ButtonBase btnEdit = null;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            UIElement newContainer = GetTemplateChild("LayoutRoot") as UIElement;
            // Templates can be applied more than once. Comparing with the stored part avoids
            // subscribing twice, and unhooking the old part stops a discarded element from still
            // calling in.
            if (layoutRoot != newContainer)
            {
                if (layoutRoot != null)
                {
                    layoutRoot.MouseLeftButtonDown -= OnLayoutRootMouseLeftButtonDown;
                    layoutRoot.MouseLeftButtonUp -= OnLayoutRootMouseLeftButtonUp;
                    layoutRoot.MouseRightButtonDown -= OnLayoutRootMouseRightButtonDown;
                    layoutRoot.MouseRightButtonUp -= OnLayoutRootMouseRightButtonUp;
                }
                layoutRoot = newContainer;
                if (layoutRoot != null)
                {
                    layoutRoot.MouseLeftButtonDown += OnLayoutRootMouseLeftButtonDown;
                    layoutRoot.MouseLeftButtonUp += OnLayoutRootMouseLeftButtonUp;
                    layoutRoot.MouseRightButtonDown += OnLayoutRootMouseRightButtonDown;
                    layoutRoot.MouseRightButtonUp += OnLayoutRootMouseRightButtonUp;
                }
            }

            ButtonBase newPickFlowButton = GetTemplateChild("btnPickFlow") as ButtonBase;
            if (btnPickFlow != newPickFlowButton)
            {
                if (btnPickFlow != null) btnPickFlow.Click -= OnPickFlowButtonClick;
                btnPickFlow = newPickFlowButton;
                if (btnPickFlow != null)
                {
                    // Release mode makes the click fire only when the button is let go over it.
                    btnPickFlow.ClickMode = ClickMode.Release;
                    btnPickFlow.Click += OnPickFlowButtonClick;
                }
            }

            ButtonBase newEditButton = GetTemplateChild("btnEdit") as ButtonBase;
            if (btnEdit != newEditButton)
            {
                if (btnEdit != null) btnEdit.Click -= OnEditButtonClick;
                btnEdit = newEditButton;
                if (btnEdit != null)
                {
                    btnEdit.ClickMode = ClickMode.Release;
                    btnEdit.Click += OnEditButtonClick;
                }
            }
        }

        private void OnPickFlowButtonClick(object sender, RoutedEventArgs e)
        {
            // The model acts first, and then this action becomes the current step in the mapping
            // context.
            this.model.PickFlow();
            this.SelectActionModel();
        }
        private void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            this.model.Edit();
            this.SelectActionModel();
        }
        private void OnFieldNameClicked(RuleBuilderItemText item)
        {
        }

        /// <summary>
        /// A null value means no left press is pending. The point is kept in global form so it can
        /// be projected back onto layoutRoot at release time.
        /// </summary>
        private NorbeTix.UI.GlobalPoint mouseDownLocation = null;

        private void OnLayoutRootMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseDownLocation = ((GlobalPoint)e).GetPointOnElement(layoutRoot);
            // Capturing the mouse makes the release reach layoutRoot even when the pointer has
            // left it.
            layoutRoot.CaptureMouse();
        }
        private void OnLayoutRootMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release without a matching press here is ignored.
            if (mouseDownLocation == null) return;
            this.layoutRoot.ReleaseMouseCapture();
            var pos1 = mouseDownLocation.GetPoint(this.layoutRoot);
            this.mouseDownLocation = null;
            var pos2 = e.GetPosition(this.layoutRoot);
            // The comparison is exact, so any movement cancels selection: a press at (10,5) and a
            // release at (10,6) select nothing.
            if (pos1.X == pos2.X && pos1.Y == pos2.Y)
            {
                SelectActionModel();
            }
        }

        internal void SelectActionModel()
        {
            // Without a provided mapping context, selection does nothing.
            IMappingContext context = this.GetProvidedStuff<IMappingContext>();
            if (context != null)
            {
                context.CurrentStepId = this.model.Id;
            }
        }

        private GlobalPoint mouseRightDownLocation = null;

        private void OnLayoutRootMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseRightDownLocation = ((GlobalPoint)e).GetPointOnElement(layoutRoot);
            layoutRoot.CaptureMouse();
        }
        private void OnLayoutRootMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The right-button pair mirrors the left one, with its own pending point so the two
            // presses do not interfere.
            if (mouseRightDownLocation == null) return;
            this.layoutRoot.ReleaseMouseCapture();
            var pos1 = mouseRightDownLocation.GetPoint(this.layoutRoot);
            this.mouseRightDownLocation = null;
            var pos2 = e.GetPosition(this.layoutRoot);
            if (pos1.X == pos2.X && pos1.Y == pos2.Y)
            {
                // The context menu only opens when the pointer did not move between press and
                // release.
                model.ShowContextMenu(layoutRoot, true);
            }
        }

        #region Properties

        /// <summary>
        /// An empty or whitespace name is shown as "[select flow]".
        /// </summary>
        public string ActionName { get { return string.IsNullOrWhiteSpace(this.model.ActionName) ? "[select flow]" : this.model.ActionName; } }
        public string ActionId { get { return this.model.Id; } }
        /// <summary>
        /// A null ValidationIssues is treated as an empty list, so all three flags are false.
        /// </summary>
        public bool HasValidationIssues { get { return this.model != null && (this.model.ValidationIssues ?? new ValidationIssue[0]).Count() > 0; } }
        public bool HasValidationErrors { get { return this.model != null && (this.model.ValidationIssues ?? new ValidationIssue[0]).Any(v => v.Level == BreakLevel.Fatal); } }
        /// <summary>
        /// Warnings are reported only when there are no fatal issues: one Fatal plus one Warning
        /// gives errors true and warnings false.
        /// </summary>
        public bool HasValidationWarnings { get { return !this.HasValidationErrors && this.model != null && (this.model.ValidationIssues ?? new ValidationIssue[0]).Any(v => v.Level == BreakLevel.Warning); } }
        public bool IsSelected { get { return this.model.IsSelected; } }
        public bool IsInDebugMode { get { return this.model.IsInDebugMode; } }
        /// <summary>
        /// The edit button is hidden in debug mode even when a flow is set.
        /// </summary>
        public bool HasEditButton { get { return !this.IsInDebugMode && this.model.DisplayData.HasFlow; } }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IRuleItemView Members

        IRuleItem IRuleItemView.Model { get { return model; } }
        public void Initialize(IRuleItem model) { }

        #endregion

        #region IActionView Members

        /// <summary>
        /// This is null until a template with a LayoutRoot part has been applied.
        /// </summary>
        public UIElement SelectionTarget
        {
            get { return this.layoutRoot; }
        }

        #endregion
    }
}
