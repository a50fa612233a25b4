/*
 * Supports assembly loading and file clean-up for the tool. AssembyResolve answers a request by
 * name in three steps: a per-name cache, then assemblies already loaded, then TryLoad. TryLoad
 * probes the shared directory, its lib subfolder and every directory added with
 * AddCustomDirectory. The directory list is read only when a lookup runs, so directories must be
 * registered before the loads that need them. The temp directory is created lazily and holds files
 * that could not be deleted.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Reflection;
using System.Collections;

namespace CreateModule
{
    public class AssemblyHandling
    {
        /// <summary>
        /// The directory is created through FileUtilities on first read, so even DoCleanup creates
        /// one if nothing used it yet. Assigning null is rejected.
        /// </summary>
        public static string TempDirectory
        {
            get
            {
                if (tempDirectory == null)
                    tempDirectory = DecisionsFramework.FileUtilities.CreateTempDirectory().FullName;
                return tempDirectory;

            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                tempDirectory = value;
            }
        }
        private static string tempDirectory = null;


        public static string SharedDirectoryBase
        {
            get
            {
                return sharedDirectoryBase;
            }
            set
            {
                sharedDirectoryBase = value;
            }
        }
        private static string sharedDirectoryBase = null;


        /// <summary>
        /// Duplicates are ignored by exact string comparison. TryLoad probes the entries in the
        /// order they were added.
        /// </summary>
        public static void AddCustomDirectory(string directoryPath)
        {
            if (!customDirectories.Contains(directoryPath))
                customDirectories.Add(directoryPath);
        }

        public static void DoCleanup()
        {
            DecisionsFramework.FileUtilities.DirectoryDelete(TempDirectory, true);

        }


        public static void MoveFile(string fileName)
        {

            if (! Directory.Exists(TempDirectory))
                Directory.CreateDirectory(TempDirectory);

            MoveFile(fileName, TempDirectory);

        }


        /// <summary>
        /// Removes fileName. If deletion throws, for example because the file is in use, the file
        /// is renamed into tmpDir with a new GUID in its name, so repeated moves of the same file
        /// do not collide. A missing file is ignored.
        /// </summary>
        public static void MoveFile(string fileName, string tmpDir)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch
                {
                    
                    string fileNameNoExtension = Path.GetFileNameWithoutExtension(fileName);
                    string ext = Path.GetExtension(fileName);
                    string newPath = Path.Combine(tmpDir, fileNameNoExtension + "." + Guid.NewGuid().ToString() + "." + ext);

                    File.Move(fileName, newPath);
                }
        }
        }

        private static DecisionsFramework.Log log = new DecisionsFramework.Log("Server");

        /// <summary>
        /// Keyed by the full requested name. Each entry holds either the resolved Assembly or a
        /// plain object that marks a failed lookup, so a miss is not searched again.
        /// </summary>
        private static Hashtable assemblyMap = new Hashtable();

        public static Assembly AssembyResolve(object sender, ResolveEventArgs args)
        {
            if (assemblyMap.ContainsKey(args.Name))
            {
                object v = assemblyMap[args.Name];
                if (v is Assembly)
                {
                    return (Assembly)v;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                string assemName = args.Name.Split(',')[0];

                Assembly[] assems = AppDomain.CurrentDomain.GetAssemblies();
                for (int i = 0; i < assems.Length; i++)
                {
                    Assembly a = assems[i];
                    string simpleName = a.FullName.Split(',')[0];
                    
                    if (simpleName.Equals(assemName))
                    {
                        assemblyMap[args.Name] = a;
                        return a;
                    }
                }

                Assembly retAssembly = TryLoad(assemName);

                if(retAssembly != null)
                {
                    
                    assemblyMap[args.Name] = retAssembly;
                }
                else
                {
                    assemblyMap[args.Name] = new Object();
                }

                return retAssembly;
            }
            
        }

        private static string SHARED_DIRECTORY_NAME = "DECISIONS_SHARED_DIRECTORY";

        /// <summary>
        /// Returns null when nothing is found. Errors from loading a file are wrapped and rethrown
        /// rather than swallowed.
        /// </summary>
        public static Assembly TryLoad(string assembyName)
        {
            // A lower-case ".dll" is stripped so the name can be compared with loaded assembly
            // names, and the extension is added back below. A name like "Foo.DLL" is not stripped
            // and keeps its own extension.
            if (assembyName.EndsWith(".dll"))
            {
                assembyName = assembyName.Substring(0, assembyName.Length - 4);
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                string name = assembly.FullName.Split(new char[] { ',' })[0];
                if (name.ToLower().Equals(assembyName.ToLower()))
                    return assembly;

            }
            string assemblyNameWithDll = assembyName.ToLower().EndsWith(".dll")? assembyName : assembyName + ".dll";

            Assembly retAssembly = null;

            if (AppDomain.CurrentDomain.BaseDirectory == null)
                throw new Exception("application base directory is not found");
            

            // When the DLL sits in the application base directory, the method returns null without
            // loading it or searching further.
            if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyNameWithDll)))
                return null;

            

            // Probe order is sharedDirectoryBase, then its lib subfolder, then the custom
            // directories; the first file that exists is loaded and returned.
            if (sharedDirectoryBase != null)
            {
                try
                {

                    

                    retAssembly = TryFileLoad(Path.Combine(sharedDirectoryBase, assemblyNameWithDll));

                    if (retAssembly != null )
                        return retAssembly;

                    retAssembly = TryFileLoad(Path.Combine(Path.Combine(sharedDirectoryBase, "lib"), assemblyNameWithDll));
                    if (retAssembly != null)
                        return retAssembly;

                }
                catch (Exception ex)
                {
                    throw new Exception("Error loading DLL ", ex);
                }

            }
            

            foreach(string path in customDirectories)
            {
                try
                {
                    retAssembly = TryFileLoad(Path.Combine(path, assemblyNameWithDll));

                    if (retAssembly != null)
                        return retAssembly;

                }
                catch (Exception ex)
                {
                    throw new Exception("Error loading DLL ", ex);
                }
            }
            
           
            return null;
            

        }


        private static readonly List<string> customDirectories = new List<string>();

        /// <summary>
        /// Returns null only when the file does not exist; a file that exists but fails to load
        /// throws.
        /// </summary>
        private static Assembly TryFileLoad(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    return Assembly.LoadFile(fileName);
                }
            }
            catch (Exception ex)
            {

                throw new Exception("error trying to load " + fileName, ex);
            }

            return null;
        }
    }
}
