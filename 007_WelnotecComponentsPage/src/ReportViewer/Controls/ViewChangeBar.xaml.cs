/*
 * Keeps a row of eight view toggle buttons in step with the report viewer. When the set of
 * available views changes, each button is shown only if its flag is present. When the current view
 * changes, the button matching it is checked and the others are cleared. A click parses the
 * button's Tag into a Views value and asks the inherited part to display that view.
 */
namespace Welnotec.Components.Page.ReportViewer.Controls
{
    /// <summary>
    /// View Switching Toolbar. Contains buttons for switching from report view to Grid, Stack etc views.
    /// </summary>
    public partial class ViewChangeBar : ReportViewerContextControl
    {
        public ViewChangeBar()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each button's Tag names the view it switches the report viewer to.
        /// </summary>
        private void OnViewButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.part != null)
                this.part.DisplayView((Views)System.Enum.Parse(typeof(Views), (string)((System.Windows.FrameworkElement)sender).Tag));
        }

        /// <summary>
        /// NewView is read as a set of bit flags, and each button is Visible only when its flag is
        /// contained. For example, Data | Charts shows the grid and chart buttons and collapses the
        /// other six.
        /// </summary>
        protected override void OnAvailableViewsChanged(object sender, ViewChangedEventArgs e)
        {
            this.showGridViewButton.Visibility = (e.NewView & Views.Data) == Views.Data ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.showStackViewButton.Visibility = (e.NewView & Views.Tiles) == Views.Tiles ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.showMatrixViewButton.Visibility = (e.NewView & Views.Matrix) == Views.Matrix ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.showChartViewButton.Visibility = (e.NewView & Views.Charts) == Views.Charts ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.showCalendarViewButton.Visibility = (e.NewView & Views.Calendar) == Views.Calendar ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.showBlurbViewButton.Visibility = (e.NewView & Views.Blurb) == Views.Blurb ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.showTextViewButton.Visibility = (e.NewView & Views.Text) == Views.Text ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.showCellsViewButton.Visibility = (e.NewView & Views.Cells) == Views.Cells ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Only an exact match checks a button. After a real change, a combined value or one
        /// outside these eight leaves no button checked.
        /// </summary>
        protected override void OnReportContextViewChanged(object sender, ViewChangedEventArgs e)
        {
            // When the old and new views are equal, no button is cleared and only the matching one
            // is set checked again, so the other buttons keep whatever state they hold.
            if (e.OldView != e.NewView)
            {
                this.showGridViewButton.IsChecked = false;
                this.showStackViewButton.IsChecked = false;
                this.showMatrixViewButton.IsChecked = false;
                this.showChartViewButton.IsChecked = false;
                this.showCalendarViewButton.IsChecked = false;
                this.showBlurbViewButton.IsChecked = false;
                this.showTextViewButton.IsChecked = false;
                this.showCellsViewButton.IsChecked = false;
            }

            if (e.NewView == Views.Data)
            {
                this.showGridViewButton.IsChecked = true;
            }
            else if (e.NewView == Views.Tiles)
            {
                this.showStackViewButton.IsChecked = true;
            }
            else if (e.NewView == Views.Matrix)
            {
                this.showMatrixViewButton.IsChecked = true;
            }
            else if (e.NewView == Views.Charts)
            {
                this.showChartViewButton.IsChecked = true;
            }
            else if (e.NewView == Views.Calendar)
            {
                this.showCalendarViewButton.IsChecked = true;
            }
            else if (e.NewView == Views.Blurb)
            {
                this.showBlurbViewButton.IsChecked = true;
            }
            else if (e.NewView == Views.Text)
            {
                this.showTextViewButton.IsChecked = true;
            }
            else if (e.NewView == Views.Cells)
            {
                this.showCellsViewButton.IsChecked = true;
            }
        }
    }
}
