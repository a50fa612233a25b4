using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.CodeDom;
using System.ServiceModel.Description;
using ZenreLia.ServicesClients.Utilities;
using DecisionsFramework;

namespace ZenreLia.ServicesClients.Generators
{
    public abstract class AbstractServiceClientGenerator
    {
        /// <summary>
        /// Raised for each data class that is not already known; a handler returning false keeps
        /// that type from being written.
        /// </summary>
        public event BeforeDataTypeGeneration BeforeGenerateDataType;

        private DirectoryInfo codeDir;
        private HashSet<string> referencedAssembliesNames;
        private HashSet<Assembly> referencedAssemblies;
        /// <summary>
        /// Full type names, namespace and type joined by a dot, or the bare type name when the
        /// namespace is empty.
        /// </summary>
        private HashSet<string> knownTypes;
        private bool includeDebugInfo;

        public bool IncludeDebugInfo
        {
            get { return includeDebugInfo; }
            set { includeDebugInfo = value; }
        }

        /// <summary>
        /// Returns a snapshot array, so changes to it do not reach the generator's set.
        /// </summary>
        public string[] KnownTypes
        {
            get { return knownTypes.ToArray(); }
        }

        /// <summary>
        /// Locations of the referenced assemblies, in set enumeration order.
        /// </summary>
        public string[] ReferencedAssemblies
        {
            get
            {
                List<string> assemblies = new List<string>();
                foreach (Assembly assembly in this.referencedAssemblies)
                {
                    assemblies.Add(assembly.Location);
                }
                return assemblies.ToArray();
            }
        }


        private Log log = new Log("Server");

        /// <summary>
        /// Only codeDir is required; a null knownTypes array just leaves the set empty, and
        /// duplicates in it are tolerated because AddKnownTypes skips them.
        /// </summary>
        public AbstractServiceClientGenerator(string codeDir, string[] knownTypes)
        {
            if (codeDir == null)
                throw new ArgumentNullException("codeDir");
            this.codeDir = new DirectoryInfo(codeDir);
            this.referencedAssembliesNames = new HashSet<string>();
            this.referencedAssemblies = new HashSet<Assembly>();
            this.knownTypes = new HashSet<string>();

            if (knownTypes != null)
            {
                this.AddKnownTypes(knownTypes);
            }
        }


        /// <summary>
        /// The same Assembly instance is recorded once; a second call with it changes nothing.
        /// </summary>
        public void AddReference(Assembly assembly)
        {
            if (!this.referencedAssemblies.Contains(assembly))
            {
                this.referencedAssemblies.Add(assembly);
                string assemblyName = Path.GetFileName(assembly.Location);
                this.referencedAssembliesNames.Add(assemblyName);
            }
        }


        /// <summary>
        /// Unlike AddKnownTypes, a name already in the set is an error here, and null is rejected.
        /// </summary>
        public void AddKnownType(string knownType)
        {
            if (knownType == null)
                throw new ArgumentNullException("knownType");
            if (this.knownTypes.Contains(knownType))
                throw new Exception("knwontypes " + knownType + " already exist");
            this.knownTypes.Add(knownType);
        }


        /// <summary>
        /// Names already present are ignored, so overlapping lists may be passed.
        /// </summary>
        public void AddKnownTypes(IEnumerable<string> types)
        {
            if (types == null)
                throw new ArgumentNullException("types");
            foreach (string type in types)
            {
                if (!this.knownTypes.Contains(type))
                    this.knownTypes.Add(type);
            }
        }


        public void AddAssemblyContracts(Dictionary<ContractType, ContractDescription> contracts, Assembly assembly)
        {
            if (contracts == null)
                throw new ArgumentNullException("contracts");
            if (assembly == null)
                throw new ArgumentNullException("assembly");

            // Files are generated into a private temporary directory and reach the code directory
            // only after every contract of this call has been processed.
            DirectoryInfo tempDir = FileUtilities.CreateTempDirectory();
            try
            {
                foreach (ContractType contractType in contracts.Keys)
                {
                    if (this.log.IsDebugEnabled)
                    {
                        log.LogDebug(null, "generating code for contract " + contractType.InterfaceType.FullName
                        + " in temp directory " + tempDir.FullName);
                    }
                    // The assembly argument takes no part in generation; it is passed to
                    // ProcessTypes, which uses it when naming each code file.
                    CodeCompileUnit ccu = this.GenerateContractCode(contractType.InterfaceType, contractType.ServiceName, contracts[contractType]);
                    this.ProcessTypes(assembly, ccu, tempDir);
                }
                if (this.log.IsDebugEnabled)
                {
                    log.LogDebug(null, "copying generated code to code directory " + this.codeDir.FullName);
                }
                // Reached only if every contract generated without an exception; otherwise the
                // finally clause discards the partial output.
                FileUtilities.DirectoryCopy(tempDir.FullName, this.codeDir.FullName, false);
            }
            finally
            {
                // Unlike the cleanup in CoreServicesClients, a failed delete here is logged and
                // then rethrown, wrapped in a new exception.
                try
                {
                    FileUtilities.DirectoryDelete(tempDir.FullName, true);
                }
                catch (Exception ex)
                {
                    if (this.log.IsErrorEnabled)
                    {
                        log.LogError(null, ex, "cannot delete temp directory " + tempDir.FullName);
                    }
                    throw new Exception("cannot delete temp directory " + tempDir.FullName, ex);
                }
            }
        }


        /// <summary>
        /// Compiles the whole code directory, so the files from every earlier AddAssemblyContracts
        /// call are included. The locations of all assemblies added with AddReference are passed as
        /// references.
        /// </summary>
        public void Compile(string outputAssemblyPath)
        {
            if (outputAssemblyPath == null)
                throw new ArgumentNullException("outputAssemblyPath");

            List<string> assemblyPaths = new List<string>();
            foreach (Assembly assembly in this.referencedAssemblies)
            {
                assemblyPaths.Add(assembly.Location);
            }
            this.CompileServicesClients(this.codeDir.FullName, assemblyPaths.ToArray(), outputAssemblyPath);
        }


        protected abstract CodeCompileUnit GenerateContractCode
            (Type contractType, string serviceName, ContractDescription contract);
        protected abstract void CompileServicesClients
            (string codeDir, string[] referencedAssemblies, string outputAssemblyPath);


        /// <summary>
        /// Walks every type in every namespace of the unit, writes each one that survives filtering
        /// to its own file and records its name as known afterwards.
        /// </summary>
        private void ProcessTypes(Assembly assembly, CodeCompileUnit unit, DirectoryInfo outputDir)
        {
            foreach (CodeNamespace codeNamespace in unit.Namespaces)
            {
                foreach (CodeTypeDeclaration codeTypeDecl in codeNamespace.Types)
                {
                    string typename;
                    if (codeNamespace.Name == string.Empty)
                    {
                        typename = codeTypeDecl.Name;
                    }
                    else
                    {
                        typename = codeNamespace.Name + "." + codeTypeDecl.Name;
                    }

                    // Interfaces, and classes whose first base type is ClientBase<>, are always
                    // written; only the remaining data types go through the known type check and
                    // the BeforeGenerateDataType event.
                    if (!codeTypeDecl.IsInterface &&
                        (codeTypeDecl.BaseTypes.Count == 0
                        || codeTypeDecl.BaseTypes[0].BaseType != typeof(System.ServiceModel.ClientBase<>).FullName)
                        )    // search for classes that are not the client proxy
                    {
                        if (this.IsKnownType(typename))
                        {
                            if (this.log.IsDebugEnabled)
                            {
                                log.LogDebug(null, "skipping known type " + typename);
                            }
                            continue;   // do not generate code for known types
                        }
                        if (this.BeforeGenerateDataType != null && !this.BeforeGenerateDataType(typename))
                        {
                            if (this.log.IsDebugEnabled)
                            {
                                log.LogDebug(null, "skipping type " + typename);
                            }
                            continue;
                        }
                    }
                    if (this.log.IsDebugEnabled)
                    {
                        log.LogDebug(null, "writting code file for type " + typename);
                    }
                    this.WriteType(assembly, codeNamespace, codeTypeDecl, outputDir);

                    if (this.log.IsDebugEnabled)
                    {
                        log.LogDebug(null, "adding known type " + typename);
                    }
                    // Recording the name here is what stops the same data type from being written
                    // again when a later contract references it.
                    this.knownTypes.Add(typename);
                }
            }
        }

        /// <summary>
        /// A name counts as known if it is already in the set or if any referenced assembly exposes
        /// a public type with that full name. In the second case the name is cached in the set, so
        /// later lookups skip the assembly scan.
        /// </summary>
        private bool IsKnownType(string typeFullName)
        {
            if (this.knownTypes.Contains(typeFullName))
                return true;

            foreach (Assembly knownAssembly in this.referencedAssemblies)
            {
                Type type = knownAssembly.GetType(typeFullName);
                if (type != null && type.IsPublic)
                {
                    this.knownTypes.Add(typeFullName);
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Builds a namespace holding only this type but carrying the original imports and
        /// comments, so each file gets the same using directives as the full unit.
        /// </summary>
        private void WriteType(Assembly assembly, CodeNamespace codeNamespace, CodeTypeDeclaration codeTypeDecl, DirectoryInfo outputDir)
        {
            // create a type codeunit
            CodeNamespace singleTypeCodeNamespace = new CodeNamespace();
            singleTypeCodeNamespace.Name = codeNamespace.Name;
            singleTypeCodeNamespace.Imports.AddRange(codeNamespace.Imports.Cast<CodeNamespaceImport>().ToArray());
            singleTypeCodeNamespace.Comments.AddRange(codeNamespace.Comments);
            singleTypeCodeNamespace.Types.Add(codeTypeDecl);

            // write the code
            string codeFilePath = Path.Combine
                (outputDir.FullName, ServiceClientHelper.MakeCodeFile(assembly, codeNamespace.Name + "." + codeTypeDecl.Name));
            if (this.log.IsDebugEnabled)
            {
                log.LogDebug(null, "writing code file " + codeFilePath);
            }
            // Any existing file at the target path is deleted first, so the file holds only the
            // code written below.
            if (File.Exists(codeFilePath))
                File.Delete(codeFilePath);

            // Default generator options are used here, unlike the C bracing and blank lines set in
            // DataContractGenerator.
            CSharpCodeProvider codeProvider = new CSharpCodeProvider();
            StreamWriter sw = new StreamWriter(codeFilePath);
            CodeGeneratorOptions options = new CodeGeneratorOptions();
            codeProvider.GenerateCodeFromNamespace(singleTypeCodeNamespace, sw, options);
            sw.Close();
        }
    }
}
