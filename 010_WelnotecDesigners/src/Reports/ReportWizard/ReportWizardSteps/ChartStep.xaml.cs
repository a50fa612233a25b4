/*
 * Every add, remove or chart property change ends in RefreshCharts, which fetches a design preview
 * on a worker thread, then, inside SilverDispatcher.BeginInvoke, stores it in the screen's Context
 * and replaces SelectedCharts. ShowCharts binds the list box to that collection. GetChartFields
 * reads the most recently stored preview, so adding a chart depends on a preview having been
 * loaded first. Back and Next move the screen's shared ReportWizardNavigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.SL;
using Welnotec.Designers.Reports.Components;
using Welnotec.Designers.Reports.Controls;

namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    /// <summary>
    /// Wizard step of chart reports: lists the report's charts, adds a chart of the chosen type over
    /// the report's groupings and subtotals, and removes the selected chart. Each change is made on the
    /// service and the charts are read back from a new preview.
    /// </summary>
    public partial class ChartStep : UserControl
    {
        /// <summary>
        /// The owning wizard screen, which holds the report context, the preview and the chart
        /// collection that this step reads and replaces.
        /// </summary>
        ReportWizardScreen rptWizardScreen;

        public ChartStep()
        {
        }

        public ChartStep(ReportWizardScreen rptWizardScreen)
        {
            this.InitializeComponent();
            this.rptWizardScreen = rptWizardScreen;
            // Every ChartType except Table is offered. Index 0 selects the first remaining value.
            cbChartType.ItemsSource = Enum.GetValues(typeof(ChartType)).Cast<ChartType>().Where(t => t != ChartType.Table).ToArray();
            cbChartType.SelectedIndex = 0;
            // Any chart property change on the screen triggers a full re-read of the charts from a
            // new preview.
            rptWizardScreen.ChartPropertyChanged += OnChartPropertyChanged;
            ShowCharts();
        }

        void OnChartPropertyChanged(object sender, EventArgs e)
        {
            RefreshCharts();
        }

        private void ShowCharts()
        {
            // A null SelectedCharts binds an empty collection, so the list is cleared instead of
            // keeping old items.
            lbCharts.ItemsSource = rptWizardScreen.SelectedCharts ?? new ObservableCollection<SilverReportChartElement>();
        }

        /// <summary>Reads the charts of the report again from a new preview.</summary>
        private void RefreshCharts()
        {
            // The id is read here, before the worker starts, so the background call uses the
            // context as it was at the time of the request.
            string reportContextId = rptWizardScreen.Context.ReportContextID;
            SilverDispatcher.StartSafeThread(delegate()
            {
                DesignReportResultData preview = SilverServices.ReportingService.GetDesignPreview(SilverServices.Context, null, reportContextId);
                // The screen and the list box are updated in this callback, not on the worker.
                SilverDispatcher.BeginInvoke(this, delegate()
                {
                    // When no preview comes back, the previous Context.Preview and SelectedCharts
                    // are kept, but ShowCharts still rebinds the list.
                    if (preview != null)
                    {
                        rptWizardScreen.Context.Preview = preview;
                        // A preview with null Charts gives an empty list. Each ChartInfo is
                        // wrapped in a new SilverReportChartElement, so the collection is replaced
                        // rather than updated in place.
                        rptWizardScreen.SelectedCharts = new ObservableCollection<SilverReportChartElement>((preview.Charts ?? new ChartInfo[0]).Select(chartInfo => new SilverReportChartElement(chartInfo)));
                    }
                    ShowCharts();
                });
            });
        }

        /// <summary>
        /// A chart needs at least one grouping or subtotal: the first grouping comes first (counted),
        /// then the subtotals.
        /// </summary>
        private SubCalcFieldDefinition[] GetChartFields()
        {
            List<SubCalcFieldDefinition> fields = new List<SubCalcFieldDefinition>();
            DesignReportResultData preview = rptWizardScreen.Context.Preview;
            // Without a stored preview the result is empty, and btnAddChart_Click then shows its
            // message instead of opening the dialog.
            if (preview == null)
                return fields.ToArray();
            // Only the first grouping is used. For example, ClientGroupBy ["Region","Country"]
            // with SubTotals [s1, null, s2] yields [Region as GroupedBy, s1, s2].
            if (preview.ClientGroupBy != null && preview.ClientGroupBy.Length > 0)
                fields.Add(new SubCalcFieldDefinition() { FieldName = preview.ClientGroupBy[0], TypeOfCalc = CalculationType.GroupedBy });
            fields.AddRange((preview.SubTotals ?? new SubCalcFieldDefinition[0]).Where(s => s != null));
            return fields.ToArray();
        }

        private void btnAddChart_Click(object sender, RoutedEventArgs e)
        {
            SubCalcFieldDefinition[] fields = GetChartFields();
            if (fields.Length == 0)
            {
                MessageDialog.Show("Chart", "A chart needs a grouped column or a subtotal; add one in the Group And Sort step.");
                return;
            }
            // When nothing is selected (SelectedItem is not a ChartType), default(ChartType) is
            // passed to the dialog.
            ChartType chartType = cbChartType.SelectedItem is ChartType ? (ChartType)cbChartType.SelectedItem : default(ChartType);
            string reportContextId = rptWizardScreen.Context.ReportContextID;
            var dlg = new AddChartDialog();
            dlg.Closed += delegate
            {
                // A DialogResult of false or null leaves the report unchanged.
                if (dlg.DialogResult == true)
                {
                    var chartInfo = dlg.ChartInfo;
                    SilverDispatcher.StartSafeThread(() =>
                    {
                        SilverServices.ReportingService.AddChart(SilverServices.Context, reportContextId, chartInfo.Title, chartInfo.ChartType, chartInfo.FieldsDefinition, null);
                        // RefreshCharts starts its own worker, so it is scheduled through
                        // BeginInvoke rather than called on this thread.
                        SilverDispatcher.BeginInvoke(this, RefreshCharts);
                    });
                }
            };
            dlg.ShowDialog(chartType, fields);
        }

        private void btnRemoveChart_Click(object sender, RoutedEventArgs e)
        {
            SilverReportChartElement chart = lbCharts.SelectedItem as SilverReportChartElement;
            // With no chart selected, the click does nothing.
            if (chart == null)
                return;
            string reportContextId = rptWizardScreen.Context.ReportContextID;
            // RemoteContextID identifies the chart on the service.
            string chartContextId = chart.RemoteContextID;
            SilverDispatcher.StartSafeThread(() =>
            {
                SilverServices.ReportingService.RemoveChart(SilverServices.Context, reportContextId, chartContextId);
                SilverDispatcher.BeginInvoke(this, RefreshCharts);
            });
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // The shown navigation passes the current step's own IsCompleted, so going back leaves
            // its completed flag unchanged. If there is no earlier visible step, the current step
            // is returned.
            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToPreviousVisibleStep();
        }

        /// <summary>Matrix reports continue at step 6, text reports at step 7; all others at the properties step 11.</summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // The matrix check comes first, so a report that is both matrix and text continues at
            // step 6.
            if (this.rptWizardScreen.IsMatrix)
            {
                // A new step UI is built on every Next, so it reads the screen's state at that
                // moment.
                this.rptWizardScreen.ReportWizard.Steps[6].UI = new MatrixStep(this.rptWizardScreen);
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.Steps[6];
                // NavigateToNextVisibleStep(true) marks the step being left as completed and
                // activates the first visible step after the navigation's current index.
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else if (this.rptWizardScreen.IsTextType)
            {
                this.rptWizardScreen.ReportWizard.Steps[7].UI = new TextOutputTypeStep(this.rptWizardScreen);
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.Steps[7];
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else
            {
                this.rptWizardScreen.ReportWizard.Steps[11].UI = new ReportPropertiesStep(this.rptWizardScreen);
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.Steps[11];
                this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The wizard closes only when OK is chosen. WindowCloseState is set before Close is
            // called.
            MessageDialog.Show("ReportWizard Cancellation", "Are you sure you want to cancel the ReportWizard", MessageDialogButton.OKCancel, MessageDialogIcon.Question, delegate(MessageDialogBase s, MessageDialogEventArgs a)
            {
                if (a.MessageDialogResult == MessageDialogButton.OK)
                {
                    rptWizardScreen.WindowCloseState = true;
                    rptWizardScreen.Close();
                }
            });
        }
    }
}
