/*
 * Outcomes of the flow input dialog: save and run, run, or cancel.
 */
namespace Welnotec.Designers.Flows
{
    public enum EditFlowInputDialogResult
    {
        SaveAndRun,
        Run,
        Cancel
    }
}
