using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
    /// <summary>
    /// A tile showing a label and a value. It flags an upward trend against HistoricalValue and
    /// reports clicks through SelectionHandler.
    /// </summary>
    [TemplatePart(Name = LayoutRootElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = LabelElementName, Type = typeof(TextBlock))]
    [TemplatePart(Name = ValueElementName, Type = typeof(TextBlock))]
    [TemplateVisualState(Name = StateCommonNormal, GroupName = GroupCommonStates)]
    [TemplateVisualState(Name = StateCommonMouseOver, GroupName = GroupCommonStates)]
    public class Counter : Control, INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Represents the name of the "LayoutRoot" template part.
        /// </summary>
        private const string LayoutRootElementName = "PART_LayoutRoot";

        /// <summary>
        /// Represents the name of the "Label" template part.
        /// </summary>
        private const string LabelElementName = "PART_Label";

        /// <summary>
        /// Represents the name of the "Value" template part.
        /// </summary>
        private const string ValueElementName = "PART_Value";

        /// <summary>
        /// Represents the name of the "CommonStates" group.
        /// </summary>
        internal const string GroupCommonStates = "CommonStates";

        /// <summary>
        /// Represents the name of the "Normal" state.
        /// </summary>
        internal const string StateCommonNormal = "Normal";

        /// <summary>
        /// Represents the name of the "MouseOver" state.
        /// </summary>
        internal const string StateCommonMouseOver = "MouseOver";

        #endregion
        #region Fields

        /// <summary>
        /// Represents the storage for the <see cref="IsTrendy"/> property.
        /// </summary>
        private bool isTrendy;

        private FrameworkElement layoutRoot;

        private TextBlock txtLabel;

        private TextBlock txtValue;

        /// <summary>
        /// Represents the storage for the <see cref="ShowLabel"/> property.
        /// </summary>
        private bool showLabel;

        /// <summary>
        /// Represents the storage for the <see cref="ShowValue"/> property.
        /// </summary>
        private bool showValue;

        private AggregatedDataItem dataItem;
        #endregion

        #region Constructors

        public Counter()
        {
            ThemeManager.SetStyleKey(this, "Charts.CounterNormal");
            // Each size change keeps the layout root square. See OnCounterSizeChanged.
            SizeChanged += OnCounterSizeChanged;
        }
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Properties

        /// <summary>
        /// Represents the Value dependency property.
        /// </summary>
        public static DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(Counter), new PropertyMetadata(0.0, OnValueUpdate));

        /// <summary>
        /// Gets or sets the <see cref="System.Double"/> value of the control.
        /// </summary>
        /// <value>The value.</value>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Called when [value update].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        public static void OnValueUpdate(DependencyObject d,
                                         DependencyPropertyChangedEventArgs e)
        {
            var counter = d as Counter;

            if (counter != null)
            {
                // Any change to Value or HistoricalValue recomputes IsTrendy.
                counter.UpdateIndicator();
            }
        }

        /// <summary>
        /// Represents the Label dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(string), typeof(Counter), new PropertyMetadata(string.Empty));
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Represents the HistoricalValue dependency property.
        /// </summary>
        public static readonly DependencyProperty HistoricalValueProperty = DependencyProperty.Register(
            "HistoricalValue", typeof(double), typeof(Counter), new PropertyMetadata(0.0, OnHistoricalValueUpdate));

        /// <summary>
        /// Gets or sets the HistoricalValue value of the control.
        /// </summary>
        /// <value>The HistoricalValue.</value>
        public double HistoricalValue
        {
            get { return (double)GetValue(HistoricalValueProperty); }
            set { SetValue(HistoricalValueProperty, value); }
        }
        /// <summary>
        /// Called when [HistoricalValue update].
        /// </summary>
        /// <param name="d">The source of the event.</param>
        /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
        public static void OnHistoricalValueUpdate(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var counter = d as Counter;

            if (counter != null)
            {
                counter.UpdateIndicator();
            }
        }

        /// <summary>
        /// Represents the ShowTrendIndicator dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowTrendIndicatorProperty =
            DependencyProperty.Register("ShowTrendIndicator",
            typeof(bool), typeof(Counter),
            new PropertyMetadata(true));
        /// <summary>
        /// Gets or sets a value indicating whether the trend indicator is shown.
        /// </summary>
        public bool ShowTrendIndicator
        {
            get { return (bool)GetValue(ShowTrendIndicatorProperty); }
            set { SetValue(ShowTrendIndicatorProperty, value); }
        }

        public AggregatedDataItem DataItem
        {
            get
            {
                return this.dataItem;
            }
            set
            {
                this.dataItem = value;
                if (this.dataItem != null)
                {
                    this.Value = Convert.ToDouble(value.Value);
                    this.Label = value.Label;
                }
            }
        }

        private SingleSeriesChart owner;

        public SingleSeriesChart Owner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }

        private double _actualValue;
        public double ActualValue
        {
            get { return _actualValue; }
            set
            {
                _actualValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the IsTrendy value of the control.
        /// </summary>
        public bool IsTrendy
        {
            get
            {
                return isTrendy;
            }
            set
            {
                isTrendy = value;
                // Raises PropertyChanged for bindings that watch this plain CLR property.
                this.PropertyChanged.RaiseEvent(this, new PropertyChangedEventArgs("IsTrendy"));
            }
        }

        /// <summary>
        /// Gets or sets the ShowLabel value of the control.
        /// </summary>
        public bool ShowLabel
        {
            get
            {
                return showLabel;
            }
            set
            {
                showLabel = value;
                this.PropertyChanged.RaiseEvent(this, new PropertyChangedEventArgs("ShowLabel"));
            }
        }
        /// <summary>
        /// Gets or sets the ShowValue state of the control.
        /// </summary>
        public bool ShowValue
        {
            get
            {
                return showValue;
            }
            set
            {
                showValue = value;
                this.PropertyChanged.RaiseEvent(this, new PropertyChangedEventArgs("ShowValue"));
            }
        }
        #endregion

        #region Internal Properties

        protected bool IsHovered
        {
            get
            {
                return isHovered;
            }
            private set
            {
                var oldValue = isHovered;

                isHovered = value;

                // The change handler runs only on a real transition, not on every repeated enter
                // or leave.
                if (oldValue != isHovered)
                {
                    this.OnIsHoveredPropertyChanged(oldValue, value);
                }
            }
        }
        #region Property event methods

        /// <summary>
        /// Handles changes to the IsHovered property.
        /// </summary>
        protected virtual void OnIsHoveredPropertyChanged(bool oldValue, bool newValue)
        {
            // The hover state is shown only when a SelectionHandler exists, so counters that can't
            // be clicked never highlight.
            if (this.SelectionHandler != null)
            {
                VisualStateManager.GoToState(this, newValue ? StateCommonMouseOver : StateCommonNormal, true);
            }
        }

        #endregion

        #endregion
        #region Event Handlers

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The click is marked handled only when a handler consumes it. Otherwise it keeps
            // bubbling.
            if (this.SelectionHandler != null)
            {
                this.SelectionHandler(this);
                e.Handled = true;
            }
        }
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            this.IsHovered = true;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            this.IsHovered = false;
        }

        #endregion

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers are detached from the old root first, so re-templating never leaves
            // duplicate subscriptions.
            if (layoutRoot != null)
            {
                layoutRoot.MouseLeftButtonUp -= this.OnMouseLeftButtonUp;
                layoutRoot.MouseEnter -= this.OnMouseEnter;
                layoutRoot.MouseLeave -= this.OnMouseLeave;
            }

            layoutRoot = GetTemplateChild(LayoutRootElementName) as FrameworkElement;

            if (layoutRoot != null)
            {
                layoutRoot.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
                layoutRoot.MouseEnter += this.OnMouseEnter;
                layoutRoot.MouseLeave += this.OnMouseLeave;
            }

            txtLabel = GetTemplateChild(LabelElementName) as TextBlock;
            txtValue = GetTemplateChild(ValueElementName) as TextBlock;
        }

        private void UpdateIndicator()
        {
            // The trend flag is set only on a strict increase. Equal values are not trendy.
            IsTrendy = Value > HistoricalValue;
        }

        private void OnCounterSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.layoutRoot != null)
            {
                var root = this.layoutRoot.Parent as FrameworkElement;
                // Uses the smaller parent dimension. For example, a 300x200 parent gives a 200x200
                // root.
                this.layoutRoot.Width = Math.Min(root.ActualHeight, root.ActualWidth);
                this.layoutRoot.Height = this.layoutRoot.Width;
            }
        }

        /// <summary>
        /// Called with the clicked counter. When it is null, clicks pass through and hover visuals
        /// stay off.
        /// </summary>
        public Action<Counter> SelectionHandler;
        private bool isHovered;

        #endregion

    }
}
