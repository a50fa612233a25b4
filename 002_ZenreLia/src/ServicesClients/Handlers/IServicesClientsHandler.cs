using System.IO;
using ZenreLia.ServicesClients.Generators;

namespace ZenreLia.ServicesClients.Handlers
{
    /// <summary>
    /// Interface used to define a handler for DecisionsServiceReference
    /// </summary>
    interface IServicesClientsHandler
    {
        /// <summary>
        /// Create the client generator that will be used
        /// </summary>
        AbstractServiceClientGenerator CreateGenerator();

        /// <summary>
        /// Gets the code path where to save the client generator text
        /// </summary>
        DirectoryInfo CodeDirectory { get; }

        /// <summary>
        /// Gets the path to where the assembly should be compiled
        /// </summary>
        string OutputAssemblyPath { get; }

        /// <summary>
        /// Used by the client generator while generating the assembly to know the known types by this client
        /// </summary>
        /// <returns>Returns a string array that contains all the know types for this client.</returns>
        string[] GetKnownTypes();

        /// <summary>
        /// This method will be called when the generation is done, and we have all information to make
        /// post processing over the generate assembly.
        /// </summary>
        void PostProcess();
    }
}
