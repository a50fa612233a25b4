/*
 * A worker that can also show a UI element, interactive or not and optionally without its title
 * and details, and hide it again.
 */
using System.Windows;

namespace NorbeTix.UI.Workers
{
    public interface IInteractiveBackgroundWorker : IBackgroundWorker
    {
        void ShowControl(UIElement element, bool interactive);
        void ShowControl(UIElement element, bool interactive, bool hideTitleAndDetails);
        void HideInteractiveControl();
    }
}
