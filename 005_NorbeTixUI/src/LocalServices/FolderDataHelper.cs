using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace NorbeTix.UI.LocalServices
{
	/// <summary>
	/// The data pairs of a folder (its view data), as the caching service holds them. Pairs saved
	/// here replace the cached ones and are remembered as changed until the folder's data is
	/// refreshed.
	/// </summary>
	public static class FolderDataHelper
	{
		private static readonly Dictionary<string, Dictionary<string, DataPair>> changed = new Dictionary<string, Dictionary<string, DataPair>>();

		private static DataPair[] GetPairs(string folderId)
		{
			ICachingService cache = LocalServicesHelper.CachingService;
			if (cache == null || folderId == null)
				return new DataPair[0];
			return cache.GetViewData(folderId) ?? new DataPair[0];
		}

		/// <summary>
		/// The pair with the name in the folder's data, or null.
		/// </summary>
		public static DataPair GetDataElement(string folderId, string name)
		{
			return GetPairs(folderId).FirstOrDefault(p => p != null && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public static IEnumerable<string> GetAllPairNames(string folderId)
		{
			return GetPairs(folderId).Where(p => p != null).Select(p => p.Name).ToArray();
		}

		/// <summary>
		/// Puts the pair in the folder's cached data (replacing one of the same name) and marks
		/// it changed.
		/// </summary>
		public static void SaveDataElement(string folderId, DataPair pair)
		{
			if (pair == null || folderId == null)
				return;
			ICachingService cache = LocalServicesHelper.CachingService;
			if (cache != null)
			{
				List<DataPair> pairs = GetPairs(folderId).Where(p => p != null && !string.Equals(p.Name, pair.Name, StringComparison.OrdinalIgnoreCase)).ToList();
				pairs.Add(pair);
				cache.StoreViewData(folderId, pairs.ToArray());
			}
			lock (changed)
			{
				Dictionary<string, DataPair> folderChanges;
				if (!changed.TryGetValue(folderId, out folderChanges))
					changed[folderId] = folderChanges = new Dictionary<string, DataPair>(StringComparer.OrdinalIgnoreCase);
				folderChanges[pair.Name ?? string.Empty] = pair;
			}
			// The folder's data parts and its Save button follow the change.
			DecisionsFramework.Utilities.Messaging.NotificationBusRepository.GetBus(KnownNotificationBuses.FolderNotificationBus).Send(new DecisionsFramework.ServiceLayer.Services.Folder.FolderDataChangedMessage { FolderId = folderId });
		}

		/// <summary>
		/// Saves the pair even when the folder's data already holds the same value, so it is
		/// sent with the changed data in any case (SaveDataElement does the same: it always
		/// replaces and marks).
		/// </summary>
		public static void SaveDataElementForcibly(string folderId, DataPair pair)
		{
			SaveDataElement(folderId, pair);
		}

		/// <summary>
		/// The pairs saved since the folder's data was last refreshed.
		/// </summary>
		public static DataPair[] GetChangedData(string folderId)
		{
			lock (changed)
			{
				Dictionary<string, DataPair> folderChanges;
				return folderId != null && changed.TryGetValue(folderId, out folderChanges) ? folderChanges.Values.ToArray() : new DataPair[0];
			}
		}

		/// <summary>
		/// Drops the cached data and the changes of the folder, so it is read again.
		/// </summary>
		public static void RefreshData(string folderId)
		{
			if (folderId == null)
				return;
			lock (changed)
				changed.Remove(folderId);
			ICachingService cache = LocalServicesHelper.CachingService;
			if (cache != null)
				cache.RefreshFolderViewData(folderId);
		}
	}
}
