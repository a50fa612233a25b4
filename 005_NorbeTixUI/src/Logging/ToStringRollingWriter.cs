using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Linq;
using System.Text;

using DecisionsFramework;

namespace NorbeTix.UI.Logging
{
    /// <summary>
    /// Writes log entries to one file per writer instance and rolls it over to numbered backups
    /// once it passes the size limit. Write, Rollover, Read, Clear and NumberOfFiles all lock on
    /// this instance.
    /// </summary>
    internal sealed class ToStringRollingWriter : ILogWriter, IDisposable
    {
        #region Member Data

        private ToStringWriter stringWriter = null;
        private long maxFileSize;
        private readonly int maxFileCount;
        private string baseFileName = null;
        private string fileExtension = null;
        private string filePath = null;
        private IsolatedStorageFile isolatedStorage = null;
        private int maxTotalFiles = 0;
        private long currentLength = 0;

        #endregion

        #region Constructor

        public ToStringRollingWriter(IsolatedStorageFile isolatedStorage, string path, string fileName, long maxSize, int maxFileCount, int maxTotalFiles)
        {
            // The timestamp makes the base file name unique per writer instance, so old logs from
            // earlier runs never share its name.
            long time = DateTime.Now.ToFileTimeUtc();

            this.fileExtension = Path.GetExtension(fileName);
            this.isolatedStorage = isolatedStorage;
            this.baseFileName = new StringBuilder(Path.GetFileNameWithoutExtension(fileName)).Append(time).Append(fileExtension).ToString();
            this.maxFileSize = maxSize;
            this.filePath = path;
            this.maxFileCount = maxFileCount;
            this.maxTotalFiles = maxTotalFiles;


            // The directory must exist before RemoveOldLogs lists it and before Rollover opens a
            // file in it.
            if (!isolatedStorage.DirectoryExists(path))
                isolatedStorage.CreateDirectory(path);

            // Check for any logs at start up that should be removed and delete them
            this.RemoveOldLogs();

            // Rollover opens the first writer; until it runs, stringWriter is null and Write does
            // nothing.
            this.Rollover();       
        }

        /// <summary>
        /// Defaults keep 5 numbered backups and at most 10 log files in the directory.
        /// </summary>
        public ToStringRollingWriter(IsolatedStorageFile isolatedStorage, string path, string fileName, long maxSize)
            : this(isolatedStorage, path, fileName, maxSize, 5, 10)
        {

        }
        #endregion

        #region ILogWriter Methods

        public void Write(DecisionsFramework.LogData obj)
        {
            if (this.stringWriter == null) return;

            if (!LocalServices.LocalServicesHelper.IsApplicationConnected)
                return; // Silverlight will crash if something tries to write to iso storage and the application isn't in the browser

            lock (this)
            {
                // The check runs before writing, so a file can grow past maxFileSize by one entry
                // before it rotates.
                if (this.currentLength > this.maxFileSize)
                {
                    // Rotate Log
                    this.Rollover();
                }

                string log = obj.ToString();
                // Free space is estimated at two bytes per character.
                int neededSpace = log.Length * 2;
                if (isolatedStorage.AvailableFreeSpace < neededSpace) this.MakeRoom(neededSpace);

                this.stringWriter.Write(obj);

                // currentLength counts characters plus two for the line break, not encoded bytes,
                // so it only approximates the file size.
                this.currentLength += log.Length + 2;
            }
        }

        #endregion

        #region Helper Methods

        private void Rollover()
        {
            // Close the existing writer, rename the file, and open a new file
            lock (this)
            {
                // The writer must be disposed before the file it holds can be copied and deleted.
                if (this.stringWriter != null)
                    this.stringWriter.Dispose();

                if (isolatedStorage.FileExists(Path.Combine(this.filePath, this.baseFileName)))
                {
                    this.BackupFile(Path.Combine(this.filePath, this.baseFileName), this.maxFileCount);
                    isolatedStorage.DeleteFile(Path.Combine(this.filePath, this.baseFileName));
                }

                this.stringWriter = new ToStringWriter(isolatedStorage, Path.Combine(this.filePath, this.baseFileName));
                this.currentLength = 0;
            }
        }

        private void RemoveOldLogs()
        {
            // Lists every file with the same extension in the directory, including backups and
            // logs from other runs.
            string[] files = isolatedStorage.GetFileNames(Path.Combine(this.filePath, "*" + this.fileExtension));
            
            // Sorting by name puts older timestamped logs first, since the timestamp follows the
            // same prefix.
            Array.Sort(files);

            // The plus one leaves room for the file about to be created. Example: 12 files and a
            // limit of 10 gives a delta of 3, so the three oldest names are candidates.
            int delta = (files.Length - this.maxTotalFiles) + 1;

            if (delta <= 0) // We have room left to rolling logs
                return;

            for (int i = 0; i < delta; i++)
            {
                string file = files[i];

                // Files starting with the current base name are skipped but still count toward
                // delta, so fewer than delta files may be removed.
                if (!file.StartsWith(this.baseFileName)) // Don't remove up your current log file
                {
                    try
                    {
                        isolatedStorage.DeleteFile(Path.Combine(this.filePath, file));  // This can sometimes cause exceptions when an error occurs in the application
                    }
                    catch
                    {
                    }  
                }
            }
        }

        /// <summary>
        /// Deletes the oldest logs one by one until free space exceeds neededSpace. It does nothing
        /// while the file count is within maxTotalFiles, even if space is short.
        /// </summary>
        private void MakeRoom(int neededSpace)
        {
            string[] files = isolatedStorage.GetFileNames(Path.Combine(this.filePath, "*" + this.fileExtension));
            
            Array.Sort(files);

            int delta = (files.Length - this.maxTotalFiles) + 1;

            if (delta <= 0) // We have room left to rolling logs
                return;

            // Unlike RemoveOldLogs, this loop may walk every file and stops only when enough space
            // is freed.
            for (int i = 0; i < files.Length; i++)
            {
                string file = files[i];

                if (!file.StartsWith(this.baseFileName)) // Don't remove up your current log file
                {
                    try
                    {
                        isolatedStorage.DeleteFile(Path.Combine(this.filePath, file));  // This can sometimes cause exceptions when an error occurs in the application
                        if (isolatedStorage.AvailableFreeSpace > neededSpace) // have room we can exit
                        {
                            return;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        #endregion

        #region ILogWriter Members

        /// <summary>
        /// Throws if called before the first Rollover has set stringWriter.
        /// </summary>
        public string Read()
        {
            lock (this)
            {
                return this.stringWriter.Read();
            }
        }

        public void Clear()
        {
            lock (this)
            {
                if (stringWriter != null)
                    stringWriter.Dispose();

                // Deletes the backups numbered 0 through maxFileCount - 1, then the main file, and
                // reopens a fresh one.
                int x = maxFileCount;
                string directory = Path.GetDirectoryName(Path.Combine(this.filePath, this.baseFileName));
                string fileName = Path.GetFileNameWithoutExtension(Path.Combine(this.filePath, this.baseFileName));
                string extension = Path.GetExtension(Path.Combine(this.filePath, this.baseFileName));
                while (x > 0)
                {
                    x--;
                    var path = Path.Combine(directory, fileName + "." + x + extension);
                    if (isolatedStorage.FileExists(path))
                        isolatedStorage.DeleteFile(path);
                }
                var mainPath = Path.Combine(this.filePath, this.baseFileName);
                if (isolatedStorage.FileExists(mainPath))
                    isolatedStorage.DeleteFile(mainPath);

                Rollover();
            }
        }

        public long MaxSizeOfEachFile
        {
            get { return this.maxFileSize; }
        }

        public int NumberOfFiles
        {
            get 
            {
                lock (this)
                {
                    // Matches the base name followed by a dot. Backups are named with the
                    // extension removed first, so they may not match this pattern.
                    var result = isolatedStorage.GetFileNames(Path.Combine(this.filePath, this.baseFileName) + ".*");
                    return result != null ? result.Length : 0;
                }
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (this.stringWriter != null)
                this.stringWriter.Dispose();
        }

        #endregion

        /// <summary>
        /// Will backup the file to a given max and cycle through overwriting foo.1.log, foo.2.log, ....
        /// It should be thread safe in its input but since dev will usually use a lock when it is used, it will be safe.
        /// If you call it from several different places where there are several different objects trying to back up the same file using the same max then
        /// it could cause errors. In the given call it makes sense to lock writing to the file and then back it up.
        /// </summary>
        /// <param name="fullPath"> The file you want to backup</param>
        /// <param name="max"> The max number of archived versions you want to keep. Don't pass in a negative number </param>
        private void BackupFile(string fullPath, int max)
        {
            if (this.isolatedStorage.FileExists(fullPath))
            {
                int x = max;
                string directory = Path.GetDirectoryName(fullPath);
                string fileName = Path.GetFileNameWithoutExtension(fullPath);
                string extension = Path.GetExtension(fullPath);
                // An empty extension is replaced without a leading dot, so backups end in the bare
                // "bak" suffix.
                if (extension == null || extension.Length == 0)
                    extension = "bak";

                // Walks from the highest index down so each backup moves to x + 1 before that slot
                // is overwritten. The oldest, at index max - 1, is deleted.
                while (x > 0)
                {
                    x--;
                    string backup = Path.Combine(directory, fileName + "." + x + extension);
                    if (x == max - 1) // the last one
                    {
                        if (isolatedStorage.FileExists(backup)) isolatedStorage.DeleteFile(backup);
                    }
                    else
                    {
                        if (isolatedStorage.FileExists(backup))
                        {
                            isolatedStorage.CopyFile(backup, Path.Combine(directory, fileName + "." + (x + 1) + extension), true);
                            this.isolatedStorage.DeleteFile(backup);
                        }
                    }
                }

                // So i have a.log as the one we just rolled over, we wanna call it a.1.log and move on with life 
                this.isolatedStorage.CopyFile(fullPath, Path.Combine(directory, fileName + ".1" + extension), true);
            }
        }
    }
}
