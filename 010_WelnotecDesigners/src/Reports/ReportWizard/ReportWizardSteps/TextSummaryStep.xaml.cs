/*
 * Lets the user write the text summary of the report in a rich-text editor that can insert report
 * fields as merge data. Every edit is copied into both the wizard context and the screen's
 * PreviewMergeTextData, so a newly built instance of this step shows the last text. Next goes on
 * to the list summary if list output was also selected, otherwise to the report properties step.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls.RichText;
using Welnotec.Designers.Reports.Controls;

namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    public partial class TextSummaryStep : UserControl
    {
        private ReportWizardScreen rptWizardScreen;

        public TextSummaryStep()
        { }

        /// <summary>
        /// The editor is filled before the change handler is attached, so loading the stored text
        /// does not trigger a write back.
        /// </summary>
        public TextSummaryStep(ReportWizardScreen rptWizardScreen)
        {
            InitializeComponent();
            this.rptWizardScreen = rptWizardScreen;

            textSummaryEditor.Text = this.rptWizardScreen.PreviewMergeTextData;
            textSummaryEditor.RichTextChanged += OnTextSummaryChanged;
            // The merge-field loader is built from the same wizard context that receives the
            // summary text.
            textSummaryEditor.DataLoader = new ReportFieldsMergeDataLoader(this.rptWizardScreen.Context);
        }

        /// <summary>
        /// The chained assignment stores the same editor text in both places: Context.TextSummary
        /// for the report and PreviewMergeTextData for rebuilding this step.
        /// </summary>
        private void OnTextSummaryChanged(object sender, System.EventArgs e)
        {
            rptWizardScreen.Context.TextSummary =
            rptWizardScreen.PreviewMergeTextData = textSummaryEditor.Text;
          
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            MessageDialog.Show("ReportWizard Cancellation", "Are you sure you want to cancel the ReportWizard", MessageDialogButton.YesNo, MessageDialogIcon.Question, delegate(MessageDialogBase s, MessageDialogEventArgs a)
                                                                                                                                                                                {
                                                                                                                                                                                    if (a.MessageDialogResult == MessageDialogButton.Yes)
                                                                                                                                                                                    {
                                                                                                                                                                                        rptWizardScreen.WindowCloseState = true;
                                                                                                                                                                                        rptWizardScreen.Close();
                                                                                                                                                                                    }
                                                                                                                                                                                });
        }

        /// <summary>
        /// Preview is not checked here because the type step sends a preview selection to step 8
        /// first. From text, only list (step 10) can remain, else the flow continues at step 11.
        /// The target step gets a new control, is made current, then
        /// NavigateToNextVisibleStep(true) picks the final current step.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (rptWizardScreen.IsList)
            {
                rptWizardScreen.ReportWizard.Steps[10].UI = new ListSummaryStep(rptWizardScreen);
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[10];
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else
            {
                rptWizardScreen.ReportWizard.Steps[11].UI = new ReportPropertiesStep(rptWizardScreen);
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[11];
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
        }

        /// <summary>
        /// Returns to the previous visible step. The text already typed stays saved in the context
        /// and screen.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToPreviousVisibleStep();
        }
    }
}
