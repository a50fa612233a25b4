/*
 * A unit of work that runs with a worker for reporting messages and errors.
 */
using DecisionsFramework.ServiceLayer.Utilities;

namespace NorbeTix.UI.Workers
{
    public interface IBackgroundWorkItem
    {
        void Run(IBackgroundWorker worker);
    }
}
