using System;
using System.Threading;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.LocalServices;
using Welnotec.Host.LocalServices;
using Xunit;

// Mono 6.8 at times crashes (SIGSEGV) when test classes load the client's types on parallel threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welnotec.Host.Tests
{
    /// <summary>
    /// The portal's generic cache (designer thumbnails are kept there): values live for their keep
    /// time since the last read, a null value removes the key, and a value of another type is an
    /// error, not a miss.
    /// </summary>
    public class CachingServiceTests
    {
        private readonly ICachingService cache = CachingService.Instance;

        [Fact]
        public void StoredValueIsReadBackUntilRemovedByNull()
        {
            byte[] thumb = { 1, 2, 3 };
            cache.StoreData("thumb-1", thumb);
            Assert.Same(thumb, cache.GetData<byte[]>("thumb-1"));

            cache.StoreData<byte[]>("thumb-1", null);
            Assert.Null(cache.GetData<byte[]>("thumb-1"));
        }

        [Fact]
        public void ExpiredValueIsPurgedAndWrongTypeThrows()
        {
            cache.StoreData("short", "value", TimeSpan.FromMilliseconds(1));
            Thread.Sleep(20);
            Assert.Null(cache.GetData<string>("short"));

            cache.StoreData("typed", "text");
            Assert.Throws<InvalidOperationException>(() => cache.GetData<byte[]>("typed"));
            Assert.Throws<ArgumentNullException>(() => cache.GetData<string>(" "));
        }

        /// <summary>Refresh stores the reloaded folder data with a notification: the views showing the folder hear of it.</summary>
        [Fact]
        public void FolderDataStoredByRefreshNotifiesTheFolderBus()
        {
            string heard = null;
            NotificationBusRepository.GetBus(KnownNotificationBuses.FolderNotificationBus).AddListener<FolderChangedMessage>(m => heard = m.FolderId, MessageThreadOption.ImmediateMessageThread);
            CachingService.Instance.StoreFolderViewData("folder-1", new FolderViewData { Pages = new ViewPageData[0] }, true);
            Assert.Equal("folder-1", heard);
        }

        /// <summary>Folder data the server sends without pages is stored all the same.</summary>
        [Fact]
        public void FolderDataWithoutPagesIsStored()
        {
            CachingService.Instance.StoreFolderViewData("folder-2", new FolderViewData());
            Assert.NotNull(CachingService.Instance.GetCachedFolderViewDataWithoutRefresh("folder-2"));
        }
    }
}
