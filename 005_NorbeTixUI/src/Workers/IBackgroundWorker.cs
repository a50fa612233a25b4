/*
 * Shows progress messages and errors, each as a message with params arguments.
 */
namespace NorbeTix.UI.Workers
{
    public interface IBackgroundWorker
    {
        void ShowMessage(string message, params object[] args);
        void ShowError(string message, params object[] args);
    }
}
