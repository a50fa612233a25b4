using System.IO.IsolatedStorage;
using NorbeTix.UI.Workers;
using DecisionsFramework.ServiceLayer;

namespace NorbeTix.UI.LocalServices
{
    /// <summary>
    /// Keeps page data on the client by element id.
    /// </summary>
    public interface ILocalPagesService
    {
        void StoreLocalPage(string elementId, byte[] buffer);
        /// <summary>
        /// Loading may fall back to slower work that is reported through the worker.
        /// </summary>
        byte[] LoadPage(string elementId, IBackgroundWorker worker);
        /// <summary>
        /// The page from the local copy; on a miss it is loaded with the time stamp given.
        /// </summary>
        byte[] LoadPageFromCache(string elementId, long? timeStamp, IBackgroundWorker worker);
        void RemoveLocalPage(string elementId);
    }
}
