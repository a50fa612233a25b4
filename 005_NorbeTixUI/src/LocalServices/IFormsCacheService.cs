using System.IO.IsolatedStorage;
using NorbeTix.UI.Workers;
using DecisionsFramework.ServiceLayer;

namespace NorbeTix.UI.LocalServices
{
    /// <summary>
    /// Loads form bytes, possibly from local cache.
    /// </summary>
    public interface IFormsCacheService
    {
        /// <summary>
        /// The worker carries status messages while data loads.
        /// </summary>
        byte[] LoadFormData(string elementId, IBackgroundWorker worker);
        /// <summary>
        /// The form data of the version with the time stamp given.
        /// </summary>
        byte[] LoadFormDataFromCache(string elementId, long? timeStamp, IBackgroundWorker worker);
    }
}
