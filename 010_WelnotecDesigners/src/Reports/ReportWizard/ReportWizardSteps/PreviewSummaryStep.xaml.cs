/*
 * Wizard step where the user edits a rich-text preview summary, with report fields available for
 * merging. Every edit is written back into both the screen's PreviewMergeData and the report
 * context's Summary. Next builds the text summary, list summary or report properties step
 * according to the screen's IsText and IsList flags, then navigates.
 */
using Welnotec.Designers.Reports.Controls;
using NorbeTix.UI.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.RichText;

namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    public partial class PreviewSummaryStep : UserControl
    {
        private ReportWizardScreen rptWizardScreen;

        public PreviewSummaryStep()
        {

        }

        public PreviewSummaryStep(ReportWizardScreen rptWizardScreen)
        {
            this.InitializeComponent();
            this.rptWizardScreen = rptWizardScreen;
            // The initial text is set before the change handler is attached, so loading the saved
            // value doesn't trigger a write-back.
            previewSummaryEditor.Text = this.rptWizardScreen.PreviewMergeData;
            previewSummaryEditor.RichTextChanged += OnPreviewSummaryChanged;
            // Supplies the editor with merge fields taken from the report context.
            previewSummaryEditor.DataLoader = new ReportFieldsMergeDataLoader(rptWizardScreen.Context);
        }

        void OnPreviewSummaryChanged(object sender, EventArgs e)
        {
            // A chained assignment: the editor text goes to PreviewMergeData, and the same value
            // then goes to Context.Summary, keeping the two identical.
            rptWizardScreen.Context.Summary = rptWizardScreen.PreviewMergeData = previewSummaryEditor.Text;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            MessageDialog.Show("ReportWizard Cancellation", "Are you sure you want to cancel the ReportWizard", MessageDialogButton.YesNo, MessageDialogIcon.Question, (messageDialog, eArgs) =>
            {
                if (eArgs.MessageDialogResult == MessageDialogButton.Yes)
                {
                    rptWizardScreen.WindowCloseState = true;
                    rptWizardScreen.Close();
                }
            });
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // IsText is tested first, so it wins if IsList is also true. When neither is set, the
            // wizard goes to report properties at step 11.
            if (rptWizardScreen.IsText)
            {
                // As in the other steps, UI is assigned before the step becomes current, and
                // NavigateToNextVisibleStep(true) then sets the final CurrentStep.
                rptWizardScreen.ReportWizard.Steps[9].UI = new Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps.TextSummaryStep(this.rptWizardScreen);
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[9];
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else if (rptWizardScreen.IsList)
            {
                rptWizardScreen.ReportWizard.Steps[10].UI = new Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps.ListSummaryStep(this.rptWizardScreen);
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[10];
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else
            {
                rptWizardScreen.ReportWizard.Steps[11].UI = new Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps.ReportPropertiesStep(this.rptWizardScreen);
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[11];
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToPreviousVisibleStep();
        }
    }
}
