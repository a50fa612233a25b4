using System.Collections.ObjectModel;

namespace Welnotec.Designers.Reports.ReportWizard
{
    /// <summary>
    /// The steps of the report wizard and which of them is current. Moving on marks the step that
    /// is left completed or not, and makes the step moved to the only active one. Steps whose node
    /// is hidden are skipped by the "visible" moves.
    /// </summary>
    public class ReportWizardNavigation
    {
        private int currentIndex = -1;

        public ReportWizardNavigation()
        {
            Steps = new ObservableCollection<ReportWizardStep>();
        }

        public ObservableCollection<ReportWizardStep> Steps { get; private set; }

        public ReportWizardStep CurrentStep
        {
            get { return currentIndex >= 0 && currentIndex < Steps.Count ? Steps[currentIndex] : null; }
        }

        /// <summary>Moves to the step after the current one, visible or not.</summary>
        public ReportWizardStep NavigateNext(bool completeCurrent)
        {
            return MoveTo(currentIndex + 1, completeCurrent);
        }

        /// <summary>Moves to the next step whose node is visible; stays when there is none.</summary>
        public ReportWizardStep NavigateToNextVisibleStep(bool completeCurrent)
        {
            for (int i = currentIndex + 1; i < Steps.Count; i++)
            {
                if (Steps[i].IsNodeVisible)
                    return MoveTo(i, completeCurrent);
            }
            return CurrentStep;
        }

        /// <summary>Moves back to the previous step whose node is visible; stays when there is none.</summary>
        public ReportWizardStep NavigateToPreviousVisibleStep()
        {
            for (int i = currentIndex - 1; i >= 0; i--)
            {
                if (Steps[i].IsNodeVisible)
                    return MoveTo(i, CurrentStep != null && CurrentStep.IsCompleted);
            }
            return CurrentStep;
        }

        /// <summary>Moves to the given step (one of Steps).</summary>
        public ReportWizardStep NavigateTo(ReportWizardStep step, bool completeCurrent)
        {
            int index = Steps.IndexOf(step);
            return index < 0 ? CurrentStep : MoveTo(index, completeCurrent);
        }

        private ReportWizardStep MoveTo(int index, bool completeCurrent)
        {
            if (index < 0 || index >= Steps.Count)
                return CurrentStep;

            ReportWizardStep current = CurrentStep;
            if (current != null)
            {
                current.IsCompleted = completeCurrent;
                current.IsActive = false;
            }

            currentIndex = index;
            Steps[index].IsActive = true;
            return Steps[index];
        }
    }
}
