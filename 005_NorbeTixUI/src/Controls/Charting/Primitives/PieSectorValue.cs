using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
    /// <summary>
    /// A pie value label centred on a given point on a Canvas, with visual states for inside or
    /// outside its sector.
    /// </summary>
    [TemplatePart(Name = RootElementName, Type = typeof(Border))]
    [TemplateVisualState(Name = StateIsOutsideTheSector, GroupName = GroupValueStates)]
    [TemplateVisualState(Name = StateIsInsideTheSector, GroupName = GroupValueStates)]
    public class PieSectorValue : Control
    {
        #region Fields
        /// <summary>
        /// Represents the Label dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(
            "Label",
            typeof(string),
            typeof(PieSectorValue),
                null);

        /// <summary>
        /// Represents the IsOutsideTheSector dependency property.
        /// </summary>
        public static readonly DependencyProperty IsOutsideTheSectorProperty =
            DependencyProperty.Register(
            "IsOutsideTheSector",
            typeof(bool),
            typeof(PieSectorValue),
            new PropertyMetadata(false, OnIsOutsideTheSectorChanged));

        /// <summary>
        /// Represents the name of the "Root" template part.
        /// </summary>
        private const string RootElementName = "PART_Root";

        /// <summary>
        /// Represents the name of the "ValueStates" group.
        /// </summary>
        internal const string GroupValueStates = "ValueStates";

        /// <summary>
        /// Represents the name of the "IsInsideTheSector" state.
        /// </summary>
        internal const string StateIsInsideTheSector = "IsInsideTheSector";

        /// <summary>
        /// Represents the name of the "IsOutsideTheSector" state.
        /// </summary>
        internal const string StateIsOutsideTheSector = "IsOutsideTheSector";

        private Point point;
        private FrameworkElement root;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the PieSectorValue class.
        /// </summary>
        public PieSectorValue()
        {
            // Holds the position requested before the template exists, so OnApplyTemplate can
            // apply it later.
            this.point = new Point(0, 0);
            ThemeManager.SetStyleKey(this, "ChartPrimitives.PieSectorValue");
        }
        #endregion

        #region Methods

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            root = (FrameworkElement)GetTemplateChild(RootElementName);
            // Applies the stored position now that the root part is known.
            Render(point);
            VisualStateManager.GoToState(this, IsOutsideTheSector ? StateIsOutsideTheSector : StateIsInsideTheSector, false);

        }
        #endregion

        #region Dependency Properties
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the IsOutsideTheSector value of the control.
        /// </summary>
        public bool IsOutsideTheSector
        {
            get { return (bool)GetValue(IsOutsideTheSectorProperty); }
            set { SetValue(IsOutsideTheSectorProperty, value); }
        }

        /// <summary>
        /// Called when [is outside the sector changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnIsOutsideTheSectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pieSector = (PieSectorValue)d;

            if (pieSector == null) return;

            pieSector.UpdateIsOutsideVisualState((bool)e.OldValue, (bool)e.NewValue);
        }
        #endregion
        public void Render(Point point)
        {
            // Before templating, the point is only remembered. The root size needed for centring
            // is not yet available.
            if (root == null)
            {
                this.point = point;
                return;
            }

            // Centres the label on the point. For example, a 40x20 root at (100, 50) gives left 80
            // and top 40.
            var left = point.X - root.ActualWidth / 2;
            var top = point.Y - root.ActualHeight / 2;
            this.SetValue(Canvas.LeftProperty, left);
            this.SetValue(Canvas.TopProperty, top);
        }

        /// <summary>
        /// Updates the visual state based on the change to the IsOutsideTheSector flag.
        /// </summary>
        /// <param name="oldState">A value indicating whether IsOutsideTheSector was true.</param>
        /// <param name="newState">A value indicating whether IsOutsideTheSector is true.</param>
        private void UpdateIsOutsideVisualState(bool oldState, bool newState)
        {
            // The state switch happens only when the flag actually changes.
            if (oldState != newState)
                VisualStateManager.GoToState(this, newState ? StateIsOutsideTheSector : StateIsInsideTheSector, true);



        }
    }
}
