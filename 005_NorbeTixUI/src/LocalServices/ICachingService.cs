/*
 * Declares a local cache for folder trees, folder view data, view data pairs and folder actions,
 * each looked up by folder id. It also holds raw byte buffers and typed values under free-form
 * keys. Typed values can be stored with or without a keep time span, and can be removed by key;
 * folder view data has its own refresh call, which takes only the folder id.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Runtime.InteropServices.ComTypes;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace NorbeTix.UI.LocalServices
{
    public interface ICachingService
    {
        FolderForTree GetFolder(string folderId);
        void StoreFolder(FolderForTree folder);

        FolderViewData GetFolderViewData(string folderId);
        void StoreFolderViewData(string folderId, FolderViewData folderViewData);
        void RefreshFolderViewData(string folderId);

        DataPair[] GetViewData(string folderId);
        void StoreViewData(string folderId, DataPair[] folderData);

        IEnumerable<BaseActionType> GetFolderActions(string folderId);
        IEnumerable<ActionHeader> GetFolderActionHeaders(string folderId);

        void StoreFolderData(string key, byte[] data);
        byte[] GetFolderData(string key);

        void StoreData<T>(string key, T value);
        void StoreData<T>(string key, T value, TimeSpan keep);
        void RemoveData(string key);
        T GetData<T>(string key);
    }
}
