// Stand-in for the outside framework's zip helpers (DecisionsFramework.Utilities.ZipUtilities), on System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Utilities.Data;

namespace DecisionsFramework.Utilities
{
    public static class ZipUtilities
    {
        /// <summary>Zips the given files into one archive held in memory.</summary>
        public static FileData ZipFiles(string zipFileName, params FileData[] files)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipArchive archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (FileData file in files)
                    {
                        using (Stream entry = archive.CreateEntry(file.FileName).Open())
                            entry.Write(file.Contents, 0, file.Contents.Length);
                    }
                }
                return new FileData(zipFileName, ms.ToArray());
            }
        }

        /// <summary>Zips every file under the directory, with paths relative to it; an existing zip file is replaced.</summary>
        public static void ZipDirectory(FileInfo zipFile, DirectoryInfo directory)
        {
            if (zipFile.Exists)
                zipFile.Delete();
            string root = directory.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (ZipArchive archive = ZipFile.Open(zipFile.FullName, ZipArchiveMode.Create))
            {
                foreach (FileInfo file in directory.GetFiles("*", SearchOption.AllDirectories))
                {
                    string entryName = file.FullName.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/');
                    archive.CreateEntryFromFile(file.FullName, entryName);
                }
            }
        }

        /// <summary>Extracts into the directory the entries for which the filter returns true (all when it is null).</summary>
        public static void UnzipFileWithAction(FileInfo zipFile, DirectoryInfo targetDirectory, Func<FileInfoData, bool> filter)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipFile.FullName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string entryName = entry.FullName.Replace('\\', '/');
                    if (entryName.EndsWith("/"))
                        continue;
                    if (filter != null && !filter(new FileInfoData(entryName, entry.Length)))
                        continue;
                    string target = Path.Combine(targetDirectory.FullName, entryName.Replace('/', Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }
}
