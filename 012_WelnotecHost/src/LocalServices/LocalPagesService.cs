/*
 * Stores, loads and removes per-user custom page data through one shared instance. Store and
 * remove run on a background thread started by SilverDispatcher.StartSafeThread. There each saves
 * or deletes the page through the config service, refreshes cached view data for the current
 * folder, then sends the element id on the folder notification bus. Both load methods read the
 * folder-data cache first. On a miss they load form data through PreviewSurface and put the result
 * in the cache, so later loads of the same id come from the cache.
 */
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Workers;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Designers.Forms;

namespace Welnotec.Host.LocalServices
{
    public sealed class LocalPagesService : ILocalPagesService
    {
        private LocalPagesService ()
        {
        }

        public static readonly LocalPagesService Instance = new LocalPagesService();

        /// <summary>
        /// Returns before the save completes; the refresh and the notification run only after the
        /// store call in the worker returns.
        /// </summary>
        public void StoreLocalPage (string elementId, byte[] buffer)
        {
            SilverDispatcher.StartSafeThread(() =>
            {
                SilverServices.ConfigSerivce.StoreUserCustomPage(SilverServices.Context, elementId, buffer);

                CachingService.Instance.RefreshFolderViewData(NavigationService.Instance.CurrentFolderId);

                NotificationBusRepository.GetBus(KnownNotificationBuses.FolderNotificationBus).Send(elementId);
            });
        }
        /// <summary>
        /// Same path as LoadPageFromCache, but a cache miss loads the form with no timestamp.
        /// </summary>
        public byte[] LoadPage (string elementId, IBackgroundWorker worker)
        {
            byte[] buffer = null;
            buffer = LocalServicesHelper.CachingService.GetFolderData(elementId);
            if (buffer == null)
            {
                buffer = PreviewSurface.LoadFormDataById(worker, elementId, null);
                LocalServicesHelper.CachingService.StoreFolderData(elementId, buffer);
            }

            return buffer;
        }
        /// <summary>
        /// A cache hit ignores timeStamp; it is passed on only when the page has to be loaded.
        /// </summary>
        public byte[] LoadPageFromCache (string elementId, long? timeStamp, IBackgroundWorker worker)
        {
            byte[] buffer = null;
            buffer = LocalServicesHelper.CachingService.GetFolderData(elementId);
            if (buffer == null)
            {
                buffer = PreviewSurface.LoadFormDataById(worker, elementId, timeStamp);
                LocalServicesHelper.CachingService.StoreFolderData(elementId, buffer);
            }

            return buffer;
        }

        public void RemoveLocalPage (string elementId)
        {
            SilverDispatcher.StartSafeThread(() =>
            {
                SilverServices.ConfigSerivce.RemoveUserCustomPage(SilverServices.Context, elementId);

                CachingService.Instance.RefreshFolderViewData(NavigationService.Instance.CurrentFolderId);

                NotificationBusRepository.GetBus(KnownNotificationBuses.FolderNotificationBus).Send(elementId);
            });
        }
    }
}
