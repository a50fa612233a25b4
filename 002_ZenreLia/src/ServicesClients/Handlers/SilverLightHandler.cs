/*
 * Supplies the Silverlight-target settings for client generation: the ServiceClientCodeSL code
 * directory, a ServicesClients.SL.dll output path, and the SlFrameworkDll setting as the only
 * reference. The generator receives the SilverlightSDKAssembliesLocation setting, so it also adds
 * the SDK references and the DotNetTypes known types. GetKnownTypes parses the reference list with
 * the Silverlight parser, which also receives the SDK location.
 */
using DecisionsFramework;
using DecisionsFramework.Utilities.AssemblyParser;
using ZenreLia.ServicesClients.Generators;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace ZenreLia.ServicesClients.Handlers
{
    internal class SilverLightHandler : IServicesClientsHandler
    {
        private static Log log = new Log("Server");

        public AbstractServiceClientGenerator CreateGenerator()
        {
            // If the SDK location setting is null, the generator adds neither SDK references nor
            // DotNetTypes known types.
            return new SilverLightServiceClientGenerator(
                DecisionsFramework.ServiceLayer.Settings.InstanceSettings.ServiceClientCodeSL, new string[] { },
                GetReferencedAssemblies(),
                DecisionsFramework.ServiceLayer.Settings.GetSettings().SilverlightSDKAssembliesLocation
                 );
        }

        public DirectoryInfo CodeDirectory
        {
            // Same path that CreateGenerator uses as the generator's code directory.
            get { return new DirectoryInfo(DecisionsFramework.ServiceLayer.Settings.InstanceSettings.ServiceClientCodeSL); }
        }

        public string OutputAssemblyPath
        {
            get
            {
                // Shares the DLL location with the .NET handler; the distinct file name keeps the
                // two outputs apart.
                return Path.Combine(DecisionsFramework.ServiceLayer.Settings.GetSettings().ServiceClientDLLLocation, "ServicesClients.SL.dll");
            }
        }

        
        public void PostProcess()
        {
            //no need to do this anymore, the fix is applied before generation and compilation.
        }

        /// <summary>
        /// Merges the type names from each referenced assembly into one distinct set. Parse errors
        /// are logged and rethrown wrapped, and null results are skipped.
        /// </summary>
        public string[] GetKnownTypes()
        {
            HashSet<string> knownTypes = new HashSet<string>();


            foreach (string assembly in GetReferencedAssemblies())
            {
                string[] types;

                try
                {
                    // Unlike the .NET handler, parsing also receives the Silverlight SDK
                    // directory.
                    types = AssemblyTypesParser.ParseSLAssemblyFile(
                                    assembly,
                                    DecisionsFramework.ServiceLayer.Settings.GetSettings().SilverlightSDKAssembliesLocation);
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
            // A single-element list read from the settings on each call.
            return new string[] 
            { DecisionsFramework.ServiceLayer.Settings.GetSettings().SlFrameworkDll };
        }
    }
}
