/*
 * Handles the wizard step where the user picks one or more output kinds (preview, text, list) for
 * the report. Each checkbox click writes its flag to the shared ReportWizardScreen and shows or
 * hides the matching summary step (8, 9 or 10), so the wizard's step list always tracks the
 * selection. Next is enabled only while at least one box is ticked. On Next, the first selected
 * kind, in the order preview, text, list, decides which summary step is built and entered. Later
 * summary steps read the same screen flags to chain to the remaining selections.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;


namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    public partial class TextOutputTypeStep : UserControl
    {
        /// <summary>
        /// Shared wizard host; the flags, step list and current step live here, not on this
        /// control.
        /// </summary>
        private ReportWizardScreen rptWizardScreen;

        public TextOutputTypeStep()
        { }

        /// <summary>
        /// Initialises the checkboxes from the screen's existing flags, so returning to this step
        /// keeps the earlier choices, then hosts itself in the screen's layout root.
        /// </summary>
        public TextOutputTypeStep(ReportWizardScreen rptWizardScreen)
        {
            InitializeComponent();           
            this.rptWizardScreen = rptWizardScreen;
            IsPreview.IsChecked = this.rptWizardScreen.IsPreview;
            IsText.IsChecked = this.rptWizardScreen.IsText;
            IsList.IsChecked = this.rptWizardScreen.IsList;
            this.rptWizardScreen.LayoutRoot.Child = this;
            // Run once here because the restored checkbox states may already allow or block Next
            // before any click happens.
            EnableNextButton();
        }

        /// <summary>
        /// Reads the checkboxes rather than the screen flags; CheckBox_Click keeps the two in step.
        /// An unset (null) IsChecked is not equal to false, so it counts as ticked here.
        /// </summary>
        private void EnableNextButton()
        {
            if (IsText.IsChecked == false && IsPreview.IsChecked == false && IsList.IsChecked == false)
            {
                btnNext.IsEnabled = false;
            }
            else
            {
                btnNext.IsEnabled = true;
            }
        }

        /// <summary>
        /// In every branch, the target summary step gets a newly built control so it picks up the
        /// current screen state. That step is made current, and the result of
        /// NavigateToNextVisibleStep(true) then becomes the current step.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // The first three branches cover exactly one selected kind.
            if (rptWizardScreen.IsPreview && !rptWizardScreen.IsList && !rptWizardScreen.IsText)
            {
                rptWizardScreen.ReportWizard.Steps[8].UI = new PreviewSummaryStep(rptWizardScreen);
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[8];
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else if (rptWizardScreen.IsText && !rptWizardScreen.IsPreview && !rptWizardScreen.IsList)
            {
                rptWizardScreen.ReportWizard.Steps[9].UI = new TextSummaryStep(rptWizardScreen);
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[9];
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else if (rptWizardScreen.IsList && !rptWizardScreen.IsText && !rptWizardScreen.IsPreview)
            {
                rptWizardScreen.ReportWizard.Steps[10].UI = new ListSummaryStep(rptWizardScreen);
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[10];
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else
            {
                if (rptWizardScreen.IsPreview)
                {
                    rptWizardScreen.ReportWizard.Steps[8].UI = new PreviewSummaryStep(rptWizardScreen);
                    rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[8];
                    rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
                }
                if (rptWizardScreen.IsText)
                {
                    if (!rptWizardScreen.IsPreview)
                    {
                        rptWizardScreen.ReportWizard.Steps[9].UI = new TextSummaryStep(rptWizardScreen);
                        rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[9];
                        rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
                    }
                }
                if (rptWizardScreen.IsList)
                {
                    if (!rptWizardScreen.IsPreview && !rptWizardScreen.IsText)
                    {
                        rptWizardScreen.ReportWizard.Steps[10].UI = new ListSummaryStep(rptWizardScreen);
                        rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[10];
                        rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
                    }
                }
            }
        }

        /// <summary>
        /// Back moves to whichever visible step precedes this one, so hidden summary steps are
        /// skipped.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToPreviousVisibleStep();
        }

        /// <summary>
        /// One handler serves all three checkboxes, told apart by sender. Each flag and its step's
        /// IsNodeVisible are set together, so navigation only visits steps for selected kinds.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender == IsPreview)
            {
                if (IsPreview.IsChecked == true)
                {
                    rptWizardScreen.IsPreview = true;
                    rptWizardScreen.ReportWizard.Steps[8].IsNodeVisible = true;
                }
                else
                {
                    rptWizardScreen.IsPreview = false;
                    rptWizardScreen.ReportWizard.Steps[8].IsNodeVisible = false;
                }
            }
            if (sender == IsText)
            {
                rptWizardScreen.IsText = IsText.IsChecked == true;
                if (IsText.IsChecked == true)
                {
                    rptWizardScreen.IsText  = true;
                    rptWizardScreen.ReportWizard.Steps[9].IsNodeVisible = true;
                }
                else
                {
                    rptWizardScreen.IsText = false;
                    rptWizardScreen.ReportWizard.Steps[9].IsNodeVisible = false;
                }
            }
            if (sender == IsList)
            {
                if (IsList.IsChecked == true)
                {
                    rptWizardScreen.IsList = true;
                    rptWizardScreen.ReportWizard.Steps[10].IsNodeVisible = true;
                }
                else
                {
                    rptWizardScreen.IsList = false;
                    rptWizardScreen.ReportWizard.Steps[10].IsNodeVisible = false;
                }
            }
            // Re-evaluated after every click so unticking the last box disables Next at once.
            EnableNextButton();
        }

        /// <summary>
        /// Closes the wizard only when the user answers Yes. No leaves everything as it was.
        /// WindowCloseState is set before Close() is called.
        /// </summary>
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
    }
}
