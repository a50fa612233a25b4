/*
 * Produces one C# source file of data contract classes for a set of CLR types by round-tripping
 * them through XML schema. The types are exported to XSD, the schemas are imported back as a
 * CodeDOM unit, unwanted types are removed and the rest is written out. Types listed in
 * KnownTypes, and types a BeforeGenerate handler rejects, are dropped before writing. For
 * Silverlight, the IExtensibleDataObject interface and its ExtensionData members are stripped from
 * generated classes and structs. GenerateCode reports the full names of the types actually
 * written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Schema;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.IO;
using DecisionsFramework;
using DecisionsFramework.Utilities;

namespace ZenreLia.ServicesClients.Generators
{
    internal class DataContractGenerator
    {
        /// <summary>
        /// Backing delegate for the BeforeGenerate event; handlers return false to drop a type.
        /// </summary>
        private BeforeDataTypeGeneration beforeGenerate;

        public string[] KnownTypes
        {
            get { return this.knownTypes; }
            set { this.knownTypes = value; }
        }
        private string[] knownTypes;

        public string SilverlightLibsDirectory { get; set; }

        public TargetFramework Platform { get; set; }

        private Log log = new Log(typeof(DataContractGenerator));


        public event BeforeDataTypeGeneration BeforeGenerate
        {
            add { this.beforeGenerate += value; }
            remove { this.beforeGenerate -= value; }
        }


        /// <summary>
        /// The order is fixed: filtering comes before the Silverlight fix and before writing, so
        /// removed types are neither patched nor emitted, and the returned names come from the
        /// filtered unit.
        /// </summary>
        public void GenerateCode(Type[] types, string codeFilePath, out string[] generatedTypes)
        {
            log.LogDebug(null, "exporting DataContract for types");
            XmlSchemaSet schemaSet = Export(types);

            log.LogDebug(null, "importing schemas...");
            CodeCompileUnit ccu = Import(schemaSet);

            log.LogDebug(null, "removing known types");
            this.ExcludeTypes(ccu);

            if (this.Platform == TargetFramework.Silverlight)
            {
                log.LogDebug(null, "applying SL fix");
                FixSL(ccu);
            }

            GenerateCodeFile(ccu, codeFilePath);
            generatedTypes = GetTypesNames(ccu);
        }


        /// <summary>
        /// XsdDataContractExporter gathers schemas for the given types, and the types they
        /// reference, into its schema set.
        /// </summary>
        private static XmlSchemaSet Export(Type[] types)
        {
            XsdDataContractExporter exporter = new XsdDataContractExporter();

            // Generate schema
            exporter.Export(types);

            // Retrive the schema as an XmlSchemaSet object
            // We will then generate code based on this set.
            return exporter.Schemas;
        }


        /// <summary>
        /// The importer adds the generated namespaces and types to the supplied unit, which is then
        /// returned.
        /// </summary>
        private static CodeCompileUnit Import(XmlSchemaSet schemas)
        {
            CodeCompileUnit ccu = new CodeCompileUnit();
            XsdDataContractImporter importer = new XsdDataContractImporter(ccu);

            // Now generate the code
            importer.Import(schemas);
            return ccu;
        }


        private void ExcludeTypes(CodeCompileUnit codeUnit)
        {
            // Filtering is skipped when there are no known types and no handler, so the unit stays
            // as imported.
            HashSet<string> excludedTypes = new HashSet<string>(this.KnownTypes ?? new string[0]);
            if (excludedTypes.Count == 0 && this.beforeGenerate == null)
                return;

            // Indices advance by hand because types and namespaces are removed during the loop,
            // and after a removal the same index holds the next element. For example, with types A
            // and B in namespace N and KnownTypes containing N.A, A is removed at j = 0 and B is
            // then checked at j = 0.
            for (int i = 0; i < codeUnit.Namespaces.Count; )
            {

                int j = 0;
                CodeNamespace ns = codeUnit.Namespaces[i];
                while (j < ns.Types.Count)
                {
                    string typename;
                    if (string.IsNullOrEmpty(ns.Name)) //weird but this can be named "auto generated namespace" and the files names will suffer for it
                        typename = ns.Types[j].Name;
                    else
                        typename = ns.Name + "." + ns.Types[j].Name;
                    if (excludedTypes.Contains(typename))
                        ns.Types.RemoveAt(j);
                    else
                    {
                        if (this.beforeGenerate != null && !this.beforeGenerate(typename))
                            ns.Types.RemoveAt(j);
                        else
                            j++;
                    }
                }
                // A namespace left with no types is removed as well, and i stays put so the next
                // namespace is examined.
                if (codeUnit.Namespaces[i].Types.Count == 0)
                    codeUnit.Namespaces.RemoveAt(i);
                else
                    i++;
            }
        }


        private static void GenerateCodeFile(CodeCompileUnit ccu, string sourceName)
        {
            // Generate the code in C#
            CodeDomProvider provider = new CSharpCodeProvider();

            // Now write it out

            CodeGeneratorOptions options = new CodeGeneratorOptions();
            // Blank lines between members and C bracing, which puts opening braces on their own
            // lines.
            options.BlankLinesBetweenMembers = true;
            options.BracingStyle = "C";

            StreamWriter sw = new StreamWriter(sourceName);
            provider.GenerateCodeFromCompileUnit(ccu, sw, options);
            sw.Close();
        }


        /// <summary>
        /// Only classes and structs that list IExtensibleDataObject among their base types are
        /// changed; all others stay as imported.
        /// </summary>
        private static void FixSL(CodeCompileUnit ccu)
        {
            foreach (CodeNamespace ns in ccu.Namespaces)
            {
                foreach (CodeTypeDeclaration ctd in ns.Types)
                {
                    // Only interested in classes or structures
                    if (!ctd.IsClass && !ctd.IsStruct)
                        continue;

                    // Also, only interested in IExtensibleObject
                    CodeTypeReference ctb = FindIExtensibleDataObjectInterface(ctd);

                    if (ctb != null)
                    {
                        ctd.BaseTypes.Remove(ctb);
                        DeleteExtensibleDataProperty(ctd);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same naming rule as ExcludeTypes, so the returned names can be compared with
        /// KnownTypes entries.
        /// </summary>
        private static string[] GetTypesNames(CodeCompileUnit ccu)
        {
            List<string> types = new List<string>();
            foreach (CodeNamespace ns in ccu.Namespaces)
            {
                foreach (CodeTypeDeclaration ctd in ns.Types)
                {
                    if (string.IsNullOrEmpty(ns.Name))
                        types.Add(ctd.Name);
                    else
                        types.Add(ns.Name + "." + ctd.Name);
                }
            }
            return types.ToArray();
        }


        /// <summary>
        /// Removes at most one ExtensionData property and one extensionDataField field, each
        /// matched by both name and ExtensionDataObject type, and stops once both are gone.
        /// </summary>
        private static void DeleteExtensibleDataProperty(CodeTypeDeclaration codeType)
        {
            // Now delete the two ExtensionData declarations (SL doesn't need them
            // because they exist in IExtensibleDataObject, which we are removing

            int index = 0;
            bool propertyRemoved = false, fieldRemoved = false;
            while (index < codeType.Members.Count)
            {
                if (!propertyRemoved && codeType.Members[index] is CodeMemberProperty
                    && codeType.Members[index].Name == "ExtensionData"
                    && ((CodeMemberProperty)codeType.Members[index]).Type.BaseType == typeof(System.Runtime.Serialization.ExtensionDataObject).FullName
                    )
                {
                    // The index is not advanced after a removal, because the next member has
                    // shifted into this position.
                    codeType.Members.RemoveAt(index);
                    propertyRemoved = true;
                }
                else if (!fieldRemoved && codeType.Members[index] is CodeMemberField
                    && codeType.Members[index].Name == "extensionDataField"
                    && ((CodeMemberField)codeType.Members[index]).Type.BaseType == typeof(System.Runtime.Serialization.ExtensionDataObject).FullName
                    )
                {
                    codeType.Members.RemoveAt(index);
                    fieldRemoved = true;
                }
                else
                    index++;

                if (propertyRemoved && fieldRemoved)
                    return;
            }
        }


        /// <summary>
        /// Compares base types by full name, since CodeDOM type references store names as strings;
        /// returns the first match or null.
        /// </summary>
        private static CodeTypeReference FindIExtensibleDataObjectInterface(CodeTypeDeclaration codeType)
        {
            // Check to see if IExtensibleDataObject is supported

            foreach (CodeTypeReference cbase in codeType.BaseTypes)
            {
                if (cbase.BaseType == typeof(System.Runtime.Serialization.IExtensibleDataObject).FullName)
                    return cbase;
            }

            // Not found so return null

            return null;
        }
    }
}
