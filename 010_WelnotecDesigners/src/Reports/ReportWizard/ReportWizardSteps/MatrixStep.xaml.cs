/*
 * Edits a report's matrix definition and shows a computed preview of it. The constructor merges
 * the context's available and inline fields into the matrix editor. Edits go to the reporting
 * service through UpdateMatrixDefinition. The preview is recomputed on a background thread when
 * the screen raises MatrixDefinitionChanged, when the refresh button is clicked, and once at load.
 * Clicking a preview cell fetches that intersection's rows for the data browser. The preview and
 * the browse both use the same optional row limit.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Matrix;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.SL;
using Welnotec.Designers.Reports.Matrix;

namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    public partial class MatrixStep : UserControl
    {
        ReportWizardScreen rptWizardScreen;

        /// <summary>
        /// Compares with true because IsChecked is a nullable bool, so an unset checkbox counts as
        /// no limit.
        /// </summary>
        public bool LimitRows { get { return cbLimitResults.IsChecked == true; } }

        public MatrixStep()
        {
        }
        public MatrixStep(ReportWizardScreen rptWizardScreen)
        {
            this.InitializeComponent();
            this.rptWizardScreen = rptWizardScreen;
            // 50 is the default row cap, used only while the limit checkbox is ticked.
            limitCount.Value = 50;
            rptWizardScreen.MatrixDefinitionChanged += rptWizardScreen_MatrixDefinitionChanged;
            matrixPreview.IntersectionDataSelected += OnMatrixCellChecked;
            var availableFields = new DecisionsFramework.Design.Report.Service.Comunication.ReportFieldInfo[0];
            if (rptWizardScreen.Context.Preview != null)
            {
                // A null AvailableFields or InlineFields counts as empty, so with 3 available and
                // no inline fields the editor still receives 3 fields.
                availableFields = (rptWizardScreen.Context.AvailableFields ?? new DecisionsFramework.Design.Report.Service.Comunication.ReportFieldInfo[0])
                    .Concat(rptWizardScreen.Context.Preview.InlineFields ?? new DecisionsFramework.Design.Report.Service.Comunication.ReportFieldInfo[0])
                    .ToArray();
                //suppress callback when loading matrix def into UI
                matrix.MatrixDefinitionsChangedCallback = null;
                matrix.SetupMatrix(rptWizardScreen.Context.ReportContextID, availableFields, rptWizardScreen.Context.Preview.MatrixDefinition);
                // The callback is attached only after SetupMatrix, so later user edits reach the
                // service but the initial load does not.
                matrix.MatrixDefinitionsChangedCallback = UpdateMatrixDefinition;
                UpdateMatrixPreview();
            }
        }

        void rptWizardScreen_MatrixDefinitionChanged(object sender, EventArgs e)
        {
            UpdateMatrixPreview();
        }

        /// <summary>
        /// Clicks are ignored until a preview result has been bound and when no intersection was
        /// picked.
        /// </summary>
        void OnMatrixCellChecked(IntersectionData intersection)
        {
            if (matrixPreview.Data == null)
                return;

            if (intersection != null)
                BrowseIntersection(intersection);
        }

        internal void UpdateMatrixPreview()
        {
            // The limit is read here on the UI thread, before the worker starts: ticked with 50
            // gives 50, unticked gives null.
            int? limitRows = this.LimitRows ? (int?)limitCount.Value : null;
            SilverDispatcher.StartSafeThread(delegate()
            {
                var matrixOutput = SilverServices.ReportingService.ComputeMatrix(NorbeTix.UI.SilverServices.Context, rptWizardScreen.Context.ReportContextID, limitRows);
                // The result is marshalled back to the UI thread, because MatrixView.DataProperty
                // may only be set there.
                SilverDispatcher.BeginInvoke(this, delegate()
                {
                    if (matrixOutput != null)
                    {
                        if (!string.IsNullOrEmpty(matrixOutput.Error))
                        {
                            new SilverErrorPopup() { HasCloseButton = true, Title = "Matrix", Description = "Error occured while Updating the Matrix", Content = matrixOutput.Error }.Show();
                        }
                    }
                    // Runs even when the output is null or reports an error, so the preview always
                    // shows the latest result rather than stale data.
                    matrixPreview.SetValue(MatrixView.DataProperty, matrixOutput);
                });
            });
        }

        /// <summary>
        /// Only pushes the definition to the service; the preview is not refreshed here.
        /// </summary>
        void UpdateMatrixDefinition(MatrixDefinition matrixDefinition)
        {
            SilverDispatcher.StartSafeThread(delegate()
            {
                SilverServices.ReportingService.UpdateMatrixDefinition(NorbeTix.UI.SilverServices.Context, rptWizardScreen.Context.ReportContextID, matrixDefinition);
            });
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToPreviousVisibleStep();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // A text-type report goes to the TextOutputTypeStep at index 7; any other report goes
            // to the ReportPropertiesStep at index 11. In both branches the step is made current
            // before NavigateToNextVisibleStep(true) picks the step that replaces it.
            if (rptWizardScreen.IsTextType == true)
            {
                rptWizardScreen.ReportWizard.Steps[7].UI = new TextOutputTypeStep(rptWizardScreen);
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
            //Prompt Are you sure you want to cancel
            MessageDialog.Show("ReportWizard Cancellation", "Are you sure you want to cancel the ReportWizard", MessageDialogButton.OKCancel, MessageDialogIcon.Question, delegate(MessageDialogBase s, MessageDialogEventArgs a)
            {
                if (a.MessageDialogResult == MessageDialogButton.OK)
                {
                    rptWizardScreen.WindowCloseState = true;
                    rptWizardScreen.Close();
                }
            }
            );
        }

        private void bnRefreshPreview_Click(object sender, RoutedEventArgs e)
        {
            UpdateMatrixPreview();
        }

        void BrowseIntersection(IntersectionData intersection)
        {
            // Uses the same row limit as the preview, so browsed data matches what the matrix was
            // computed from.
            int? limitRows = this.LimitRows ? (int?)limitCount.Value : null;
            SilverDispatcher.StartSafeThread(delegate()
            {
                var browserData = SilverServices.ReportingService.GetMatrixIntersectionData(NorbeTix.UI.SilverServices.Context, rptWizardScreen.Context.ReportContextID, intersection, limitRows);
                if (browserData != null)
                {
                    // The browser is opened on the UI thread, and only when the service returned
                    // data.
                    SilverDispatcher.Send(delegate()
                    {
                        LocalServicesHelper.DesignerService.BrowseData(browserData, null);
                    });
                }
            });
        }
    }
}
