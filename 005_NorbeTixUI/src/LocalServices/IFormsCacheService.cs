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
    }
}
