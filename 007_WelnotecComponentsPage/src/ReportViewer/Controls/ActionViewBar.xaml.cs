/*
 * Code-behind for the report action bar. It exposes its search box and expand-groups toggle to
 * other classes and ties the search box visibility to the part. It seeds the toggle once the
 * context reports it is initialized and shows hints on its own buttons.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Design.Hints.ReportView;
using DecisionsFramework.Design.Hints;

namespace Welnotec.Components.Page.ReportViewer.Controls
{
    public partial class ActionViewBar : ReportViewerContextControl
    {
        public ActionViewBar()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        internal IncrementalSearch IncrementalSearch
        {
            get
            {
                return this.incrementalSearch;
            }
        }

        internal ToggleButton ToggleExpandGroups
        {
            get
            {
                return this.toggleExpandGroups;
            }
        }

        protected override void OnReportContextDataChanged()
        {
            // Without a ReportViewerPart as DataContext the binding is removed, so Visibility
            // falls back to its non-local value; otherwise it follows the part's
            // IsFilterButtonVisible.
            if (this.part == null)
            {
                this.incrementalSearch.ClearValue(VisibilityProperty);
            }
            else
            {
                this.incrementalSearch.SetBinding(VisibilityProperty, new Binding("IsFilterButtonVisible") { Source = this.part });
            }
        }

        protected override void OnStateChanged(object sender, ContextStateChangedEventArgs e)
        {
            base.OnStateChanged(sender, e);
            if (e.IsInitialized)
            {
                // Runs only for initialized state changes, copying CollapseGroupsOnLoading into
                // the toggle.
                this.toggleExpandGroups.IsChecked = this.part.CollapseGroupsOnLoading;
            }
        }

        internal override bool CanHandleHint(AbstractHintData hint)
        {
            // Each branch needs the matching hint type, a part configured to show that control (as
            // a button, or with ShowSearch true), and the control present and visible. The first
            // match shows the hint on that control and returns true; false means this bar left the
            // hint unshown.
            if (hint is ReportViewRefreshHintData && this.part != null && this.part.ShowRefreshButton == OptionShowMode.Button && this.bnRefresh != null && this.bnRefresh.Visibility == Visibility.Visible)
            {
                LocalServicesHelper.HintService.ShowHint(this.bnRefresh, hint);
                return true;
            }
            else if (hint is ReportViewSaveHintData && this.part != null && this.part.ShowReportSaveButton == OptionShowMode.Button && this.btnSave != null && this.btnSave.Visibility == Visibility.Visible)
            {
                LocalServicesHelper.HintService.ShowHint(this.btnSave, hint);
                return true;
            }
            else if (hint is ReportViewSearchHintData && this.part != null && this.part.ShowSearch == true && this.incrementalSearch != null && this.incrementalSearch.Visibility == Visibility.Visible)
            {
                LocalServicesHelper.HintService.ShowHint(this.incrementalSearch, hint);
                return true;
            }
            else if (hint is PrintReportHintData && this.part != null && this.part.ShowExportButton == OptionShowMode.Button && this.btnExport != null && this.btnExport.Visibility == Visibility.Visible)
            {
                LocalServicesHelper.HintService.ShowHint(this.btnExport, hint);
                return true;
            }
            return false;
        }
    }
}
