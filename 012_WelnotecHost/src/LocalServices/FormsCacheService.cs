/*
 * Loads form data through a read-through cache: the caching service is checked under the element
 * id, and on a miss the data is loaded through PreviewSurface and stored for the next caller.
 */
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Workers;
using Welnotec.Designers.Forms;

namespace Welnotec.Host.LocalServices
{
	public class FormsCacheService : IFormsCacheService
	{
		internal FormsCacheService() { }

		public byte[] LoadFormData(string elementId, IBackgroundWorker worker)
		{
			byte[] data = LocalServicesHelper.CachingService.GetFolderData(elementId);
			
			// A null cache entry counts as a miss, so the form is loaded with the caller's worker
			// and then stored.
			if (data == null)
			{
				data = PreviewSurface.LoadFormDataById(worker, elementId);
				LocalServicesHelper.CachingService.StoreFolderData(elementId, data);
			}
			
			return data;
		}

		/// <summary>
		/// Goes straight to PreviewSurface with the given timestamp; there is no cache lookup or
		/// store in this method.
		/// </summary>
		public byte[] LoadFormDataFromCache(string elementId, long? timeStamp, IBackgroundWorker worker)
		{
			return PreviewSurface.LoadFormDataById(worker, elementId, timeStamp);
		}

		internal static FormsCacheService Instance = new FormsCacheService();
	}
}
