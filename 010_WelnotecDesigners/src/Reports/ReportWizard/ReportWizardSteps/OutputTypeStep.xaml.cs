/*
 * Lets the user pick one or more report output types (grid, chart, matrix, text) with four
 * checkboxes. Each checkbox click copies its state into the flags on the shared ReportWizardScreen
 * and shows or hides the matching wizard step nodes (3 and 4 for grid, 5 for chart, 6 for matrix,
 * 7 for text). Next is enabled as long as any box is checked. On Next, the code builds the UI for
 * the first selected type's step and moves the wizard there. Chart is tied to grid: checking chart
 * turns grid on, and unchecking grid turns chart off.
 */
using NorbeTix.UI.Dialogs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    public partial class OutputTypeStep : UserControl
    {
        /// <summary>
        /// Shared wizard screen. Its output-type flags outlast this control, so choices survive
        /// when the step is rebuilt.
        /// </summary>
        private ReportWizardScreen rptWizardScreen;

        public OutputTypeStep()
        {

        }

        /// <summary>
        /// Restores the checkboxes from the screen's flags so that returning to this step shows the
        /// earlier choices, then places this control in the screen's LayoutRoot.
        /// </summary>
        public OutputTypeStep(ReportWizardScreen rptWizardScreen)
        {
            this.InitializeComponent();
            this.rptWizardScreen = rptWizardScreen;
            IsGrid.IsChecked = this.rptWizardScreen.IsGrid;
            IsMatrix.IsChecked = this.rptWizardScreen.IsMatrix;
            IsTextType.IsChecked = this.rptWizardScreen.IsTextType;
            IsChart.IsChecked = this.rptWizardScreen.IsChart;
            // Has to run after the checkboxes are restored, because it reads their IsChecked
            // values.
            EnableNextButton();
            (this.rptWizardScreen.LayoutRoot).Child = (UserControl)this;
        }

        /// <summary>
        /// Disables Next only when all four boxes hold a definite false. A null (indeterminate)
        /// IsChecked on any box leaves Next enabled.
        /// </summary>
        private void EnableNextButton()
        {
            if (IsTextType.IsChecked.HasValue && !(IsTextType.IsChecked.Value) && IsGrid.IsChecked.HasValue && !(IsGrid.IsChecked.Value) && IsChart.IsChecked.HasValue && !(IsChart.IsChecked.Value) && IsMatrix.IsChecked.HasValue && !(IsMatrix.IsChecked.Value))
            {
                btnNext.IsEnabled = false;
            }
            else
            {
                btnNext.IsEnabled = true;
            }
        }

        /// <summary>
        /// Reads the screen flags rather than the checkboxes. CheckBox_Click keeps the two in sync.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (rptWizardScreen.IsGrid == true && rptWizardScreen.IsTextType == false && rptWizardScreen.IsMatrix == false && rptWizardScreen.IsChart == false)
            {
                // The step's UI is built fresh on every Next, so it reflects the current screen
                // state. The order matters: assign UI, make that step current, then let
                // NavigateToNextVisibleStep(true) choose the step that actually becomes current.
                rptWizardScreen.ReportWizard.Steps[3].UI = new Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps.GridStep(this.rptWizardScreen);
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[3];
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else if (rptWizardScreen.IsChart == true && rptWizardScreen.IsGrid == false && rptWizardScreen.IsTextType == false && rptWizardScreen.IsMatrix == false)
            {
                rptWizardScreen.ReportWizard.Steps[5].UI = new Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps.ChartStep(this.rptWizardScreen);
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[5];
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else if (rptWizardScreen.IsMatrix == true && rptWizardScreen.IsChart == false && rptWizardScreen.IsGrid == false && rptWizardScreen.IsTextType == false)
            {
                rptWizardScreen.ReportWizard.Steps[6].UI = new Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps.MatrixStep(this.rptWizardScreen);
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[6];
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else if (rptWizardScreen.IsTextType == true && rptWizardScreen.IsGrid == false && rptWizardScreen.IsTextType == false && rptWizardScreen.IsMatrix == false)
            {
                rptWizardScreen.ReportWizard.Steps[7].UI = new TextOutputTypeStep(this.rptWizardScreen);
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[7];
                rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
            }
            else
            {
                // Handles mixed selections. Each later check also requires the earlier flags to be
                // false, so at most one step is built and navigated to. Grid wins, then chart,
                // then matrix, then text. For example, if chart is checked, IsGrid is also true;
                // the chart-only branch fails, and this block sends the user to GridStep at step
                // 3.
                if (rptWizardScreen.IsGrid == true)
                {
                    rptWizardScreen.ReportWizard.Steps[3].UI = new Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps.GridStep(this.rptWizardScreen);
                    rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[3];
                    rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
                }
                if (rptWizardScreen.IsChart == true)
                {
                    // Skipped when grid was already handled above, so navigation doesn't run
                    // twice.
                    if (rptWizardScreen.IsGrid == false)
                    {
                        rptWizardScreen.ReportWizard.Steps[5].UI = new Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps.ChartStep(this.rptWizardScreen);
                        rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[5];
                        rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
                    }
                }
                if (rptWizardScreen.IsMatrix == true)
                {
                    if (rptWizardScreen.IsGrid == false && rptWizardScreen.IsChart == false)
                    {
                        rptWizardScreen.ReportWizard.Steps[6].UI = new Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps.MatrixStep(this.rptWizardScreen);
                        rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[6];
                        rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
                    }
                }
                if (rptWizardScreen.IsTextType == true)
                {
                    if (rptWizardScreen.IsGrid == false && rptWizardScreen.IsChart == false && rptWizardScreen.IsMatrix == false)
                    {
                        rptWizardScreen.ReportWizard.Steps[7].UI = new TextOutputTypeStep(this.rptWizardScreen);
                        rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.Steps[7];
                        rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);
                    }
                }
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            rptWizardScreen.CurrentStep = rptWizardScreen.ReportWizard.NavigateToPreviousVisibleStep();
        }

        /// <summary>
        /// The sender is compared to each checkbox in turn, so one handler serves all four boxes.
        /// It updates the flag and the step-node visibility, then rechecks Next.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender == IsGrid)
            {
                if (IsGrid.IsChecked.HasValue && IsGrid.IsChecked.Value)
                {
                    rptWizardScreen.IsGrid = true;
                    // Grid owns two wizard nodes, 3 and 4, so both are toggled together.
                    rptWizardScreen.ReportWizard.Steps[3].IsNodeVisible = true;
                    rptWizardScreen.ReportWizard.Steps[4].IsNodeVisible = true;
                }
                else
                {
                    // Unchecking grid also clears chart, its flag and node 5, because a checked
                    // chart always forces grid on.
                    if (IsChart.IsChecked.HasValue && IsChart.IsChecked.Value)
                    {
                        rptWizardScreen.IsChart = false;
                        IsChart.IsChecked = false;
                        rptWizardScreen.ReportWizard.Steps[5].IsNodeVisible = false;
                    }
                    rptWizardScreen.IsGrid = false;
                    rptWizardScreen.ReportWizard.Steps[3].IsNodeVisible = false;
                    rptWizardScreen.ReportWizard.Steps[4].IsNodeVisible = false;
                }
            }
            if (sender == IsChart)
            {
                if (IsChart.IsChecked.HasValue && IsChart.IsChecked.Value)
                {
                    rptWizardScreen.IsChart = true;
                    // Checking chart forces grid on, in both the flag and the checkbox, and makes
                    // grid's nodes 3 and 4 visible along with chart's node 5.
                    rptWizardScreen.IsGrid = true;
                    IsGrid.IsChecked = true;
                    rptWizardScreen.ReportWizard.Steps[3].IsNodeVisible = true;
                    rptWizardScreen.ReportWizard.Steps[4].IsNodeVisible = true;
                    rptWizardScreen.ReportWizard.Steps[5].IsNodeVisible = true;
                }
                else
                {
                    // Unchecking chart leaves grid as it is.
                    rptWizardScreen.IsChart = false;
                    rptWizardScreen.ReportWizard.Steps[5].IsNodeVisible = false;
                }
            }
            if (sender == IsMatrix)
            {
                if (IsMatrix.IsChecked.HasValue && IsMatrix.IsChecked.Value)
                {
                    rptWizardScreen.IsMatrix = true;
                    rptWizardScreen.ReportWizard.Steps[6].IsNodeVisible = true;
                }
                else
                {
                    rptWizardScreen.IsMatrix = false;
                    rptWizardScreen.ReportWizard.Steps[6].IsNodeVisible = false;
                }
            }
            if (sender == IsTextType)
            {
                if (IsTextType.IsChecked.HasValue && IsTextType.IsChecked.Value)
                {
                    rptWizardScreen.IsTextType = true;
                    rptWizardScreen.ReportWizard.Steps[7].IsNodeVisible = true;
                }
                else
                {
                    rptWizardScreen.IsTextType = false;
                    rptWizardScreen.ReportWizard.Steps[7].IsNodeVisible = false;
                }
            }
            // Runs after every click, so Next tracks the current combination.
            EnableNextButton();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation. Only a Yes answer sets WindowCloseState and then closes the
            // screen.
            MessageDialog.Show("ReportWizard Cancellation", "Are you sure you want to cancel the ReportWizard", MessageDialogButton.YesNo, MessageDialogIcon.Question, (messageDialog, eArgs) =>
            {
                if (eArgs.MessageDialogResult == MessageDialogButton.Yes)
                {
                    rptWizardScreen.WindowCloseState = true;
                    rptWizardScreen.Close();
                }
            });
        }
    }
}
