/*
 * Generates and compiles WCF client code for the Silverlight target from service contract
 * descriptions. The constructor gathers reference assembly paths: the custom ones, plus the SDK
 * assembly names joined onto the SDK directory. When that directory is given, it also registers
 * the DotNetTypes set as known types. GenerateContractCode builds a CodeDOM unit in asynchronous
 * client mode, then MakeSilverLightFix runs the Silverlight extension and adds a synchronous
 * wrapper for every Begin/End pair. The client type is then renamed to end in "WCFClient" and a
 * facade type is appended. CompileServicesClients merges the gathered references with the caller's
 * and compiles every *.cs file in the code directory against the Silverlight framework.
 */
using System;
using DecisionsFramework;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.CodeDom;
using Microsoft.Silverlight.ServiceReference;
using System.IO;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.CodeGeneration;
using System.Text;

namespace ZenreLia.ServicesClients.Generators
{
    public class SilverLightServiceClientGenerator : AbstractServiceClientGenerator
    {
        /// <summary>
        /// One static logger shared by all generator instances, under the "Server" category.
        /// </summary>
        private static Log log = new Log("Server");

        private const string MSCORLIB = "mscorlib.dll";

        /// <summary>
        /// Filled only by the constructor; at compile time these paths come first, ahead of the
        /// caller's references.
        /// </summary>
        private List<string> customReferencedAssemblies = new List<string>();

        /// <summary>
        /// Bare file names, turned into full paths by joining each one to the SDK directory given
        /// to the constructor.
        /// </summary>
        static readonly string[] SilverLightReferences = new string[] { 
            "mscorlib.dll", 
            "system.dll", 
            "System.Core.dll", 
            "System.Net.dll", 
            "System.Windows.dll", 
            "System.Windows.Browser.dll",
            "System.Xml.dll",
            "System.Runtime.Serialization.dll",
            "System.ServiceModel.dll",
        };

        public SilverLightServiceClientGenerator(
            string codeDir,
            string[] knownTypes,
            string[] customReferencedAssemblies,
            string silverLightSDKAssembliesDir)
            : base(codeDir, knownTypes)
        {
            // A null array is accepted and simply adds nothing.
            if (customReferencedAssemblies != null)
                this.customReferencedAssemblies.AddRange(customReferencedAssemblies);

            // With a null SDK directory, no SDK references and no DotNetTypes known types are
            // added, so compilation depends only on the custom and caller references.
            if (silverLightSDKAssembliesDir != null)
            {
                foreach (var sl_reference in SilverLightReferences)
                {
                    this.customReferencedAssemblies.Add(Path.Combine(silverLightSDKAssembliesDir, sl_reference));
                }

                // add .net core types as knowntypes

                log.LogDebug(null, "adding .NET mscorlib.dll types as knowntypes");

                try
                {
                    // A failure here is logged and rethrown wrapped, so the constructor itself
                    // throws.
                    this.AddKnownTypes(DotNetTypes.GetDotNetTypes());
                }
                catch (Exception ex)
                {
                    log.LogError(null, ex, "error adding .NET mscorlib.dll types as knowntypes");
                    throw new Exception("error adding .NET mscorlib.dll types as knowntypes", ex);
                }
            }
            
        }


        /// <summary>
        /// Builds the final reference list and compiles the generated source directory into
        /// outputAssemblyPath.
        /// </summary>
        protected override void CompileServicesClients(string codeDir, string[] referencedAssemblies,string outputAssemblyPath)
        {


            List<string> references = new List<string>();

            // Custom references keep their order, and caller references are appended only when the
            // exact string is not already present. For example, custom ["a.dll"] plus referenced
            // ["a.dll","b.dll"] gives ["a.dll","b.dll"]. List.Contains is case-sensitive, so
            // "system.dll" and "System.dll" would both be kept.
            references.AddRange(this.customReferencedAssemblies);

            foreach (var a in referencedAssemblies)
            {
                if (!references.Contains(a))
                    references.Add(a);
            }



            // Compiles every *.cs file in codeDir; IncludeDebugInfo comes from the base generator.
            CodeCompiler.CompileFromDirectory(
                codeDir,
                outputAssemblyPath,
                this.IncludeDebugInfo,
                TargetFramework.Silverlight,
                "*.cs",
                references.ToArray()
            );


        }



        /// <summary>
        /// Method names that start with these prefixes are treated as halves of an asynchronous
        /// operation, and the rest of the name is the operation name.
        /// </summary>
        private const string BEGIN_OPERATION_PREFFIX = "Begin";
        private const string END_OPERATION_PREFFIX = "End";

        /// <summary>
        /// Produces the CodeDOM unit for one contract: the generated client class, its synchronous
        /// wrappers, and a facade type that uses DecisionsFramework.SL.ServiceClientFactory.
        /// </summary>
        protected override CodeCompileUnit GenerateContractCode(Type contractType,string serviceName,  ContractDescription contract)
        {


            CodeCompileUnit compileUnit = new CodeCompileUnit();
            ServiceContractGenerator generator = new ServiceContractGenerator(compileUnit);
            // Maps the WCF contract namespace onto the CLR namespace of contractType, so the
            // generated types land in that namespace.
            generator.NamespaceMappings.Add(contract.Namespace, contractType.Namespace);
            // AsynchronousMethods yields the Begin/End pairs that MakeSilverLightFix pairs up, and
            // ClientClass yields the client class that FindClientType looks for.
            generator.Options = ServiceContractGenerationOptions.AsynchronousMethods | ServiceContractGenerationOptions.ClientClass;

            var contractTypeRef = generator.GenerateServiceContractType(contract);

            CodeTypeDeclaration clientType;

            // Without a generated client class there is nothing to fix up, so this is logged and
            // thrown.
            if (!CodeDOMHelper.FindClientType(compileUnit, contractTypeRef, out clientType))
            {
                if (log.IsErrorEnabled)
                    log.LogError(null, "no client type was generated for contract type " + contractTypeRef.BaseType);
                throw new Exception("no client type was generated for contract type " + contractTypeRef.BaseType);
            }


            try
            {
                MakeSilverLightFix(generator, clientType, contractTypeRef);
            }
            catch(Exception ex)
            {
                if (log.IsErrorEnabled)
                    log.LogError(null, ex, "error applying SilverLight fix to generated CodeCompileUnit");
                throw new Exception("error applying SilverLight fix to generated CodeCompileUnit", ex);
            }

            string clientTypeName;


            // Removes a trailing "Client" (6 characters). For example, "OrderServiceClient"
            // becomes "OrderService", so the class is renamed "OrderServiceWCFClient" and the
            // facade gets the name "OrderServiceClient".
            if (clientType.Name.EndsWith("Client"))
                clientTypeName = clientType.Name.Remove(clientType.Name.Length - 6);
            else
                clientTypeName = clientType.Name;
            
            clientType.Name = clientTypeName + "WCFClient";


            // Imports and the facade type are added only to the first namespace of the unit, which
            // must exist.
            compileUnit.Namespaces[0].Imports.Add(new CodeNamespaceImport("System"));
            compileUnit.Namespaces[0].Imports.Add(new CodeNamespaceImport("System.ServiceModel"));
            compileUnit.Namespaces[0].Imports.Add(new CodeNamespaceImport("DecisionsFramework"));

            try
            {
                // The facade receives the renamed client type and the contract reference. It is
                // named clientTypeName + "Client", so it takes over the client's name when that
                // name ended in "Client".
                compileUnit.Namespaces[0].Types.Add(
                    FaccadeCodeHelper.CreateFaccadeTypeDeclaration(
                        contractType,
                        serviceName,
                        contractTypeRef,
                        clientType,
                        "DecisionsFramework.SL.ServiceClientFactory",
                        clientTypeName + "Client",
                        true));
            }
            catch(Exception ex)
            {
                if (log.IsErrorEnabled)
                    log.LogError(null, ex, "error adding Faccade client class");
                throw new Exception("error adding Faccade client class", ex);
            }


            return compileUnit;

        }

        /// <summary>
        /// Adds a public synchronous method for each Begin/End operation pair on the generated
        /// client class, after running the Silverlight code-generation extension on the generator.
        /// </summary>
        private void MakeSilverLightFix(ServiceContractGenerator generator,
            CodeTypeDeclaration clientType, CodeTypeReference contractTypeRef)
        {

            if(log.IsDebugEnabled)
                log.LogDebug(null, "applying SilverLigth fix up.");


            // Hands the generator to the Silverlight extension before the client members are
            // scanned.
            WcfSilverlightCodeGenerationExtension extension = new WcfSilverlightCodeGenerationExtension();
            extension.ClientGenerated(generator);



            if (log.IsDebugEnabled)
                log.LogDebug(null, "Client type found {0}", clientType.Name);


            if (log.IsDebugEnabled)
                log.LogDebug(null, "parsing Async methods and creating Sync ones");

            // New methods are collected here and added only after both passes, because adding to
            // clientType.Members while enumerating it would break the enumeration.
            Dictionary<string, CodeMemberMethod> asyncMethods = new Dictionary<string,CodeMemberMethod>();
            List<CodeMemberMethod> membersToInsert = new List<CodeMemberMethod>();

            // First pass: indexes every Begin method by operation name; for example,
            // "BeginGetOrder" is stored as "GetOrder".
            foreach (var clientMember in clientType.Members)
            {
                if (!(clientMember is CodeMemberMethod))
                    continue;

                
                
                var meth = clientMember as CodeMemberMethod;



                if (meth.Name.StartsWith(BEGIN_OPERATION_PREFFIX))
                {
                    var operationName = meth.Name.Remove(0, BEGIN_OPERATION_PREFFIX.Length);



                    // Two Begin methods with the same operation name stop generation with an
                    // exception.
                    if (asyncMethods.ContainsKey(operationName))
                    {
                        if (log.IsErrorEnabled)
                            log.LogError(null, "duplicated operation found " + meth.Name);
                        throw new Exception("duplicated operation found " + meth.Name);
                    }

                    // The synchronous method drops the last two parameters of the Begin method,
                    // which the generated call fills with null, null, so fewer than two is
                    // rejected.
                    if (meth.Parameters.Count < 2)
                    {
                        if (log.IsErrorEnabled)
                            log.LogError(null, "begin method must contain at least 2 parameters");
                        throw new Exception("begin method must contain at least 2 parameters");
                    }


                    asyncMethods.Add(operationName, clientMember as CodeMemberMethod);

                }



            }

            // Second pass: each End method must have a Begin partner. A Begin method with no End
            // method gets no wrapper and raises no error.
            foreach (var clientMember in clientType.Members)
            {
                if (!(clientMember is CodeMemberMethod))
                    continue;
                

                var meth = clientMember as CodeMemberMethod;

                if (meth.Name.StartsWith(END_OPERATION_PREFFIX))
                {
                    var operationName = meth.Name.Remove(0, END_OPERATION_PREFFIX.Length);


                    if (asyncMethods.ContainsKey(operationName))
                    {
                        var beginMeth = asyncMethods[operationName];


                        if (log.IsDebugEnabled)
                            log.LogDebug(null, "creating sync method {0}", operationName);

                        CodeMemberMethod newMeth = new CodeMemberMethod();

                        try
                        {

                            newMeth.Name = operationName;

                            // Copies all but the last two Begin parameters. For example,
                            // BeginGetOrder(int id, AsyncCallback cb, object state) yields
                            // GetOrder(int id).
                            for (int i = 0; i < (beginMeth.Parameters.Count - 2); i++)
                            {
                                newMeth.Parameters.Add(beginMeth.Parameters[i]);
                            }

                            // The return type comes from the End method, because End is the call
                            // that yields the result.
                            newMeth.ReturnType = meth.ReturnType;
                            newMeth.Attributes = MemberAttributes.Public;

                            var snippetStmt = CreateSyncInvokeStatements(contractTypeRef.BaseType, beginMeth.Name, meth.Name, newMeth.Parameters, newMeth.ReturnType);
                            newMeth.Statements.AddRange(snippetStmt);

                        }
                        catch (Exception ex)
                        {
                            if (log.IsErrorEnabled)
                                log.LogError(null, ex, "error creating sync method " + operationName);
                            throw new Exception("error creating sync method " + operationName);
                        }

                        membersToInsert.Add(newMeth);
                        
                        
                    }
                    else
                    {
                        // An End method without a matching Begin method aborts generation.
                        if (log.IsErrorEnabled)
                            log.LogError(null, "end method found, begin method not found. operation " + operationName);
                        throw new Exception("end method found, begin method not found. operation " + operationName);
                    }

                }

            }

            if (log.IsDebugEnabled)
                log.LogDebug(null, "adding created sync methods to client type");

            // All wrappers are added at once, after enumeration has finished.
            clientType.Members.AddRange(membersToInsert.ToArray());

        }

        /// <summary>
        /// Builds the wrapper body as raw C# snippet statements: call Begin, then pass its
        /// IAsyncResult to End. For example, with contract IOrder and parameter id, the output is
        /// "System.IAsyncResult __asyncRes = ((IOrder)this).BeginGetOrder(id,null, null);" followed
        /// by "return ((IOrder)this).EndGetOrder(__asyncRes);".
        /// </summary>
        private CodeStatement[] CreateSyncInvokeStatements(string contractName,
            string beginMethodName,string endMethodName,
            CodeParameterDeclarationExpressionCollection parameters,
            CodeTypeReference returnTypeRef)
        {

            if (contractName == null)
                throw new ArgumentNullException("contractName");

            if (beginMethodName == null)
                throw new ArgumentNullException("beginMethodName");

            if (endMethodName == null)
                throw new ArgumentNullException("endMethodName");

            if (parameters == null)
                throw new ArgumentNullException("parameters");

            if (returnTypeRef == null)
                throw new ArgumentNullException("returnTypeRef");


            if (log.IsDebugEnabled)
                log.LogDebug(null, "creating sync invoke statements");

            List<CodeStatement> statements = new List<CodeStatement>();

            

            StringBuilder callBuilder = new StringBuilder();

            // Calls through the contract interface by casting this, using the contract's BaseType
            // name as given.
            callBuilder.AppendFormat("\t\t\tSystem.IAsyncResult __asyncRes = (({0})this).{1}(",contractName, beginMethodName);

            for(int i = 0 ; i < parameters.Count; i ++)
            {
                // Each name is followed by a comma, and the trailing "null, null" supplies the
                // last two arguments, so zero parameters gives "(null, null)".
                callBuilder.AppendFormat("{0},", parameters[i].Name);
            }

            callBuilder.AppendFormat("null, null);");

            statements.Add( new CodeSnippetStatement(callBuilder.ToString()));

                
            // Void is detected by comparing BaseType with "System.Void"; only non-void wrappers
            // return End's result.
            if (returnTypeRef != null && returnTypeRef.BaseType != typeof(void).FullName)
            {
                statements.Add(new CodeSnippetStatement(string.Format("\t\t\treturn (({0})this).{1}(__asyncRes);", contractName,endMethodName)));
            }
            else
                statements.Add(new CodeSnippetStatement(string.Format("\t\t\t(({0})this).{1}(__asyncRes);", contractName, endMethodName)));


            return statements.ToArray();

        }




    }
}
