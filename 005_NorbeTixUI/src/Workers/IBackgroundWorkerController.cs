/*
 * Starts an action with a worker and signals its end through either Completed or Crashed.
 */
using System;

namespace NorbeTix.UI.Workers
{
    public interface IBackgroundWorkerController
    {
        void Start(Action<IBackgroundWorker> worker);
        event EventHandler Completed;
        event EventHandler<BackgroundWorkerCrashedArgs> Crashed;
    }
}
