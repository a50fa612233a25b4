/*
 * Shows one rule step as anchor, verb and value fields in a templated Silverlight content control,
 * and routes user input to the bound IRuleStep model. OnApplyTemplate finds the named template
 * parts and moves event handlers from any old part to the new one. Initialize binds the model,
 * copies its info strings and subscribes to its PropertyChanged and ShouldShowContextMenu events.
 * Model changes return through OnModelPropertyChanged, which refreshes the text and the value
 * field's visibility and re-raises change notifications for bindings on this control. Field clicks
 * go to the model and the add button goes to an IAllRuleContainer obtained through
 * GetProvidedStuff, while a left click that does not move sets the mapping context's current step.
 */
using System.Windows.Controls.Primitives;
using System;
using Welnotec.Controls;
using C1.Silverlight.RichTextBox;
using System.Windows.Controls;
using System.Linq;
using System.Windows;
using Welnotec.Designers.Rules.Models;
using System.Windows.Input;
using System.ComponentModel;
using NorbeTix.UI.Providers;
using NorbeTix.UI;
using Welnotec.Designers.Common.Mapping;

namespace Welnotec.Designers.Rules.Containers
{
    [TemplatePart(Name = "LayoutRoot", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "fieldAnchor", Type = typeof(RuleBuilderItemText))]
    [TemplatePart(Name = "fieldVerb", Type = typeof(RuleBuilderItemText))]
    [TemplatePart(Name = "fieldValue", Type = typeof(RuleBuilderItemText))]
    public abstract class RuleBuilderItem : ContentControl, INotifyPropertyChanged, IRuleItemView
    {
        public RuleBuilderItem()
        {
        }

        #region fields

        /// <summary>
        /// Holds only the hover state; the MouseOver getter also reports true while the model is
        /// selected.
        /// </summary>
        bool mouseOver = false;
        /// <summary>
        /// The three info strings start empty, and Initialize and OnModelPropertyChanged store an
        /// empty string in place of a null model value.
        /// </summary>
        string anchorInfo = string.Empty;
        string verbInfo = string.Empty;
        string valueInfo = string.Empty;
        /// <summary>
        /// Template parts stay null until OnApplyTemplate runs, and again whenever the template
        /// lacks the named element, so every handler checks them.
        /// </summary>
        protected FrameworkElement layoutRoot = null;
        protected RuleBuilderItemText fieldAnchor = null;
        protected RuleBuilderItemText fieldVerb = null;
        protected RuleBuilderItemText fieldValue = null;
        /// <summary>
        /// Press position relative to layoutRoot; null means no left press is pending, and it is
        /// cleared on release.
        /// </summary>
        GlobalPoint mouseDownLocation = null;
        ButtonBase btnAdd = null;
        ButtonBase btnOverrideReturn = null;
        /// <summary>
        /// Right press position in root visual coordinates, converted on release so both points are
        /// compared in the same space.
        /// </summary>
        GlobalPoint mouseRightButtonDownLocation = null;
        #endregion
        #region initialization

        /// <summary>
        /// OnApplyTemplate can run more than once, so each part is compared with the previous one
        /// and handlers are detached from the old element before being attached to the new one,
        /// which avoids duplicate or stale subscriptions.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            FrameworkElement newLayoutRoot = GetTemplateChild("LayoutRoot") as FrameworkElement;
            if (newLayoutRoot != layoutRoot)
            {
                if (layoutRoot != null)
                {
                    layoutRoot.MouseEnter -= OnLayoutRootMouseEnter;
                    layoutRoot.MouseLeave -= OnLayoutRootMouseLeave;
                    layoutRoot.MouseLeftButtonDown -= OnLayoutRootMouseLeftButtonDown;
                    layoutRoot.MouseLeftButtonUp -= OnLayoutRootMouseLeftButtonUp;
                    layoutRoot.MouseRightButtonDown -= OnLayoutRootMouseRightButtonDown;
                    layoutRoot.MouseRightButtonUp -= OnLayoutRootMouseRightButtonUp;
                }

                layoutRoot = newLayoutRoot;

                if (layoutRoot != null)
                {
                    layoutRoot.MouseEnter += OnLayoutRootMouseEnter;
                    layoutRoot.MouseLeave += OnLayoutRootMouseLeave;
                    layoutRoot.MouseLeftButtonDown += OnLayoutRootMouseLeftButtonDown;
                    layoutRoot.MouseLeftButtonUp += OnLayoutRootMouseLeftButtonUp;
                    layoutRoot.MouseRightButtonDown += OnLayoutRootMouseRightButtonDown;
                    layoutRoot.MouseRightButtonUp += OnLayoutRootMouseRightButtonUp;
                }
            }

            RuleBuilderItemText newFieldAnchor = GetTemplateChild("fieldAnchor") as RuleBuilderItemText;
            if (newFieldAnchor != fieldAnchor)
            {
                if (fieldAnchor != null)
                    fieldAnchor.Click -= OnFieldAnchorClicked;

                fieldAnchor = newFieldAnchor;

                if (fieldAnchor != null)
                    fieldAnchor.Click += OnFieldAnchorClicked;
            }

            RuleBuilderItemText newFieldVerb = GetTemplateChild("fieldVerb") as RuleBuilderItemText;
            if (newFieldVerb != fieldVerb)
            {
                if (fieldVerb != null)
                    fieldVerb.Click -= OnFieldVerbClicked;

                fieldVerb = newFieldVerb;

                if (fieldVerb != null)
                    fieldVerb.Click += OnFieldVerbClicked;
            }

            RuleBuilderItemText newFieldValue = GetTemplateChild("fieldValue") as RuleBuilderItemText;
            if (newFieldValue != fieldValue)
            {
                if (fieldValue != null)
                    fieldValue.Click -= OnFieldValueClicked;

                fieldValue = newFieldValue;

                if (fieldValue != null)
                {
                    fieldValue.Click += OnFieldValueClicked;

                    // Before Initialize there is no model, so visibility is left as the template
                    // sets it; otherwise UpdateFieldsProperties applies the rule that also shows
                    // the value field when anchor or verb is specified.
                    if (Model != null)
                        UpdateFieldsProperties();
                }
            }

            ButtonBase newBtnAddOverrided = GetTemplateChild("btnOverrideReturn") as ButtonBase;
            if (newBtnAddOverrided != btnOverrideReturn)
            {
                if (btnOverrideReturn != null)
                {
                    btnOverrideReturn.Click -= OnOverrideReturnButtonClick;
                }

                btnOverrideReturn = newBtnAddOverrided;

                if (btnOverrideReturn != null)
                {
                    // ClickMode.Press raises Click on the button press itself rather than on
                    // release.
                    btnOverrideReturn.ClickMode = ClickMode.Press;
                    btnOverrideReturn.Click += OnOverrideReturnButtonClick;
                }
            }



            ButtonBase newBtnAdd = GetTemplateChild("btnAdd") as ButtonBase;
            if (btnAdd != newBtnAdd)
            {
                if (btnAdd != null)
                {
                    btnAdd.Click -= OnAddButtonClick;
                }

                btnAdd = newBtnAdd;

                if (btnAdd != null)
                {
                    btnAdd.ClickMode = ClickMode.Press;
                    btnAdd.Click += OnAddButtonClick;
                }
            }
        }

        void OnOverrideReturnButtonClick(object sender, RoutedEventArgs e)
        {
            if (Model == null)
                return;
            Model.OverrideClicked(sender as UIElement);
        }

        private void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            // If no container is provided, the click does nothing.
            IAllRuleContainer container = this.GetProvidedStuff<IAllRuleContainer>();
            if(container != null)
                container.ShowMenuButtonClicked(sender as ButtonBase);
        }

        void OnLayoutRootMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            if (layoutRoot == null)
                return;

            // CaptureMouse keeps the release event coming to layoutRoot even if the pointer leaves
            // it before the button is let go.
            mouseDownLocation = ((GlobalPoint)args).GetPointOnElement(layoutRoot);
            layoutRoot.CaptureMouse();
        }

        void OnLayoutRootMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            // A release with no recorded press, such as one whose press began on another element,
            // is ignored.
            if (layoutRoot == null || mouseDownLocation == null)
                return;

            layoutRoot.ReleaseMouseCapture();

            // Only an exact match counts as a click: pressing at (10,5) and releasing at (10,6)
            // leaves the current step unchanged.
            if (mouseDownLocation.Equals(((GlobalPoint)args).GetPointOnElement(layoutRoot)))
            {
                var context = this.GetProvidedStuff<IMappingContext>();
                if (context != null)
                {
                    context.CurrentStepId = this.Model.Id;
                }
            }
            mouseDownLocation = null;
        }

        void OnLayoutRootMouseRightButtonDown(object sender, MouseButtonEventArgs args)
        {
            // In Silverlight, MouseRightButtonUp is raised only when the down event is marked
            // handled, and marking it also suppresses the built-in context menu.
            mouseRightButtonDownLocation = ((GlobalPoint)args).GetRootVisualPoint();
            args.Handled = true;
        }

        void OnLayoutRootMouseRightButtonUp(object sender, MouseButtonEventArgs args)
        {
            if (mouseRightButtonDownLocation == null)
                return;

            // Both points are converted relative to this control; only an unmoved right click asks
            // the model to show its context menu on layoutRoot.
            Point pRelease = ((GlobalPoint)args).GetPoint(this);
            Point pDown = mouseRightButtonDownLocation.GetPoint(this);
            if (pRelease.X == pDown.X && pRelease.Y == pDown.Y)
            {
                Model.ShowContextMenu(layoutRoot, false);
            }
            mouseRightButtonDownLocation = null;
            args.Handled = true;
        }

        void OnFieldAnchorClicked(RuleBuilderItemText field)
        {
            // Ignores clicks from a field that is no longer the current template part, or that
            // arrive before a model is bound.
            if (Model == null || fieldAnchor != field)
                return;
            // Passes AnchorStickTarget, which defaults to the anchor field but can be overridden
            // to hand the model a different element.
            Model.AnchorClicked(AnchorStickTarget);
        }

        void OnFieldVerbClicked(RuleBuilderItemText field)
        {
            if (Model == null || fieldVerb != field)
                return;

            Model.VerbClicked(VerbStickTarget);
        }

        void OnFieldValueClicked(RuleBuilderItemText field)
        {
            if (Model == null || fieldValue != field)
                return;

            Model.ValueClicked(ValueStickTarget, false);
        }

        void OnLayoutRootMouseEnter(object sender, MouseEventArgs e)
        {
            MouseOver = true;
        }

        void OnLayoutRootMouseLeave(object sender, MouseEventArgs e)
        {
            MouseOver = false;
        }

        #endregion
        #region config

        /// <summary>
        /// By default each target is its field itself, so it is null when the template lacks that
        /// part.
        /// </summary>
        protected virtual UIElement AnchorStickTarget { get { return fieldAnchor; } }
        protected virtual UIElement VerbStickTarget { get { return fieldVerb; } }
        protected virtual UIElement ValueStickTarget { get { return fieldValue; } }

        #endregion

        #region IRuleItemView Properties

        /// <summary>
        /// The setter tracks only hover and raises a change only when the value actually changes;
        /// because the getter also depends on IsSelected, OnModelPropertyChanged raises MouseOver
        /// when selection changes.
        /// </summary>
        public bool MouseOver
        {
            get { return IsSelected || mouseOver; }
            set
            {
                if (mouseOver == value)
                    return;
                mouseOver = value;
                OnPropertyChanged("MouseOver");
            }
        }

        public bool IsAnchorSelected
        {
            // These selection flags read through to the model and are false while no model is
            // bound.
            get { return Model != null && Model.IsAnchorSelected; }
        }

        public bool IsVerbSelected
        {
            get { return Model != null && Model.IsVerbSelected; }
        }

        public bool IsValueSelected
        {
            get { return Model != null && Model.IsValueSelected; }
        }

        public bool IsSelected
        {
            get { return Model != null && Model.IsSelected; }
        }

        public string AnchorInfo
        {
            get { return anchorInfo; }
            set
            {
                if (anchorInfo == value)
                    return;
                anchorInfo = value;
                OnPropertyChanged("AnchorInfo");
            }
        }

        public string VerbInfo
        {
            get { return verbInfo; }
            set
            {
                if (verbInfo == value)
                    return;
                verbInfo = value;
                OnPropertyChanged("VerbInfo");
            }
        }

        public string ValueInfo
        {
            get { return valueInfo; }
            set
            {
                if (valueInfo == value)
                    return;
                valueInfo = value;
                OnPropertyChanged("ValueInfo");
            }
        }

        public bool HasValidationIssues
        {
            // A null issue list counts as empty; issues of any level make this true.
            get { return Model != null && (Model.ValidationIssues ?? new DecisionsFramework.ValidationIssue[0]).Count() > 0; }
        }

        public bool HasValidationErrors
        {
            get { return Model != null && (Model.ValidationIssues ?? new DecisionsFramework.ValidationIssue[0]).Any(v => v.Level == DecisionsFramework.BreakLevel.Critical); }
        }

        public bool HasValidationWarnings
        {
            get
            {
                // Errors take precedence: with one Critical and one NonCritical issue,
                // HasValidationErrors is true and this returns false.
                if (HasValidationErrors)
                    return false;
                return Model != null && (Model.ValidationIssues ?? new DecisionsFramework.ValidationIssue[0]).Any(v => v.Level == DecisionsFramework.BreakLevel.NonCritical);
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion


        #endregion
        #region IRuleItemView Methods

        /// <summary>
        /// Set only through Initialize; null when the bound item is not an IRuleStep.
        /// </summary>
        public IRuleStep Model { get; private set; }

        /// <summary>
        /// The explicit interface member returns the same object typed as IRuleItem.
        /// </summary>
        IRuleItem IRuleItemView.Model { get { return Model; } }

        /// <summary>
        /// Rebinding the same model returns early; otherwise the old model's handlers are removed
        /// first so it no longer updates this view. An item that is not an IRuleStep leaves Model
        /// null and collapses the control.
        /// </summary>
        public virtual void Initialize(IRuleItem model)
        {
            if (Model == model)
                return;

            if (Model != null)
            {
                Model.PropertyChanged -= OnModelPropertyChanged;
                Model.ShouldShowContextMenu -= OnShouldShowContextMenu;
            }

            Model = model as IRuleStep;

            if (Model != null)
            {
                Model.PropertyChanged += OnModelPropertyChanged;

                AnchorInfo = Model.AnchorInfo ?? string.Empty;
                VerbInfo = Model.VerbInfo ?? string.Empty;
                ValueInfo = Model.ValueInfo ?? string.Empty;
                UpdateFieldsProperties();
                Model.ShouldShowContextMenu += OnShouldShowContextMenu;
                Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Requires a bound Model; callers check it first. The value field shows if any of
        /// IsAnchorSpecified, IsVerbSpecified or HasValueInfo is true, so a specified verb alone is
        /// enough, and it collapses only when all three are false.
        /// </summary>
        void UpdateFieldsProperties()
        {
            if (fieldValue != null)
            {
                Visibility value = ((Model.IsAnchorSpecified || Model.IsVerbSpecified || Model.HasValueInfo)) ? Visibility.Visible : Visibility.Collapsed;
                if (fieldValue.Visibility != value)
                    fieldValue.Visibility = value;
            }
        }

        public virtual UIElement SelectionTarget { get { return null; } }

        /// <summary>
        /// True only when this control is not collapsed and a provided TabItem exists and is
        /// selected; with no TabItem it is false.
        /// </summary>
        bool IsVisible
        {
            get
            {
                if (Visibility == System.Windows.Visibility.Collapsed)
                    return false;
                // if we aren't in the selected tab, don't show the context menu
                var tabItem = this.GetProvidedStuff<TabItem>();
                if (tabItem == null || !tabItem.IsSelected)
                    return false;
                return true;
            }
        }


        /// <summary>
        /// The model raises ShouldShowContextMenu with a callback; the callback receives layoutRoot
        /// only when this view is visible and has a layout root.
        /// </summary>
        void OnShouldShowContextMenu(Action<UIElement> action)
        {
            if (!IsVisible || layoutRoot == null || action == null)
                return;
            action(layoutRoot);
        }

        /// <summary>
        /// All three info strings and the value field visibility are refreshed on every model
        /// change, whatever property name is reported, before the name-specific notifications
        /// below.
        /// </summary>
        protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Model == null)
                return;

            AnchorInfo = Model.AnchorInfo ?? string.Empty;
            VerbInfo = Model.VerbInfo ?? string.Empty;
            ValueInfo = Model.ValueInfo ?? string.Empty;
            UpdateFieldsProperties();

            if (e.PropertyName == "IsAnchorSelected" || e.PropertyName == "IsVerbSelected" || e.PropertyName == "IsValueSelected" || e.PropertyName == "IsSelected")
            {
                OnPropertyChanged(e.PropertyName);
                OnPropertyChanged("MouseOver");

                if (e.PropertyName == "IsSelected")
                {
                    // Selecting stores the model's Id as the current step, and deselecting clears
                    // it to an empty string.
                    var context = this.GetProvidedStuff<IMappingContext>();
                    if (context != null)
                        context.CurrentStepId = Model.IsSelected ? Model.Id : string.Empty;
                }
            }

            if (e.PropertyName == "ValidationIssues")
            {
                OnPropertyChanged("HasValidationIssues");
                OnPropertyChanged("HasValidationErrors");
                OnPropertyChanged("HasValidationWarnings");
            }

            // These names are re-raised unchanged so bindings on the matching pass-through
            // properties of this control refresh.
            if (e.PropertyName == "DisplayData" || e.PropertyName == "HasOverrideValueInfo" || e.PropertyName == "CanOverrideValueInfo" || e.PropertyName == "OverrideValueInfo")
                OnPropertyChanged(e.PropertyName);

            // A DisplayData change also raises HasValueInfo, since bindings on HasValueInfo need
            // to refresh then as well.
            if (e.PropertyName == "HasValueInfo" || e.PropertyName == "DisplayData")
                OnPropertyChanged("HasValueInfo");
        }

        /// <summary>
        /// Pass-through properties read the model's values and fall back to false, or to an empty
        /// string for OverrideValueInfo, while no model is bound.
        /// </summary>
        public bool HasValueInfo { get { return Model != null ? Model.HasValueInfo : false; } }
        public bool HasOverrideValueInfo { get { return Model != null ? Model.HasOverrideValueInfo : false; } }
        public bool CanOverrideValueInfo { get { return Model != null ? Model.CanOverrideValueInfo : false; } }
        public string OverrideValueInfo { get { return Model != null ? Model.OverrideValueInfo : string.Empty; } }

        #endregion
    }
}
