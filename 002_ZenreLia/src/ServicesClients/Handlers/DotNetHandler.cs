/*
 * Supplies the .NET-target settings for client generation: the code directory and output assembly
 * path from the settings, a generator, and the known types and references. The reference list has
 * a single entry, the DotNetFrameworkDll setting. CreateGenerator passes that list as the
 * generator's custom references, and GetKnownTypes parses the same list for type names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZenreLia.ServicesClients.Generators;
using DecisionsFramework;
using DecisionsFramework.Utilities.AssemblyParser;

namespace ZenreLia.ServicesClients.Handlers
{
    internal class DotNetHandler : IServicesClientsHandler
    {
        private static Log log = new Log("Server");

        public AbstractServiceClientGenerator CreateGenerator()
        {
            // The generator is built with an empty known-types array. Its code directory is the
            // same ServiceClientCode setting that CodeDirectory reports.
            return new DotNetServiceClientGenerator(
                DecisionsFramework.ServiceLayer.Settings.InstanceSettings.ServiceClientCode, new string[] { },
                GetReferencedAssemblies());

        }

        public DirectoryInfo CodeDirectory
        {
            // A new DirectoryInfo is created on every read, so changes to the setting are seen.
            get { return new DirectoryInfo(DecisionsFramework.ServiceLayer.Settings.InstanceSettings.ServiceClientCode); }
        }

        public string OutputAssemblyPath
        {
            get
            {
                // Fixed file name inside the configured DLL location; the Silverlight handler uses
                // the same directory with a different name.
                return Path.Combine(DecisionsFramework.ServiceLayer.Settings.GetSettings().ServiceClientDLLLocation, "ServicesClients.Net.dll");
            }
        }



        public void PostProcess()
        {
            //no need for this on .net version;
        }


        /// <summary>
        /// Returns the distinct type names found in all referenced assemblies. A parse failure is
        /// logged and rethrown wrapped, a null result is skipped, and the HashSet gives no ordering
        /// guarantee for the returned array.
        /// </summary>
        public string[] GetKnownTypes()
        {
            HashSet<string> knownTypes = new HashSet<string>();


            foreach (string assembly in GetReferencedAssemblies())
            {
                string[] types;

                try
                {
                    types = AssemblyTypesParser.ParseDotNetAssemblyFile(assembly);
                }
                catch (Exception ex)
                {
                    log.LogError(null, ex, "error parsing assembly " + assembly + " for types");
                    throw new Exception("error parsing assembly " + assembly + " for types", ex);
                }

                if (types == null)
                    continue;

                foreach (var type in types)
                {
                    if (!knownTypes.Contains(type))
                        knownTypes.Add(type);
                }
            }

            return knownTypes.ToArray();

        }

        public string[] GetReferencedAssemblies()
        {
            return new string[] 
            { DecisionsFramework.ServiceLayer.Settings.GetSettings().DotNetFrameworkDll };
        }

    }
}
