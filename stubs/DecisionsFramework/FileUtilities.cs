// Stand-in for the outside framework's file helpers (DecisionsFramework.FileUtilities).
using System;
using System.IO;

namespace DecisionsFramework
{
    public static class FileUtilities
    {
        /// <summary>Creates a new, empty, uniquely named directory under the system temp folder.</summary>
        public static DirectoryInfo CreateTempDirectory()
        {
            string path = Path.Combine(Path.GetTempPath(), "decisions_" + Guid.NewGuid().ToString("N"));
            return Directory.CreateDirectory(path);
        }

        public static void DirectoryDelete(string path, bool recursive)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, recursive);
        }

        /// <summary>Copies the files of sourceDir into targetDir (created if missing), replacing files of the same name.</summary>
        public static void DirectoryCopy(string sourceDir, string targetDir, bool recursive)
        {
            DirectoryInfo source = new DirectoryInfo(sourceDir);
            if (!source.Exists)
                throw new DirectoryNotFoundException("directory '" + sourceDir + "' does not exist");
            Directory.CreateDirectory(targetDir);
            foreach (FileInfo file in source.GetFiles())
                file.CopyTo(Path.Combine(targetDir, file.Name), true);
            if (recursive)
                foreach (DirectoryInfo dir in source.GetDirectories())
                    DirectoryCopy(dir.FullName, Path.Combine(targetDir, dir.Name), true);
        }
    }
}
