using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;

using NorbeTix.UI.LocalServices;
using System.Runtime.CompilerServices;

using DecisionsFramework.SL;

namespace Welnotec.Host.LocalServices
{
    /// <summary>
    /// Provides access to an Isolated Storage.
    /// Isolated Storage are isolated by Application and by User.
    /// </summary>
    public class LocalStorageService : ILocalStorageService, ILocalStorage, IApplicationService
    {
        /// <summary>
        /// The mapping file holds alias-to-number pairs; it is never itself mapped, so its name
        /// cannot clash with a generated one.
        /// </summary>
        const string MappingFileName = "mapping.bin";
        /// <summary>
        /// Mapped files are named by their id padded to eight digits, e.g. id 42 becomes
        /// "00000042".
        /// </summary>
        const string FileNameStringFormat = "00000000";

        internal class MappingInfo
        {
            internal string Name { get; set; }
            internal int Id { get; set; }
        }

        /// <summary>
        /// Alias name to generated file id; kept in memory and saved only at StopService.
        /// </summary>
        Dictionary<string, int> mappedFiles;

        private static readonly System.Lazy<LocalStorageService> instance =
            new System.Lazy<LocalStorageService>(() => new LocalStorageService());

        private LocalStorageService ( )
        {
            mappedFiles = new Dictionary<string, int>();
        }

        public static LocalStorageService Instance
        {
            get { return instance.Value; }
        }

        #region ILocalStorageService

        /// <summary>
        /// Load file from the storage.
        /// </summary>
        /// <param name="name">Short real or alias name of the file to be loaded.</param>
        /// <param name="stream">Stream that receives the file's contents.</param>
        /// <returns>True if the file was loaded, otherwise false.</returns>
        public bool Load (string name, Stream stream)
        {
            if (!IsStorageAvailable ||
                string.IsNullOrEmpty(name) ||
                stream == null)
                return false;

            // Only mapped aliases can be loaded here; physical names are not accepted.
            if (!mappedFiles.ContainsKey(name))
                return false;

            string realName = mappedFiles[name].ToString(FileNameStringFormat);
            // A mapping whose file has gone is dropped so later calls see it as unknown.
            if (!storage.FileExists(realName))
            {
                mappedFiles.Remove(name);
                return false;
            }

            bool result = true;
            try
            {
                if (storage.FileExists(realName))
                {
                    using (var handle = storage.OpenFile(realName, FileMode.Open, FileAccess.Read))
                        handle.CopyTo(stream);

                    // Rewinds a seekable target so the caller can read what was just copied.
                    if (stream.CanSeek)
                        stream.Seek(0, SeekOrigin.Begin);
                }
            }
            catch (IsolatedStorageException)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Load file from the storage.
        /// </summary>
        /// <param name="name">Short real or alias name of the file to be loaded.</param>
        /// <returns>File's contents represented in byte array.</returns>
        /// <remarks>IF file isn't exists, returns null.</remarks>
        public byte[] Load (string name)
        {
            if (!IsStorageAvailable ||
                string.IsNullOrEmpty(name))
                return null;

            if (!mappedFiles.ContainsKey(name))
                return null;

            string realName = mappedFiles[name].ToString(FileNameStringFormat);
            if (!storage.FileExists(realName))
            {
                mappedFiles.Remove(name);
                return null;
            }

            byte[] buffer = null;
            try
            {
                using (var handle = storage.OpenFile(realName, FileMode.Open, FileAccess.Read))
                {
                    buffer = new byte[handle.Length];
                    // Reads the whole file in one call using its current length.
                    handle.Read(buffer, 0, buffer.Length);
                }
            }
            catch (IsolatedStorageException)
            {
                buffer = null;
            }

            return buffer;
        }

        public bool FileExists (string fileName)
        {
            bool result = false;
            try
            {
                result = IsStorageAvailable &&
                    !string.IsNullOrWhiteSpace(fileName) &&
                    storage.FileExists(fileName);
            }
            catch (IsolatedStorageException) { }
            catch (ObjectDisposedException) { }

            return result;
        }
        public IsolatedStorageFileStream OpenFile (string fileName)
        {
            IsolatedStorageFileStream fs = null;
            try
            {
                if (IsStorageAvailable && storage.FileExists(fileName))
                    fs = storage.OpenFile(fileName, FileMode.Open);
            }
            catch (IsolatedStorageException)
            {
                fs = null;
            }

            return fs;
        }
        public IsolatedFileInfo GetFileInfo (string fileName)
        {
            IsolatedFileInfo info = null;
            try
            {
                // Accepts either an alias or a physical name; an alias is turned into its
                // generated file name first.
                if (mappedFiles != null && mappedFiles.ContainsKey(fileName))
                    fileName = mappedFiles[fileName].ToString(FileNameStringFormat);

                if (IsStorageAvailable && storage.FileExists(fileName))
                {
                    using ( var fs = storage.OpenFile(fileName, FileMode.Open))
                    {
                        info = new IsolatedFileInfo(fileName, fs.Length, storage.GetLastWriteTime(fileName));
                    }
                }
            }
            catch ( IsolatedStorageException )
            {
                info = null;
            }

            return info;
        }
        public IsolatedStorageFileStream OpenFile (string name, bool useMapping)
        {
            if (!IsStorageAvailable || string.IsNullOrEmpty(name))
                return null;

            // If file/blob is mapped to file - use mapped file name.
            if (useMapping && !mappedFiles.ContainsKey(name))
                return null;

            // With mapping the alias must already exist; without it the name is used as the
            // physical file name.
            string realName = useMapping ? mappedFiles[name].ToString(FileNameStringFormat) : name;
            return OpenFile(realName);
        }

        /// <summary>
        /// Store a bytes to the storage with file mapping.
        /// </summary>
        /// <param name="name">String name/value of the file to be accessed later. Name is mapped to automatically generated file name of lenght 8.
        /// Should a file does not exists when Load is called, null will be returned.</param>
        /// <param name="buffer">Bytes of the file to be stored.</param>
        /// <param name="reclaimStorageSpace">If set to true, the service will reclaim a storage space by clearing all already mapped files if necessary.
        /// If set to false, the service will refuse to store a file when ther is not enough storage space.</param>
        /// <returns>True is save was successful, otherwise false.</returns>
        public bool Store (string name, byte[] buffer, bool reclaimStorageSpace = false)
        {
            return Store(name, buffer, true, reclaimStorageSpace);
        }
        // The service's contract has the forms without reclaimStorageSpace; through it, storage space is not reclaimed.
        bool ILocalStorageService.Store(string name, byte[] buffer) { return Store(name, buffer, reclaimStorageSpace: false); }
        bool ILocalStorageService.Store(string name, byte[] buffer, bool mapFile) { return Store(name, buffer, mapFile, false); }

        /// <summary>
        /// Store a bytes to the storage.
        /// </summary>
        /// <param name="name">Real or alias string name/value of the file to be accessed later. Should a file does not exists when Load is called, null will be returned.</param>
        /// <param name="buffer">Bytes of the file to be stored.</param>
        /// <param name="mapFile">If set to true, the service will map the specified file name to an automatically generated file name of length 8. 
        /// Otherwise <paramref name="name"/> will be used as physical file name.</param>
        /// <param name="reclaimStorageSpace">If set to true, the service will reclaim a storage space by clearing all already mapped files if necessary.
        /// If set to false, the service will refuse to store a file when ther is not enough storage space.</param>
        /// <returns>True is save was successful, otherwise false.</returns>
        public bool Store (string name, byte[] buffer, bool mapFile, bool reclaimStorageSpace = false)
        {
            if (!IsStorageAvailable ||
                string.IsNullOrEmpty(name) ||
                buffer == null)
                return false;

            // Map the file name.
            if (mapFile && !mappedFiles.ContainsKey(name))
                mappedFiles[name] = GenerateFileId(mappedFiles.Values);

            string realFileName = mapFile ? mappedFiles[name].ToString(FileNameStringFormat) : name;

            bool result = false;
            try
            {
                long estimatedSize = buffer.Length;
                IsolatedStorageFileStream fmhandle = null;
                // An existing file is opened without truncating it, so its old contents stay until
                // the new bytes are written.
                if (storage.FileExists(realFileName))
                {
                    fmhandle = storage.OpenFile(realFileName, FileMode.Open, FileAccess.Write);
                    // When the old file is larger, the estimate becomes the size difference
                    // instead of the buffer length.
                    if (fmhandle.Length > estimatedSize)
                    {
                        estimatedSize = fmhandle.Length - estimatedSize;
                    }
                }

                // Reclaim a storage space if it is requested.
                if (AvailableFreeSpace < estimatedSize)
                {
                    if (reclaimStorageSpace)
                    {
                        // Other mapped files are deleted in dictionary order until enough space is
                        // free; the file being stored is never removed.
                        foreach (var item in mappedFiles.Keys.ToArray())
                        {
                            if (item != name)
                            {
                                RemoveMappedFile(item);

                                if (AvailableFreeSpace >= estimatedSize)
                                    break;
                            }
                        }
                    }
                }


                if ( fmhandle == null )
                {
                    fmhandle = storage.CreateFile(realFileName);
                }

                // Make sure there is enough space for a file to be saved.
                if (fmhandle != null)
                {
                    using (fmhandle)
                    {
                        // Writes only with a positive estimate and enough free space; otherwise
                        // a new file is left created but empty, an existing one keeps its old
                        // contents, and false is returned.
                        if (estimatedSize > 0 && AvailableFreeSpace >= estimatedSize)
                        {
                            fmhandle.SetLength(0);
                            fmhandle.Write(buffer, 0, buffer.Length);
                            result = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        public bool Store (string name, Stream stream, bool mapFile)
        {
            if (!IsStorageAvailable ||
                string.IsNullOrEmpty(name) ||
                stream == null)
                return false;

            // Space is checked before mapping, so a refused stream store adds no alias.
            long estimatedSize = stream.Length;
            // Make sure there is enough space for a file to be saved.
            if (AvailableFreeSpace < estimatedSize)
                return false;

            // Map the file name.
            if (mapFile && !mappedFiles.ContainsKey(name))
                mappedFiles[name] = GenerateFileId(mappedFiles.Values);

            string realFileName = mapFile ? mappedFiles[name].ToString(FileNameStringFormat) : name;

            bool result = true;
            try
            {
                var fmhandle = storage.FileExists(realFileName) ?
                     storage.OpenFile(realFileName, FileMode.Truncate, FileAccess.Write) : storage.CreateFile(realFileName);
                {
                    using (fmhandle)
                    {
                        stream.CopyTo(fmhandle);
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Remove an already mapped file from the storage.
        /// </summary>
        /// <param name="name">A name of the file to be removed.</param>
        public void RemoveMappedFile (string name)
        {
            if (!IsStorageAvailable || string.IsNullOrEmpty(name))
                return;

            // Unknown file name.
            if (!mappedFiles.ContainsKey(name))
                return;

            string realFileName = mappedFiles[name].ToString(FileNameStringFormat);

            // The alias is removed only after the delete succeeds; on an exception both file and
            // mapping stay.
            try
            {
                // Delete the file from the storage.
                if (storage.FileExists(realFileName))
                    storage.DeleteFile(realFileName);

                // Remove the file from the dictionary.
                mappedFiles.Remove(name);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Get generated file name for the specified name.
        /// </summary>
        /// <param name="name">Application's specified file name.</param>
        /// <returns>Generated file name of the file stored on the storage.</returns>
        public string GetResourceMappedFile (string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            if (!mappedFiles.ContainsKey(name))
                return null;

            return mappedFiles[name].ToString(FileNameStringFormat);
        }

        public bool IsStorageAvailable
        {
            get
            {
                // Storage is off whenever the application disables isolated storage, even if a
                // store was opened.
                if (((Welnotec.Core.SilverApplication)Application.Current).UseIsolatedStorage == false)
                    return false;

                return storage != null ? true : false;
            }
        }

        public long AvailableFreeSpace
        {
            get
            {
                if (!IsStorageAvailable)
                    return 0;

                long result = 0;
                try
                {
                    result = storage.AvailableFreeSpace;
                }
                catch (IsolatedStorageException)
                {
                    result = 0;
                }

                return result;
            }
        }
        public long Quota
        {
            get
            {
                if (!IsStorageAvailable)
                    return 0;

                long result = 0;
                try
                {
                    result = storage.Quota;
                }
                catch (IsolatedStorageException)
                {
                    result = 0;
                }

                return result;
            }
        }
        public long UsedSize
        {
            get
            {
                if (!IsStorageAvailable)
                    return 0;

                long result = 0;
                try
                {
                    result = storage.UsedSize;
                }
                catch (IsolatedStorageException)
                {
                    result = 0;
                }

                return result;
            }
        }

        #endregion

        #region IApplicationService

        public void StartService ( System.Windows.ApplicationServiceContext context )
        {
            // If isolated storage is disabled or cannot be opened, storage stays null and every
            // operation reports unavailable.
            if (IsolatedStorageFile.IsEnabled)
            {
                try
                {
                    // The user's store for this client (Silverlight's per-application store; on WPF
                    // that call needs a ClickOnce identity, so the assembly's store is taken).
                    storage = IsolatedStorageFile.GetUserStoreForAssembly();
                }
                catch (IsolatedStorageException)
                {
                    Debug.WriteLine("LocalStorageService notification: " +
                        "Isolated Storage is not available.");
                    storage = null;
                }
            }

            // Mappings are loaded after the store is opened because they are read from it.
            LoadMappings();
        }

        public void StopService ( )
        {
            // Mappings are saved before the store is disposed, since writing needs it open.
            SaveMappings();

            if (storage != null)
            {
                storage.Dispose();
                storage = null;
            }
        }
        #endregion

        #region Private

        IsolatedStorageFile storage;

        void LoadMappings ()
        {
            mappedFiles.Clear();
            if (storage == null)
                return;

            try
            {
                if (storage.FileExists(MappingFileName))
                {
                    using (var reader = new BinaryReader(
                        storage.OpenFile(MappingFileName, FileMode.Open, FileAccess.ReadWrite)))
                    {
                        // Read file mappings.
                        var count = reader.ReadUInt32();
                        for (uint i = 0; i < count; i++)
                        {
                            // Add throws on a duplicate key; that, like a truncated file, ends
                            // the load with the mappings read so far.
                            mappedFiles.Add(reader.ReadString(), reader.ReadInt32());
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        void SaveMappings ()
        {
            if (storage == null)
                return;

            try
            {
                Stream fhandle = null;
                if (storage.FileExists(MappingFileName)) 
                        fhandle = storage.OpenFile(MappingFileName, FileMode.Truncate, FileAccess.Write);
                else
                        fhandle = storage.CreateFile (MappingFileName);


                if (fhandle != null)
                {
                    using (fhandle)
                    {
                        using (var writer = new BinaryWriter(fhandle))
                        {
                            // Write number of file names mapping.
                            writer.Write((uint)mappedFiles.Count);

                            foreach (var item in mappedFiles)
                            {
                                writer.Write(item.Key);
                                writer.Write(item.Value);
                            }
                        }
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
        }

        #endregion

        /// <summary>
        /// Returns one past the end of the first run of consecutive ids starting from 0, filling
        /// the lowest gap. Example: {1,2,5} gives 3; {} gives 1; {1,2} gives 3.
        /// </summary>
        [MethodImpl ( MethodImplOptions.Synchronized )]
        static int GenerateFileId( IEnumerable<int> mappings )
        {
            int fileName = 0;
            if (mappings != null)
            {
                var unionmappings = mappings.Union(new int[] { fileName }).OrderBy(i => i);
                fileName = unionmappings.LastOrDefault();
                var pairs = unionmappings.Zip(unionmappings.Skip(1), (first, second) => Tuple.Create(first, second));
                var nearestRange = (from t in pairs where t.Item1 + 1 != t.Item2 select t).FirstOrDefault();
                if (nearestRange != null) { fileName = nearestRange.Item1; }
            }
            return fileName + 1;
        }
    }
}
