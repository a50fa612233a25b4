using DecisionsFramework.Utilities.CodeGeneration;
using System.CodeDom;
using System.CodeDom.Compiler;
using DecisionsFramework;
using System.ServiceModel.Description;
using System.ServiceModel;
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.CSharp;
using DecisionsFramework.Utilities;
using System.ServiceModel.Channels;
using DecisionsFramework.ServiceLayer.Utilities;

namespace ZenreLia.ServicesClients.Generators
{
    public class DotNetServiceClientGenerator : AbstractServiceClientGenerator
    {
        private static Log log = new Log("Server");
        /// <summary>
        /// Short file names that CompileServicesClients loads and turns into full file paths. If
        /// any of them fails to load, compilation stops with an exception.
        /// </summary>
        private static string[] DotNetReferences = new []{"mscorlib.dll", "System.dll", "System.Runtime.Serialization.dll", "System.ServiceModel.dll"};

        /// <summary>
        /// May be null. When set, these references come first in the compile list, ahead of the
        /// framework assemblies.
        /// </summary>
        private readonly string[] customReferencedAssemblies;
			
        public DotNetServiceClientGenerator(string codeDir, string[] knownTypes, string[] customReferencedAssemblies)
            : base(codeDir, knownTypes)
        {
            this.customReferencedAssemblies = customReferencedAssemblies;

            log.LogDebug(null, "adding .NET mscorlib.dll types as knowntypes");
            // A failure is logged, then rethrown wrapped, so the generator is never built without
            // the core-library known types.
            try
            {
                AddKnownTypes(DotNetTypes.GetDotNetTypes());
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, "error adding .NET mscorlib.dll types as knowntypes");
                throw new Exception ("error adding .NET mscorlib.dll types as knowntypes", ex);
            }
        }
		
        /// <summary>
        /// The reference list is built in this order: custom references, then framework assembly
        /// locations, then referencedAssemblies. Duplicates are skipped by exact string match only.
        /// For example, "A.dll" twice is added once, but "A.dll" and a full path to the same file
        /// are both kept.
        /// </summary>
        protected override void CompileServicesClients(string codeDir, string[] referencedAssemblies, string outputAssemblyPath)
        {
            List<string> references = new List<string>();
            if(customReferencedAssemblies!=null)
				references.AddRange(customReferencedAssemblies);
            foreach(string asm in DotNetReferences)
            {
                // TryLoad returns null on failure rather than throwing. The null check turns that
                // into an exception.
                Assembly dotNetAsm = AssemblyHandling.TryLoad(asm);
                if(dotNetAsm==null)
                {
                    if(log.IsErrorEnabled) log.LogError(null, "could not load assembly " + asm);
                    throw new Exception("could not load assembly " + asm);
                }				
				references.Add(dotNetAsm.Location);
            }
            foreach(string asm in referencedAssemblies)
                if(!references.Contains(asm)) references.Add(asm);

            // Every *.cs file in codeDir is compiled for .NET 4.0. The inherited IncludeDebugInfo
            // setting decides whether debug information is emitted.
            CodeCompiler.CompileFromDirectory(codeDir, outputAssemblyPath, IncludeDebugInfo, TargetFramework.Net40, "*.cs", references.ToArray());            
        }

        protected override CodeCompileUnit GenerateContractCode(Type contractType, string serviceName, ContractDescription contract)
        {
			// generate the client class
            CodeCompileUnit compileUnit = new CodeCompileUnit();
            // The generator writes the contract interface and the proxy class straight into
            // compileUnit. The later lookups and additions rely on finding them there.
            ServiceContractGenerator svcGen = new ServiceContractGenerator(compileUnit);
            // add the namespace mapping for the contract namespace
            svcGen.NamespaceMappings.Add(contract.Namespace, contractType.Namespace);
            // set generator options to only build an implementation class
            svcGen.Options = ServiceContractGenerationOptions.ClientClass;
            
            //generate the service contract
            CodeTypeReference contractTypeRef = svcGen.GenerateServiceContractType(contract);
            // try to find the client proxy that was generated
            CodeTypeDeclaration clientTypeDecl;
            // FindClientType locates the proxy class that was generated for the contract. Without
            // a proxy no facade can be built, so the method throws.
            if (!CodeDOMHelper.FindClientType(compileUnit, contractTypeRef, out clientTypeDecl))
            {
                if(log.IsErrorEnabled) log.LogError(null, "no client type was generated for contract type " + contractTypeRef.BaseType);
                throw new Exception("no client type was generated for contract type " + contractTypeRef.BaseType);
            }
            // The facade inherits the proxy's original name. For example, "OrderServiceClient"
            // gives the base "OrderService": the proxy becomes "OrderServiceWCFClient" and the
            // facade becomes "OrderServiceClient". A name without the suffix, such as "Orders",
            // gives "OrdersWCFClient" and "OrdersClient".
            string faccadeClassName;
            //  cleanup name
            if (clientTypeDecl.Name.EndsWith("Client"))
                faccadeClassName = clientTypeDecl.Name.Remove(clientTypeDecl.Name.Length - "Client".Length);
            else
                faccadeClassName = clientTypeDecl.Name;
            clientTypeDecl.Name = faccadeClassName + "WCFClient";
            
            // Add the namspace import we'll need:
            compileUnit.Namespaces [0].Imports.Add (new CodeNamespaceImport ("System"));
            // The imports and the facade type all go into the unit's first namespace. The
            // generated snippets use EndpointAddress and Log unqualified, which is why these
            // imports are needed.
            compileUnit.Namespaces[0].Imports.Add(new CodeNamespaceImport("System.ServiceModel"));
            compileUnit.Namespaces[0].Imports.Add(new CodeNamespaceImport("DecisionsFramework"));
            
            // generate the FaccadeClass
            try
            {
                // "DecisionsFramework.ServiceClientFactory" is the type whose Binding and BaseUrl
                // the generated methods fall back on. Passing false for isSilverlight means
                // neither the retry nor the compression snippet is produced here.
                CodeTypeDeclaration faccadeTypeDecl = FaccadeCodeHelper.CreateFaccadeTypeDeclaration(contractType, serviceName, contractTypeRef, clientTypeDecl, "DecisionsFramework.ServiceClientFactory", faccadeClassName+"Client", false);
                compileUnit.Namespaces[0].Types.Add(faccadeTypeDecl);
            }
            catch(Exception ex)
            {
                if(log.IsErrorEnabled) log.LogError(null, ex, "error adding Faccade client class");
                throw new Exception("error adding Faccade client class", ex);
            }
            return compileUnit;
			
        }
    }
	
	/// <summary>
	/// Caches the full names of all types in the core library after the first call.
	/// </summary>
	internal class DotNetTypes
	{
		private static Log log = new Log(typeof(DotNetTypes));
        private static string[] mscorlibTypes;
		
		public static string[] GetDotNetTypes()
		{
			if(mscorlibTypes==null)
			{
				List<string> types = new List<string>();
				
				log.LogDebug(null, "getting all types in '{0}'", typeof(string).Assembly.FullName);				
				// typeof(string).Assembly is the core library. GetTypes also returns non-public
				// and nested types, so all of their names end up in the list.
				foreach(Type t in typeof(string).Assembly.GetTypes())
				{
					types.Add(t.FullName);
				}
				mscorlibTypes = types.ToArray();
			}
						
			return mscorlibTypes;
		} 		
	}
	
	internal static class FaccadeCodeHelper
	{
		/// <summary>
		/// The facade is built as a log field, a url field with its Url property, and a binding
		/// field with its Binding property. It then gets one wrapper method per public,
		/// non-constructor method of the proxy.
		/// </summary>
		public static CodeTypeDeclaration CreateFaccadeTypeDeclaration(Type contractType, string serviceName, CodeTypeReference contractTypeRef, CodeTypeDeclaration clientTypeDecl, string serviceClientFactoryFullName, string faccadeClassName, bool isSilverlight)
		{
			string contractNamespace = contractType.Namespace;
			
			CodeTypeDeclaration faccadeTypeDecl = new CodeTypeDeclaration(faccadeClassName);
			CodeMemberField log = new CodeMemberField("DecisionsFramework.Log", "log");
			// The generated log is named after the facade class, so log lines can be told apart
			// per client.
			log.InitExpression = new CodeSnippetExpression(string.Format("new DecisionsFramework.Log(\"{0}\")", faccadeClassName));
			faccadeTypeDecl.Members.Add(log);

			// When Url is left null, the generated methods use the factory's BaseUrl plus the
			// cleaned service name.
			CodeMemberField url = new CodeMemberField(typeof(string), "url");
			CodeMemberProperty urlProperty = new CodeMemberProperty();
			urlProperty.Attributes = MemberAttributes.Public;
			urlProperty.Name = "Url";
			urlProperty.Type = new CodeTypeReference(typeof(string));
			urlProperty.HasGet = true;
			urlProperty.HasSet = true;
			urlProperty.GetStatements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "url")));
			urlProperty.SetStatements.Add(new CodeAssignStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "url"), new CodePropertySetValueReferenceExpression()));
			
			faccadeTypeDecl.Members.Add(url);
			faccadeTypeDecl.Members.Add(urlProperty);
			
			// When Binding is left null, the generated methods fall back to the factory's Binding.
			CodeMemberField binding = new CodeMemberField(typeof(System.ServiceModel.Channels.Binding), "binding");
			CodeMemberProperty bindingProperty = new CodeMemberProperty();
			bindingProperty.Attributes = MemberAttributes.Public;
			bindingProperty.Name = "Binding";
			bindingProperty.Type = new CodeTypeReference(typeof(System.ServiceModel.Channels.Binding));
			bindingProperty.HasGet = true;
			bindingProperty.HasSet = true;
			bindingProperty.GetStatements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "binding")));
			bindingProperty.SetStatements.Add(new CodeAssignStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "binding"), new CodePropertySetValueReferenceExpression()));
			
			faccadeTypeDecl.Members.Add(binding);
			faccadeTypeDecl.Members.Add(bindingProperty);
			
			// The reflected contract methods are only consulted in the Silverlight branch, where
			// they supply the retry and compression attributes.
			MethodInfo[] contractMethods = contractType.GetMethods();
			foreach(CodeTypeMember member in clientTypeDecl.Members)
			{
				// Only public methods are wrapped. Fields, properties and constructors of the
				// proxy are passed over.
				if((member.Attributes & MemberAttributes.Public)!=MemberAttributes.Public) continue;
				if(!(member is CodeMemberMethod)) continue;
				if(member is CodeConstructor) continue;
				CodeMemberMethod method = member as CodeMemberMethod;

                bool isRetrySafe = false;
                bool compressReply = false;
				
				// Outside this branch both flags stay false, so CreateFaccadeMethod never receives
				// a retry request it would reject.
				if(isSilverlight)
				{
					// skip the generated Begin/End pairs and the open/close helpers
					if(method.ReturnType != null && method.ReturnType.BaseType == typeof(IAsyncResult).FullName) continue;
					if(method.Parameters.Count > 0 && method.Parameters[0].Type.BaseType == typeof(IAsyncResult).FullName) continue;
					if(method.Name == "OpenAsync" || method.Name == "CloseAsync") continue;

					// The match is made by name only, taking the first contract method carrying
					// OperationContractAttribute. Overloads that share a name therefore all take
					// that method's flags.
					MethodInfo wcfMethodInfo = contractMethods.FirstOrDefault(m => string.Equals(m.Name, method.Name) && m.GetCustomAttributes(typeof(OperationContractAttribute), false).Length > 0);
					if(wcfMethodInfo != null)
					{
						isRetrySafe = wcfMethodInfo.GetCustomAttributes(typeof(MethodRetrySafeAttribute), false).Length > 0;
						compressReply = wcfMethodInfo.GetCustomAttributes(typeof(MethodCompressReplyAttribute), false).Length > 0;
					}
				}
				// The proxy type name is built from contractType.Namespace. This relies on the
				// namespace mapping set in GenerateContractCode having placed the proxy in that
				// namespace.
				faccadeTypeDecl.Members.Add(CreateFaccadeMethod(contractNamespace + "." + clientTypeDecl.Name, serviceName, method, contractTypeRef.BaseType, serviceClientFactoryFullName, isSilverlight, isRetrySafe, compressReply));
			}
			return faccadeTypeDecl;
		}

        private static CodeMemberMethod CreateFaccadeMethod(string wcfClientTypeName, string serviceName, CodeMemberMethod method, string contractTypeName, string serviceClientFactoryFullName, bool isSilverlight, bool createRetrySnippet, bool createCompressSnippet)
        {
            // Retry wrapping is only built for the asynchronous Begin/End call shape.
            if (!isSilverlight && createRetrySnippet)
                throw new NotSupportedException("Retry snippet is supported for silverlight methods only");
            CodeMemberMethod faccadeMethod = new CodeMemberMethod();
            faccadeMethod.Attributes = MemberAttributes.Public;
            faccadeMethod.Name = method.Name;
            faccadeMethod.ReturnType = method.ReturnType;
            faccadeMethod.Parameters.AddRange(method.Parameters);
            string invokeMethod;
            if (isSilverlight)
            {
                // Example: Foo(int a) returning int gives "IAsyncResult result =
                // client.BeginFoo(a,null, null);" followed by "return client.EndFoo(result);". A
                // void method instead calls EndFoo and then returns explicitly.
                invokeMethod = string.Format("IAsyncResult result = client.Begin{0};", BuildInvokation(method, true)) + Environment.NewLine;
                if (method.ReturnType != null && method.ReturnType.BaseType != typeof(void).FullName)
                    invokeMethod += string.Format("return client.End{0}(result);", method.Name);
                else
                    invokeMethod = invokeMethod + string.Format("client.End{0}(result);", method.Name) + Environment.NewLine + "return;";
            }
            else
            {
                // Example: Foo(int a) gives "client.Foo(a);". A non-void method gets the "return "
                // prefix.
                invokeMethod = string.Format("client.{0};", BuildInvokation(method, false));
                if (method.ReturnType != null && method.ReturnType.BaseType != typeof(void).FullName)
                    invokeMethod = "return " + invokeMethod;
            }
            // The retry loop counts each attempt and ends by returning from inside the try. On an
            // exception, CallRetryController.MustRetry decides whether to loop again; when it
            // returns false, the original exception is rethrown.
            string invokeRetryPre = "int attemptsMade = 0;" + Environment.NewLine + "do { "+ Environment.NewLine + "try {" + Environment.NewLine + "attemptsMade++;" + Environment.NewLine;
            string invokeRetryPost = "} catch(Exception cex) { if (global::DecisionsFramework.SL.Utilities.CallRetryController.Instance.MustRetry(cex, attemptsMade, \"" + contractTypeName + "\", \"" + method.Name + "\") == false) throw;  }" + Environment.NewLine
                + "} while (true); " + Environment.NewLine;
            // Placed at the end of the generated finally block, so Done runs on every exit,
            // whether by success or by error.
            string invokeRetryDone = "global::DecisionsFramework.SL.Utilities.CallRetryController.Instance.Done(\"" + contractTypeName + "\", \"" + method.Name + "\");" + Environment.NewLine;

            string clientInit;
            if (createCompressSnippet)
            {
                // The compressed variant adds an empty "APIKey" address header to the endpoint. It
                // then attaches custom serialization to the concrete proxy's Endpoint, which is
                // why client is cast to the proxy type.
                clientInit = contractTypeName + " client = new " + wcfClientTypeName + "(binding, new EndpointAddress(new Uri(serviceUrl), System.ServiceModel.Channels.AddressHeader.CreateAddressHeader(\"APIKey\", string.Empty, string.Empty)));"
                    + Environment.NewLine
                    + "    DecisionsFramework.SL.ServiceClientFactory.AttachCustomSerialization(((" + wcfClientTypeName + ")client).Endpoint);";
            }
            else
            {
                clientInit = String.Format("{0} client = new {1}(binding, new EndpointAddress(serviceUrl));",
                    contractTypeName, wcfClientTypeName);
            }


            // Braces are doubled because the text goes through string.Format. The client is
            // declared before the try, so the finally block can close it. A faulted channel is
            // aborted instead of closed, and a failed Close also falls back to Abort.
            string snippet = string.Format(@"string callid = ClientsProfiler.CreateApiCall(""{0}"",""{1}"");
System.ServiceModel.Channels.Binding binding;
if (this.Binding == null)
  binding = {2}.Binding;
else
  binding = this.Binding;
string serviceUrl;
if (this.Url == null)
  serviceUrl = {2}.BaseUrl + ""{3}"";
else
  serviceUrl = this.Url;
{4}
    DateTime start = DateTime.Now;
try{{
{5}    log.LogDebug(null, ""[CLIENT] [{1}] calling"");
ClientsProfiler.CallingApi(callid);
    {6}
{7}}}catch(Exception ex){{
    log.LogError(null, ex, ""[CLIENT] [{1}] error calling"");
    throw;
}} finally {{
    log.LogDebug(null, ""[CLIENT] [{1}] [END] : ""+Math.Round((DateTime.Now-start).TotalSeconds, 2)+""s"");
ClientsProfiler.Done(callid);
System.ServiceModel.ICommunicationObject clientChannel = client as System.ServiceModel.ICommunicationObject;
if (clientChannel != null) {{
  if (clientChannel.State == System.ServiceModel.CommunicationState.Faulted) clientChannel.Abort();
  else {{ try {{ clientChannel.Close(); }} catch {{ clientChannel.Abort(); }} }}
}}
{8}}}
",
                contractTypeName,
                method.Name,
                serviceClientFactoryFullName,
				StringUtils.StripInvalidCharactersFromLanguageName(serviceName),
                clientInit,
                createRetrySnippet ? invokeRetryPre : "",
                invokeMethod,
                createRetrySnippet ? invokeRetryPost : "",
                createRetrySnippet ? invokeRetryDone : ""
                );

            faccadeMethod.Statements.Add(new CodeSnippetStatement(snippet));
            return faccadeMethod;
        }

        /// <summary>
        /// Example: Foo(int a, out string b) gives "Foo(a,out b)" in the normal case. In the
        /// Silverlight case it gives "Foo(a,out b,null, null)", where the two nulls fill the
        /// callback and state arguments.
        /// </summary>
        private static string BuildInvokation(CodeMemberMethod method, bool isSilverlight)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}(", method.Name);
            foreach (CodeParameterDeclarationExpression param in method.Parameters)
            {
                sb.AppendFormat("{0}{1},", param.Direction == FieldDirection.Out ? "out " : (param.Direction == FieldDirection.Ref ? "ref " : ""), param.Name);
            }
            if (isSilverlight)
                sb.Append("null, null)");
            else
            {
                // The trailing comma exists only when there was at least one parameter. A
                // parameterless method gives "Foo()".
                if (method.Parameters.Count > 0)
                    sb.Remove(sb.Length - 1, 1);
                sb.Append(")");
            }
            return sb.ToString();
        }
	}
}
