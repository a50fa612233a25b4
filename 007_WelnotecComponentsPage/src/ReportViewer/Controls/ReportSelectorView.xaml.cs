/*
 * Header control that takes one of two control templates from its resources according to
 * IsPanelTemplate. Each time a template is applied, it looks up the selector, favorite button and
 * star path parts and wires the button. It then refreshes the favorite look and raises
 * ReportSelectorLoaded when a selector part exists. The favorite look follows
 * ReportViewerContext.IsFavorite and is refreshed on template apply, on favorite-state change and
 * on initialized state. Clicks ask the part to change favorites, and only report selector hints
 * are handled.
 */
namespace Welnotec.Components.Page.ReportViewer.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using DecisionsFramework.ServiceLayer.Utilities;

    using NorbeTix.UI;
    using NorbeTix.UI.LocalServices;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using NorbeTix.UI.Themes;
    using DecisionsFramework.Design.Hints;

    /// <summary>
    /// The ReportSelector is the element that the user sees as their header. The view can be changed with
    /// the IsPanelTemplate dependency property to the template defined in the control's resources.
    /// </summary>
    public partial class ReportSelectorView : ReportViewerContextControl
    {
        // Defined in the control's resources
        private const string BarViewTemplateKey = "BarViewTemplate";
        private const string PanelViewTemplateKey = "PanelViewTemplate";
        /// <summary>
        /// Part names must match element names in both templates; a missing or mistyped part leaves
        /// the matching field null, and the code below checks for that.
        /// </summary>
        private const string ReportSelectorPartName = "ReportSelector_Part";

        private const string FavoriteButtonPartName = "FavoriteButton_Part";
        private const string FavoritePathPartName = "FavoritePath_Part";


        private IReportSelector reportSelector;
        private Button btnFavorite;
        private Path pathStar;
        /// <summary>
        /// Keeps the star's fill from the template so it can be restored when the report is not a
        /// favorite.
        /// </summary>
        private Brush pathStarFill;

        #region Dependency Properties
        public static readonly DependencyProperty IsPanelTemplateProperty =
            DependencyProperty.Register(
                "IsPanelTemplate",
                typeof(bool),
                typeof(ReportSelectorView),
                new PropertyMetadata(false, OnIsPanelTemplateChanged));

        private static void OnIsPanelTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ReportSelectorView reportSelectorView = d as ReportSelectorView;
            if (reportSelectorView != null)
            {
                reportSelectorView.UpdateControlTemplate();
            }
        }
        #endregion

        #region Properties

        public bool IsPanelTemplate
        {
            get { return (bool)GetValue(IsPanelTemplateProperty); }
            set { SetValue(IsPanelTemplateProperty, value); }
        }

        #endregion

        #region Events
        public event EventHandler ReportSelectorLoaded;
        #endregion


        public ReportSelectorView()
        {
            this.InitializeComponent();
            // The property defaults to false and its callback fires only on change, so the bar
            // template is set here explicitly. This comes after InitializeComponent, which loads
            // the resources holding the templates.
            this.UpdateControlTemplate();
        }

        /// <summary>
        /// Returns the reportselector control.
        /// </summary>
        public IReportSelector ReportSelector
        {
            get
            {
                return this.reportSelector;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.reportSelector = this.GetTemplateChild(ReportSelectorPartName) as IReportSelector;
            this.btnFavorite = this.GetTemplateChild(FavoriteButtonPartName) as Button;
            if (this.btnFavorite != null)
            {
                this.btnFavorite.Click += OnFavoriteClick;
                // No Source is given, so IsFavoriteButtonVisible resolves against the button's
                // inherited DataContext.
                this.btnFavorite.SetBinding(VisibilityProperty, new Binding("IsFavoriteButtonVisible"));
            }
            this.pathStar = this.GetTemplateChild(FavoritePathPartName) as Path;
            this.pathStarFill = this.pathStar?.Fill;

            UpdateFavoriteState();



            // Changing IsPanelTemplate sets a new Template, which is applied again, so subscribers
            // can receive this event more than once.
            if (this.reportSelector != null)
            {
                if (this.ReportSelectorLoaded != null)
                    this.ReportSelectorLoaded(this, EventArgs.Empty);
            }
        }

        private void OnFavoriteClick(object sender, RoutedEventArgs e)
        {
            // Does nothing until the DataContext is a ReportViewerPart.
            if (this.part != null)
                this.part.ChangeFavoritesAsync();
        }

        protected override void OnFavoriteStateChanged(object sender, FavoriteStateChangedEventArgs e)
        {
            UpdateFavoriteState();
        }

        protected override void OnStateChanged(object sender, ContextStateChangedEventArgs e)
        {
            base.OnStateChanged(sender, e);

            if (!e.IsInitialized)
                return;

            UpdateFavoriteState();
        }


        internal override bool CanHandleHint(AbstractHintData hint)
        {
            if (!(hint is DecisionsFramework.Design.Hints.ReportView.ReportViewSelectorHintData))
                return false;
            FrameworkElement elem = this.reportSelector as FrameworkElement; 
            // The hint is shown only when report selection is allowed and the selector element
            // itself is visible; the selector must be a FrameworkElement for the hint to be shown
            // on it.
            if (elem != null && this.part != null && this.part.AllowReportSelection && elem.Visibility == Visibility.Visible)
            {
                LocalServicesHelper.HintService.ShowHint(elem, hint);
                return true;
            }
            return false;


        }

        #region Private Methods

        private void UpdateControlTemplate()
        {
            if (this.IsPanelTemplate)
                this.Template = (ControlTemplate) this.Resources[PanelViewTemplateKey];
            else
                this.Template = (ControlTemplate)this.Resources[BarViewTemplateKey];
        }

        private void UpdateFavoriteState()
        {
            // Without a part nothing changes, so the star and tooltip keep their last state.
            if (this.part == null)
                return;

            if (this.btnFavorite != null)
            {
                string toolTip = null;
                // The favorite flag comes from ReportViewerContext while the tooltip is set
                // through the part. Favorites get the theme's star brush; all others get back the
                // saved template fill.
                if (this.ReportViewerContext.IsFavorite)
                {
                    toolTip = "Remove from favorites";
                    if(this.pathStar != null)
                        pathStar.Fill = ThemeManager.Instance.GetBrushByKey("Portal.Silverparts.ReportViewer.FavoritestStarOnBack");
                }
                else
                {
                    toolTip = "Add to favorites";
                    if (this.pathStar != null)
                        this.pathStar.Fill = this.pathStarFill;
                }
                this.part.SetToolTip(this.btnFavorite, toolTip);
            }
        }

        #endregion
    }
}
