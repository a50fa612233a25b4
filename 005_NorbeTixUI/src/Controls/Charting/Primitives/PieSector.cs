using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
    /// <summary>
    /// One clickable pie slice with a hover overlay. Selection is reported to the owning PieChart,
    /// and a context menu opens at the click point.
    /// </summary>
    [TemplatePart(Name = SliceElementName, Type = typeof(PieSlice))]
    [TemplatePart(Name = SliceOverlayElementName, Type = typeof(PieSlice))]
    [TemplateVisualState(Name = StateCommonNormal, GroupName = GroupCommonStates)]
    [TemplateVisualState(Name = StateCommonMouseOver, GroupName = GroupCommonStates)]
    public class PieSector : Control
    {
        #region Fields
        public static DependencyProperty LabelProperty =
            DependencyProperty.Register(
            "Label",
            typeof(string),
            typeof(PieSector),
                null);
        public static DependencyProperty ValueProperty =
            DependencyProperty.Register(
            "Value",
            typeof(double),
            typeof(PieSector),
            new PropertyMetadata(0.0));
        /// <summary>
        /// The "%" in the default format multiplies by 100. For example, 0.256 formats as "25.6%".
        /// </summary>
        public static DependencyProperty ValueStringFormatProperty =
            DependencyProperty.Register(
                "ValueStringFormat",
                typeof(string),
                typeof(PieSector),
                new PropertyMetadata("#0.##%"));
        /// <summary>
        /// Represents the IsExploded dependency property.
        /// </summary>
        private static readonly DependencyProperty IsExplodedProperty =
            DependencyProperty.Register(
            "IsExploded",
            typeof(bool),
            typeof(PieSector),
            new PropertyMetadata(false));

        /// <summary>
        /// Represents the Center dependency property.
        /// </summary>
        private static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register(
            "Center",
            typeof(Point),
            typeof(PieSector),
            new PropertyMetadata(new Point(0, 0), OnCenterUpdated));

        /// <summary>
        /// Represents the FirstCorner dependency property.
        /// </summary>
        private static readonly DependencyProperty FirstCornerProperty =
            DependencyProperty.Register(
            "FirstCorner",
            typeof(Point),
            typeof(PieSector),
            new PropertyMetadata(new Point(0, 0), OnFirstCornerUpdated));

        /// <summary>
        /// Represents the SecondCorner dependency property.
        /// </summary>
        private static readonly DependencyProperty SecondCornerProperty =
            DependencyProperty.Register(
            "SecondCorner",
            typeof(Point),
            typeof(PieSector),
            new PropertyMetadata(new Point(0, 0), OnSecondCornerUpdated));

        /// <summary>
        /// Represents the Legend dependency property.
        /// </summary>
        private static readonly DependencyProperty LegendProperty =
            DependencyProperty.Register(
            "Legend",
            typeof(string),
            typeof(PieSector),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Represents the Comment dependency property.
        /// </summary>
        public static DependencyProperty CommentProperty =
            DependencyProperty.Register(
            "Comment",
            typeof(string),
            typeof(PieSector),
            new PropertyMetadata(string.Empty));

        public static DependencyProperty ColorProperty =
          DependencyProperty.Register(
          "Color",
          typeof(DesignerColor),
          typeof(PieSector),
          new PropertyMetadata(DesignerColorUtilities.ConvertToDesignerColor(System.Windows.Media.Colors.Blue)));

        /// <summary>
        /// Represents the name of the "Slice template part."
        /// </summary>
        private const string SliceElementName = "PART_Slice";

        /// <summary>
        /// Represents the name of the "SliceOverlay template part."
        /// </summary>
        private const string SliceOverlayElementName = "PART_SliceOverlay";

        /// <summary>
        /// Represents the name of the "CommonStates" group.
        /// </summary>
        internal const string
            GroupCommonStates = "CommonStates";

        /// <summary>
        /// Represents the name of the "Normal" state.
        /// </summary>
        internal const string
            StateCommonNormal = "Normal";

        /// <summary>
        /// Represents the name of the "MouseOver" state.
        /// </summary>
        internal const string
            StateCommonMouseOver = "MouseOver";

        private PieSlice slice;
        private PieSlice sliceOverlay;
        private AggregatedDataItem dataItem;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PieSector class.
        /// </summary>
        public PieSector()
        {
            ThemeManager.SetStyleKey(this, "ChartsPrimitives.PieSector");
        }
        #endregion

        #region Properties

        public AggregatedDataItem DataItem
        {
            get
            {
                return dataItem;

            }
            set
            {
                dataItem = value;
                Label = value.Label;
                Value = System.Convert.ToDouble(value.Value);
            }
        }
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public string ValueStringFormat
        {
            get { return (string)GetValue(ValueStringFormatProperty); }
            set { SetValue(ValueStringFormatProperty, value); }

        }

        public PieChart Owner { get; set; }

        public string FormattedValue
        {
            get
            {
                // When an Owner is set, ActualValue is shown instead of Value.
                double valueToFormat = Owner != null ? this.ActualValue : this.Value;

                // The invariant culture keeps the output identical on every machine, with "." as
                // the decimal separator.
                return string.Format(valueToFormat.ToString(this.ValueStringFormat, CultureInfo.InvariantCulture));
            }
        }

        public double ActualValue { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            slice = (PieSlice)GetTemplateChild(SliceElementName);

            // Handlers are detached from the previous overlay before re-templating, so events
            // never fire twice.
            if (sliceOverlay != null)
            {
                sliceOverlay.MouseEnter -= this.OnMouseEnter;
                sliceOverlay.MouseLeave -= this.OnMouseLeave;
                sliceOverlay.MouseLeftButtonUp -= this.OnMouseLeftButtonUp;
            }

            sliceOverlay = (PieSlice)GetTemplateChild(SliceOverlayElementName);

            if (sliceOverlay != null)
            {
                sliceOverlay.MouseEnter += this.OnMouseEnter;
                sliceOverlay.MouseLeave += this.OnMouseLeave;
                sliceOverlay.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
            }

            // Draws at once with the current geometry, since corner changes made before templating
            // returned early.
            Render();
        }

        internal int Percent
        {
            get
            {
                var value = Owner != null ? this.ActualValue : this.Value;

                // Reads the value as a fraction. For example, 0.624 gives 62.
                return (int)System.Math.Round(value * 100);
            }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Gets or sets the IsExploded state of the control.
        /// </summary>
        public bool IsExploded
        {
            get { return (bool)GetValue(IsExplodedProperty); }
            set { SetValue(IsExplodedProperty, value); }
        }
        /// <summary>
        /// Gets or sets the Center value of the control.
        /// </summary>
        public Point Center
        {
            get { return (Point)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        /// <summary>
        /// Called when [center updated].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnCenterUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pieSector = (PieSector)d;

            if (pieSector == null) return;

            // Any change to Center or to either corner redraws both slice layers.
            pieSector.Render();
        }

        /// <summary>
        /// Gets or sets the FirstCorner value of the control.
        /// </summary>
        public Point FirstCorner
        {
            get { return (Point)GetValue(FirstCornerProperty); }
            set { SetValue(FirstCornerProperty, value); }
        }

        /// <summary>
        /// Called when [first corner updated].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnFirstCornerUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pieSector = (PieSector)d;

            if (pieSector == null) return;

            pieSector.Render();
        }

        /// <summary>
        /// Gets or sets the SecondCorner value of the control.
        /// </summary>
        public Point SecondCorner
        {
            get { return (Point)GetValue(SecondCornerProperty); }
            set { SetValue(SecondCornerProperty, value); }
        }

        /// <summary>
        /// Called when [second corner updated].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnSecondCornerUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pieSector = (PieSector)d;

            if (pieSector == null) return;

            pieSector.Render();
        }

        /// <summary>
        /// Gets or sets the Legend value of the control.
        /// </summary>
        public string Legend
        {
            get { return (string)GetValue(LegendProperty); }
            set { SetValue(LegendProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Comment value of the control.
        /// </summary>
        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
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
            VisualStateManager.GoToState(this, newValue ? StateCommonMouseOver : StateCommonNormal, true);
        }

        #endregion

        #endregion
        #region Event Handlers

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.Owner != null)
            {
                // The click position is kept so that ShowMenu can open the menu where the user
                // clicked.
                this.mousePoint = new GlobalPoint(e);
                this.Owner.HandleSelection(this);
                e.Handled = true;
            }
        }
        private GlobalPoint mousePoint;
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            this.IsHovered = true;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            this.IsHovered = false;
        }

        #endregion

        /// <summary>
        /// Anchors the menu to the last recorded click, so it should follow a selection made by
        /// mouse.
        /// </summary>
        internal void ShowMenu(ContextMenuView menuView)
        {
            menuView.StickTo = this.mousePoint;
            menuView.Show();
        }


        /// <summary>
        /// Gets or sets the Color value of the control.
        /// </summary>
        public DesignerColor Color
        {
            get { return (DesignerColor)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        private bool isHovered;

        #region Methods

        private void Render()
        {
            if (slice == null) return;

            // Percent > 50 tells the slice that it covers more than half the circle.
            slice.Render(Center, FirstCorner, SecondCorner, Percent > 50);
            sliceOverlay.Render(Center, FirstCorner, SecondCorner, Percent > 50);
        }
        #endregion
    }
}
