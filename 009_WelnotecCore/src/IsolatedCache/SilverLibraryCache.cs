/*
 * Fetches, loads and caches the client's extra libraries. A caller gets the server's list with
 * GetDllFiles and can compare it with the stored cache record through CheckChangedLibraries. It
 * then passes the list to LoadLibraries, which first tries the application package for each entry
 * and otherwise downloads the file with GetDll. Downloaded .dll files are loaded as assemblies,
 * other files go to the known-type helper, and each download is written to local storage. The one
 * shared instance holds the cache record bytes, and loaded assemblies collect in one static list;
 * the package lookups and network calls block the calling thread on an AutoResetEvent until their
 * callback runs.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Resources;
using System.Xml.Linq;
using System.Xml.Serialization;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Workers;

#endregion

namespace Welnotec.Core.IsolatedCache {
    public sealed class SilverLibraryCache
    {
        private const string CacheInfoFileName = "cache.bin";
        /// <summary>
        /// Built by the static constructor; the constructor is private, so Instance is the only way
        /// to reach it.
        /// </summary>
        private static readonly SilverLibraryCache cache;
        /// <summary>
        /// Shared by all callers; LoadAssembly appends to it inside the synchronization context
        /// callback, and LoadedAssemblies hands out this same list typed as an enumerable.
        /// </summary>
        private static readonly List<Assembly> loadedAssemblies;
        /// <summary>
        /// Serialized cache record: a UInt32 entry count followed by that many CachedLibraryInfo
        /// records, as CheckChangedLibraries reads it; LoadLibraries writes these bytes to
        /// cache.bin.
        /// </summary>
        private byte[] cachedLibrariesInfo;
        private ApplicationManifestInfo applicationManifest;

        static SilverLibraryCache() {
            cache = new SilverLibraryCache();
            loadedAssemblies = new List<Assembly>();
        }

        private SilverLibraryCache()
        {
            // Read once, when the single instance is created.
            applicationManifest = LocalServicesHelper.ApplicationManifest;
        }

        public static SilverLibraryCache Instance
        {
            get { return cache; }
        }
        private ILocalStorageService StorageService
        {
            get { return LocalServicesHelper.LocalStorageService; }
        }

        public bool IsCacheEnabled {
            get { return StorageService.IsStorageAvailable; }
        }

        public static IEnumerable<Assembly> LoadedAssemblies {
            get { return loadedAssemblies; }
        }

        /// <summary>
        /// Handles the listed files in order and reports progress through worker when one is given.
        /// A file found in the package is neither downloaded nor stored. Any other file must arrive
        /// with exactly the listed length before it is loaded and stored.
        /// </summary>
        public void LoadLibraries(IBackgroundWorker worker, IServiceFetcher fetcher, IEnumerable<FileInfoData> files)
        {
            foreach (FileInfoData file in files) {
                if (worker != null)
                    worker.ShowMessage("Loading {0}.", file.FileName);
                // try to load the file from the XAP
                if (LoadFromXap(worker, file))
                    continue; // skip to next file

                // GetDll returns null on any network, package or parse failure, and the size check
                // below then treats that as a bad download.
                FileData downloadedFile = GetDll(file);

                // Example: a listing of 2048 bytes with 2000 downloaded bytes reports an error,
                // and that file is neither loaded nor stored.
                if (downloadedFile == null || downloadedFile.Contents == null || downloadedFile.Contents.Length != file.Length) {
                    if (worker != null)
                        worker.ShowError("Incorrect download size.");

                    continue;
                }

                // The extension test is case-sensitive, so a name ending in .DLL goes to the
                // known-type helper instead of the assembly loader.
                if (Path.GetExtension(file.FileName) == ".dll") {
                    using (MemoryStream ms = new MemoryStream(downloadedFile.Contents, false)) LoadAssembly(worker, ms);
                }
                else {
                    using (MemoryStream ms = new MemoryStream(downloadedFile.Contents, false)) DynamicKnownTypesHelper.UpdateKnownType(file.FileName, ms);
                }

                // Reached only if loading returned without throwing; the file name is the storage
                // key.
                StorageService.Store(file.FileName, downloadedFile.Contents, false);
            }
            // Written once after the loop, even when every file came from the package or failed
            // its size check.
            StorageService.Store(CacheInfoFileName, cachedLibrariesInfo, false);
        }
        /// <summary>
        /// Counts only .dll entries: those missing from the cache record go to newLibs, and those
        /// whose recorded date or size differ go to changedLibs. Example: a.dll recorded at 100
        /// bytes and now listed at 120, plus an unrecorded b.dll, gives changedLibs 1 and newLibs
        /// 1.
        /// </summary>
        public void CheckChangedLibraries(IEnumerable<FileInfoData> files, out int changedLibs, out int newLibs) {
            changedLibs = 0;
            newLibs = 0;

            // With no record at all, every listed file counts as new whatever its extension, and a
            // null list counts as zero.
            if (cachedLibrariesInfo == null || cachedLibrariesInfo.Length == 0) {
                newLibs = (files != null) ? files.Count() : 0;
                return;
            }

            List<CachedLibraryInfo> cachedLibraryEntries = new List<CachedLibraryInfo>();
            uint entries;

            using (MemoryStream ms = new MemoryStream(cachedLibrariesInfo)) {
                using (BinaryReader reader = new BinaryReader(ms)) {
                    // The leading count decides how many records are read; if the data is shorter
                    // than the count announces, the reader throws.
                    entries = reader.ReadUInt32();

                    for (int i = 0; i < entries; i++) {
                        cachedLibraryEntries.Add(CachedLibraryInfo.Read(reader));
                    }
                }
            }

            foreach (FileInfoData file in files) {
                if (Path.GetExtension(file.FileName) == ".dll") {
                    // Names match exactly and case-sensitively; if the record holds the same name
                    // twice, the first entry is used.
                    var cachedEntry = cachedLibraryEntries.FirstOrDefault(l => l.FileName == file.FileName);
                    if (cachedEntry == null) {
                        newLibs++;
                        continue;
                    }

                    bool upToDate = cachedEntry != null && cachedEntry.LastUpdate == file.LastWriteTime && cachedEntry.FileSize == file.Length;

                    if (!upToDate)
                        changedLibs++;
                }
            }
        }

        /// <summary>
        /// Send runs the load synchronously on the application's synchronization context. The
        /// stream is therefore still open when AssemblyPart.Load reads it, and the assembly is
        /// already in the list before the caller's using block disposes the stream.
        /// </summary>
        private void LoadAssembly(IBackgroundWorker worker, Stream stream)
        {
            SilverApplication.SynchronizationContext.Send(s => {
                AssemblyPart part = new AssemblyPart();
                Assembly assembly = part.Load(stream);
                loadedAssemblies.Add(assembly);
                if (worker != null)
                    worker.ShowMessage("{0} loaded.", assembly.FullName);
            }, null);
        }
        
        /// <summary>
        /// Tells whether the package holds a resource with this relative name, by running the
        /// lookup through the dispatcher and waiting for its answer.
        /// </summary>
        private bool FileExistsInXap(FileInfoData fileInfo)
        {
            bool result = false;

            // Created signalled and reset at once, so the WaitOne below returns only after the
            // dispatched lambda calls Set.
            AutoResetEvent semaphore = new AutoResetEvent(true);
            semaphore.Reset();

            SilverDispatcher.Send(() => {
                                      StreamResourceInfo resourceInfo = Application.GetResourceStream(new Uri(fileInfo.FileName, UriKind.Relative));
                                      result = (resourceInfo != null);
                                      semaphore.Set();
                                  });

            semaphore.WaitOne();

            return result;
        }
        
        /// <summary>
        /// Returns true when the file is already available from the package. A .dll only has to be
        /// listed among the deployment parts, while any other file is read from the package on the
        /// dispatcher and passed to the known-type helper. The same signalled-then-reset event
        /// makes the caller wait for the answer.
        /// </summary>
        private bool LoadFromXap(IBackgroundWorker worker, FileInfoData fileInfo)
        {
            bool result = false;

            AutoResetEvent semaphore = new AutoResetEvent(true);
            semaphore.Reset();

            SilverDispatcher.Send(() => {
                if (fileInfo.FileExtension == ".dll") {
                    foreach (AssemblyPart part in Deployment.Current.Parts) {
                        // Part sources are compared with the file name ignoring case.
                        if (0 == String.Compare(part.Source, fileInfo.FileName, StringComparison.InvariantCultureIgnoreCase)) {
                            if (worker != null) worker.ShowMessage("{0} loaded from xap.", fileInfo.FileName);
                            result = true;
                            break;
                        }
                    }
                } else {
                    StreamResourceInfo resourceInfo = null;
                    // A file that isn't in the package is null, as in Silverlight (WPF throws).
                    try { resourceInfo = Application.GetResourceStream(new Uri(fileInfo.FileName, UriKind.Relative)); } catch (IOException) { }
                    if (resourceInfo != null) {
                        DynamicKnownTypesHelper.UpdateKnownType(fileInfo.FileName, resourceInfo.Stream);
                        if (worker != null) worker.ShowMessage("{0} loaded from xap.", fileInfo.FileName);
                        result = true;
                    }
                }

                // Set is reached whether or not a match was found, which releases the waiting
                // caller.
                semaphore.Set();
            });

            semaphore.WaitOne();

            return result;
        }

        /// <summary>
        /// Downloads the server's file listing as XML and deserializes it into FileInfoData
        /// entries. A cancelled or failed request, or XML that does not deserialize, yields null.
        /// </summary>
        public FileInfoData[] GetDllFiles()
        {
            FileInfoData[] result = null;
            
            WebClient webClient = new WebClient();
            AutoResetEvent asyncActiveEvent = new AutoResetEvent(false);

            webClient.DownloadStringCompleted += (sender, e) => {
                if (!e.Cancelled && e.Error == null && e.Result != null) {
                    try {
                        XmlSerializer xs = new XmlSerializer(typeof (FileInfoData[]));
                        result = xs.Deserialize(new StringReader(e.Result)) as FileInfoData[];
                    }
                    catch {
                        result = null;
                    }
                }
                // Signalled after success and failure alike, which releases the WaitOne below.
                asyncActiveEvent.Set();
            };
            webClient.DownloadStringAsync(new Uri(String.Format("{0}/DllsHandler.ashx", SilverApplication.ApplicationBaseURL)));
            asyncActiveEvent.WaitOne();
            return result;
        }
     
        /// <summary>
        /// Requests one file by name and date and reads the response as a zip package. Inside it,
        /// the entry named after the file name, its LastWriteTime text and .comps holds XML, which
        /// is deserialized into a FileData. Any failure or a missing entry yields null.
        /// </summary>
        public FileData GetDll(FileInfoData fileInfo)
        {
            FileData result = null;
            WebClient webClient = new WebClient();
            AutoResetEvent asyncActiveEvent = new AutoResetEvent(false);

            webClient.OpenReadCompleted += (sender, e) => {
                if (!e.Cancelled && e.Error == null && e.Result != null) {
                    try {
                        // The response stream is wrapped as a package with no content type, so its
                        // entries can be read by relative name.
                        StreamResourceInfo packageInfo = new StreamResourceInfo(e.Result, null);
                        if (packageInfo != null) {
                            // Example: for Reports.dll the entry name is Reports.dll, then the
                            // string form of LastWriteTime, then .comps, with no separator.
                            string metaFile = String.Format("{0}{1}.comps", fileInfo.FileName, fileInfo.LastWriteTime);
                            StreamResourceInfo metaFileInfo = Application.GetResourceStream(packageInfo, new Uri(metaFile, UriKind.Relative));
                            if (metaFileInfo != null && metaFileInfo.Stream != null) {
                                var xmlData = XElement.Load(new StreamReader(metaFileInfo.Stream));
                                XmlSerializer xs = new XmlSerializer(typeof (FileData));
                                // The XML is parsed once with XElement and then turned back into
                                // text for the serializer.
                                result = xs.Deserialize(new StringReader(xmlData.ToString())) as FileData;
                            }
                        }
                    }
                    catch {
                        result = null;
                    }
                }
                asyncActiveEvent.Set();
            };
            // The file name and date go into the query string unescaped, in their plain string
            // forms.
            webClient.OpenReadAsync(new Uri(String.Format("{0}/DllsHandler.ashx?dllName={1}&mdate={2}",
                                                          SilverApplication.ApplicationBaseURL, fileInfo.FileName, fileInfo.LastWriteTime)));
            asyncActiveEvent.WaitOne();
            return result;
        }
    }
}
