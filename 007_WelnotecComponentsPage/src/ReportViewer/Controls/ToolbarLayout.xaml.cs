/*
 * Arranges the report viewer's toolbar parts and exposes them to other classes in the assembly. A
 * private dependency property is bound in the constructor to IsReportSelectorVisible on the
 * inherited DataContext. Each change to that property reruns UpdateToolbarLayout, which sizes the
 * report selector's host. The public ShowViewsChangeControls property shows or collapses the view
 * change bar. The internal getters hand out the named parts built by InitializeComponent.
 */
namespace Welnotec.Components.Page.ReportViewer.Controls
{
    using System.Windows;
    using System.Windows.Controls;


    /// <summary>
    /// Toolbar layout of the report view.
    /// Contains Report Selector, Paging control, View Toolbar and custom actions toolbar.
    /// </summary>
    public partial class ToolbarLayout : ContentControl
    {
        /// <summary>
        /// Defaults to Collapsed, and WPF runs the change callback only when the value differs from
        /// that default. Until a different value arrives, the host keeps the width the markup gives
        /// it.
        /// </summary>
        private static readonly DependencyProperty ReportSelectorVisibleProperty = DependencyProperty.Register(
                "ReportSelectorVisible",
                typeof(Visibility),
                typeof(ToolbarLayout),
                new PropertyMetadata(Visibility.Collapsed, OnReportSelectorVisibleChanged));

        private static void OnReportSelectorVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolbarLayout toolbarLayout = d as ToolbarLayout;
            if (toolbarLayout != null)
            {
                toolbarLayout.UpdateToolbarLayout();
            }
        }

        /// <summary>
        /// Defaults to true, so the view change bar keeps the visibility set in markup until the
        /// value first becomes false.
        /// </summary>
        public static readonly DependencyProperty ShowViewsChangeControlsProperty =
            DependencyProperty.Register(
                "ShowViewsChangeControls",
                typeof(bool),
                typeof(ToolbarLayout),
                new PropertyMetadata(true, OnShowViewsChangeControlsChanged));

        // The view switch buttons show only while ShowViewsChangeControls is true.
        private static void OnShowViewsChangeControlsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ToolbarLayout)d).viewChangeBar.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool ShowViewsChangeControls
        {
            get { return (bool)GetValue(ShowViewsChangeControlsProperty); }
            set { SetValue(ShowViewsChangeControlsProperty, value); }
        }

        #region Properties

        private Visibility ReportSelectorVisible
        {
            get { return (Visibility)GetValue(ReportSelectorVisibleProperty); }
            set { SetValue(ReportSelectorVisibleProperty, value); }
        }

        #endregion


        /// <summary>
        /// The binding has no converter, so the source property must already supply a Visibility
        /// value.
        /// </summary>
        public ToolbarLayout()
        {
            // InitializeComponent must run first so that reportSelectorHost exists before the
            // binding can trigger UpdateToolbarLayout.
            InitializeComponent();

            // If report selector visibility is set in hints we need to react to this dynamically on page models.
            SetBinding(ReportSelectorVisibleProperty, new System.Windows.Data.Binding("IsReportSelectorVisible")); // the inherited DataContext (an explicit null Source binds to nothing on WPF)
        }

        internal ActionViewBar ActionBar
        {
            get
            {
                return this.actionBar;
            }
        }

        internal NorbeTix.UI.Controls.SilverDataPager DataPager
        {
            get
            {
                return this.dataPager;
            }
        }

        internal ViewChangeBar ViewChangeBar
        {
            get
            {
                return this.viewChangeBar;
            }
        }

        internal ReportSelectorView ReportViewSelector
        {
            get
            {
                return this.reportViewSelector;
            }
        }

        /// <summary>
        /// Visible gives the host a one-star share of the remaining space. Collapsed or Hidden both
        /// shrink it to zero pixels, so any value other than Visible hides the selector through its
        /// width rather than through its own Visibility.
        /// </summary>
        private void UpdateToolbarLayout()
        {
            if (this.ReportSelectorVisible == Visibility.Visible)
            {
                this.reportSelectorHost.Width = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                this.reportSelectorHost.Width = new GridLength(0, GridUnitType.Pixel);
            }
        }
    }
}
