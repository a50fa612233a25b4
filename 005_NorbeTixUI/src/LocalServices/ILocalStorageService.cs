/*
 * Extends the framework's local storage contract with file-level access to isolated storage. It
 * loads and stores byte buffers or streams by name, opens file streams, checks whether a file
 * exists and reads its info, and reports quota, used size and free space. Store calls return a
 * bool reporting the result, and some calls take a mapping flag.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Utilities;

namespace NorbeTix.UI.LocalServices
{
    public interface ILocalStorageService : ILocalStorage
    {
        byte[] Load(string name);
        bool FileExists(string fileName);
        IsolatedStorageFileStream OpenFile(string fileName);
        IsolatedStorageFileStream OpenFile(string name, bool useMapping);
        IsolatedFileInfo GetFileInfo(string fileName);
        bool Store(string name, byte[] buffer);
        bool Store(string name, byte[] buffer, bool mapFile);
        bool Store(string name, Stream stream, bool mapFile);
        void RemoveMappedFile(string name);
        string GetResourceMappedFile(string name);
        bool IsStorageAvailable { get; }
        long AvailableFreeSpace { get; }
        long Quota { get; }
        long UsedSize { get; }

    }
}
