/*
 * Lets the user edit the wizard's list summary text. The constructor loads the editor from the
 * screen's PreviewMergeListData, and each edit is written back to that property and to
 * Context.BlurbSummary. Next installs a fresh ReportPropertiesStep before moving on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;
using Welnotec.Designers.Reports.Controls;

namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    public partial class ListSummaryStep : UserControl
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so the handlers below only work
        /// on instances built with a screen.
        /// </summary>
        ReportWizardScreen rptWizardScreen;

        public ListSummaryStep()
        {
        }
        public ListSummaryStep(ReportWizardScreen rptWizardScreen)
        {
            // Text is set before RichTextChanged is subscribed, so loading the stored text cannot
            // write back through OnListSummaryChanged.
            this.InitializeComponent();
            this.rptWizardScreen = rptWizardScreen;
            this.blurbSummaryEditor.Text = this.rptWizardScreen.PreviewMergeListData;
            this.blurbSummaryEditor.RichTextChanged += new EventHandler(OnListSummaryChanged);
            this.blurbSummaryEditor.DataLoader = new ReportFieldsMergeDataLoader(rptWizardScreen.Context);
        }
        private void OnListSummaryChanged(object sender, EventArgs e)
        {
            // The chained assignment stores the same text in both places, so reopening this step
            // shows the latest edit.
            rptWizardScreen.Context.BlurbSummary =rptWizardScreen.PreviewMergeListData= blurbSummaryEditor.Text;
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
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
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Index 11 gets a new UI built around this screen and is made current before
            // NavigateToNextVisibleStep(true) runs; whatever that call returns then replaces it as
            // the current step.
            this.rptWizardScreen.ReportWizard.Steps[11].UI = new ReportPropertiesStep(this.rptWizardScreen);
            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.Steps[11];
            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToPreviousVisibleStep();
        }
    }
}
