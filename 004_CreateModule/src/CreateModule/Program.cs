/*
 * Builds a Decisions module package (a zip) or generates .NET and Silverlight service client
 * assemblies, depending on which mode switch is on the command line. Main registers an assembly
 * resolver and turns exceptions into exit codes. Run collects options from an environment
 * variable, the arguments and an optional XML build file, then fixes the client framework dll
 * paths and turns dependencies into directories before dispatching to one mode. In module mode,
 * CreateModule copies resources into a temporary directory under fixed subfolder names and
 * generates clients into it. It then writes Module.xml, Module.DataTypes and Components.xml and
 * zips the directory. A single CreateModuleInfo and a warnings list are passed through every step,
 * and fields such as OutputDirectory, ServicesDlls and Clients.References are rewritten between
 * steps, so the order of calls matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DecisionsFramework;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Services.Module;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.Utilities;
using ZenreLia.ServicesClients;
using Decisions.CLI.Host.Utilities;
using System.Reflection;


namespace CreateModule {
	/// <summary>
	/// All members are static. The shared log and the CreateModuleInfo instance passed from method
	/// to method are the only state that carries between steps.
	/// </summary>
	class Program {

		static DecisionsFramework.Log log = new Log(typeof(Program));

		/// <summary>
		/// Returns 0 when there are no arguments (after printing usage) or when Run completes.
		/// Returns 1 for each of the three exception types handled here. Any other exception type
		/// thrown by Run is not caught here.
		/// </summary>
		static int Main( string[] args ) {
			// Registered before any other work, so every later assembly load that fails in this
			// process, including loads by the client generators, goes through
			// AssemblyHandling.AssembyResolve.
			AppDomain.CurrentDomain.AssemblyResolve += AssemblyHandling.AssembyResolve;
			ShowHeader();

			// With an empty argument array nothing is built and the process still exits with 0.
			if (args.Length == 0) {
				ShowUsage();
			}
			else {
				try {
					Run(args);
				}
				catch (WarningsException we) {
					// Run throws WarningsException only after the build and its cleanup have
					// finished without error, so the outputs already exist when this exit code 1
					// is returned.
					log.LogError( null, we, String.Format("Error : Warnings where found. (and {0} was passed in)", ArgsParser.SwitchFailIfWarning));
					Console.WriteLine("Error : Warnings where found. (and {0} was passed in)", ArgsParser.SwitchFailIfWarning);
					return 1;
				}
				catch (InvalidSyntaxException ise) {
					// The arguments are joined with single spaces into the log entry, and usage is
					// printed again after the message.
					log.LogError( null, ise, String.Format("Error : Invalid syntax. \r\nMessage : {0}\r\nArgs : {1}", ise.Message, String.Join(" ", args ?? new String[0])));
					ShowUsage();
					return 1;
				}
				catch (ToolException te) {
					// Only the message is printed, followed by a blank line. No usage text is
					// shown for this failure type.
					log.LogError( null, te);
					if (te.Message != null)
						Console.WriteLine(te.Message);
					Console.WriteLine();
					return 1;
				}
			}
			return 0;
		}

		private static void ShowHeader() {
			Console.WriteLine();
			Console.WriteLine("Modules Builder Command-Line Tool");
			Console.WriteLine();
		}

		/// <summary>
		/// Prints one synopsis per mode switch, then the resource source switches, the dependency
		/// switch and the fail-on-warning switch. The switch texts are taken from ArgsParser
		/// constants.
		/// </summary>
		private static void ShowUsage() {
			Console.WriteLine("Usage:");
			Console.WriteLine();
			Console.WriteLine("CreateModule.exe {0} <moduleName> -output <outputDirectory> [-resourcetype <source>] [-buildfile <file>] -sdk <path>", ArgsParser.SwitchBuildModule);
			Console.WriteLine();
			Console.WriteLine("CreateModule.exe {0} <moduleName> -output <outputDirectory> -services <source> [-buildfile <file>] -sdk <path>", ArgsParser.SwitchBuildNetClients);
			Console.WriteLine();
			Console.WriteLine("CreateModule.exe {0} <moduleName> -output <outputDirectory> -services <source> [-buildfile <file>] -sdk <path>", ArgsParser.SwitchBuildSlClients);
			Console.WriteLine();
			Console.WriteLine("CreateModule.exe {0} <moduleName> -output <outputDirectory> -services <source> [-buildfile <file>] -sdk <path>", ArgsParser.SwitchBuildClients);
			Console.WriteLine();
			Console.WriteLine("CreateModule.exe {0} <assemblyPath> -output <outputDirectory> [-buildfile <file>] -sdk <path>", ArgsParser.SwitchBuildRuntimeAssemblyClients);
			Console.WriteLine();
			Console.WriteLine("\t<source> : [<pattern0>, <pattern1>, ..., <patternN>]");
			Console.WriteLine();
			Console.WriteLine();
			Console.WriteLine("\tSources:");
			Console.WriteLine();
			Console.WriteLine("\t\t{0} <source>\t:   includes services dlls", ArgsParser.SwitchServices);
			Console.WriteLine("\t\t{0} <source>\t:   includes cli dlls", ArgsParser.SwitchCliLibs);
			Console.WriteLine("\t\t{0} <source>\t:   includes silverlight dlls", ArgsParser.SwitchSilverlightLibs);
			Console.WriteLine("\t\t{0} <source>\t:   includes components dlls", ArgsParser.SwitchComponentsLibs);
			Console.WriteLine("\t\t{0} <source>\t:   includes web dlls", ArgsParser.SwitchWebLibs);
			Console.WriteLine("\t\t{0} <source>\t:   includes web pages files", ArgsParser.SwitchWebPages);
			Console.WriteLine("\t\t{0} <source>\t:   includes agent dlls", ArgsParser.SwitchAgentLibs);
			Console.WriteLine("\t\t{0} <source>\t:   includes scripts", ArgsParser.SwitchScripts);
			Console.WriteLine("\t\t{0} <source>\t:   includes sql scripts", ArgsParser.SwitchMsSql);
			Console.WriteLine("\t\t{0} <source>\t:   includes sql scripts", ArgsParser.SwitchMySql);
			Console.WriteLine("\t\t{0} <source>\t:   includes sql scripts", ArgsParser.SwitchAzure);
			Console.WriteLine("\t\t{0} <source>\t:   includes objects to import", ArgsParser.SwitchObjects);
			Console.WriteLine();
			Console.WriteLine("\tModules Dependencies:");
			Console.WriteLine();
			Console.WriteLine("\t\t{0} <moduledir1> <moduledir2>...<moduledirN> \t:   referenced modules", ArgsParser.SwitchReferencedModule);
			Console.WriteLine();
			Console.WriteLine("\tMore Options:");
			Console.WriteLine();
			Console.WriteLine("\t\t{0} \t\t:   fail is there's any warning", ArgsParser.SwitchFailIfWarning);
			Console.WriteLine();
			Console.WriteLine();

		}

		/// <summary>
		/// Deserializes the whole CreateModuleInfo from XML. A missing file raises a general
		/// Exception before any stream is opened.
		/// </summary>
		private static CreateModuleInfo ReadBuildInfo(string buildFile) {
			if (buildFile == null)
				throw new ArgumentNullException("buildFile");

			if (!File.Exists(buildFile))
				throw new Exception(String.Format("build file '{0}' does not exist", buildFile));

			//read the build info
			Stream file = File.OpenRead(buildFile);
			try {
				XmlSerializer xs = new XmlSerializer(typeof(CreateModuleInfo));
				return (CreateModuleInfo)xs.Deserialize(file);
			}
			finally { 
				// An error while closing is logged instead of thrown, so it cannot replace the
				// deserialized result or an exception that is already propagating out of the try
				// block.
				try {
					file.Close();
				}
				catch(Exception e) {
					log.LogError(null, e, String.Format("Error closing file stream for build file '{0}'",buildFile));
				}
			}
		}

		/// <summary>
		/// Fills the five client framework paths in createInfo.Clients. When the sdk switch is
		/// present, only that value is used and the three individual directory switches are
		/// ignored. Only the first value of each switch is read.
		/// </summary>
		private static void SetClientsAssemblies(Dictionary<string, Option> options, CreateModuleInfo createInfo) {
			// Without the sdk switch, each of the three directory switches sets only its own
			// paths, and the rest keep whatever the build file or the option mapping gave them.
			if (!options.HasValue(ArgsParser.SwitchSdk)) {
				if (options.HasValue( ArgsParser.SwitchSlSdkdir ))
					createInfo.Clients.SilverLightsSDKAssembliesPath = options[ArgsParser.SwitchSlSdkdir].Values[0];

				if (options.HasValue( ArgsParser.SwitchFrontendClientsdir )) {
					createInfo.Clients.DotNetFrontendFrameworkDll = System.IO.Path.Combine(options[ArgsParser.SwitchFrontendClientsdir].Values[0], "DecisionsFramework.Net.dll");
					createInfo.Clients.SLFrontendFrameworkDll = System.IO.Path.Combine(options[ArgsParser.SwitchFrontendClientsdir].Values[0], "DecisionsFramework.SL.dll");
				}
				
				if(options.HasValue(ArgsParser.SwitchCoreClientsdir)) {
					createInfo.Clients.DotNetCoreDll = System.IO.Path.Combine(options[ArgsParser.SwitchCoreClientsdir].Values[0], "CoreServicesClients.Net.dll");
					createInfo.Clients.SLCoreDll = System.IO.Path.Combine(options[ArgsParser.SwitchCoreClientsdir].Values[0], "CoreServicesClients.SL.dll");
				}

			} else {
			
				var sdkDir = options[ArgsParser.SwitchSdk].Values[0];
				// Example: with sdk "C:\sdk" this gives
				// C:\sdk\Frontend/.Net\DecisionsFramework.Net.dll. Path.Combine keeps the forward
				// slashes inside the fixed subpath.
				createInfo.Clients.DotNetFrontendFrameworkDll = System.IO.Path.Combine( System.IO.Path.Combine(sdkDir, "Frontend/.Net"), "DecisionsFramework.Net.dll"  );
				createInfo.Clients.DotNetCoreDll = System.IO.Path.Combine( System.IO.Path.Combine(sdkDir, "Frontend/.Net"), "CoreServicesClients.Net.dll" );
				createInfo.Clients.SLFrontendFrameworkDll = System.IO.Path.Combine( System.IO.Path.Combine(sdkDir, "Frontend/Silverlight"), "DecisionsFramework.SL.dll" );
				createInfo.Clients.SLCoreDll = System.IO.Path.Combine( System.IO.Path.Combine(sdkDir, "Frontend/Silverlight"), "CoreServicesClients.SL.dll" );
				createInfo.Clients.SilverLightsSDKAssembliesPath = System.IO.Path.Combine( sdkDir, "Frontend/Silverlight/Silverlight SDK" );
			}
		}

		/// <summary>
		/// Checks only the two .NET client framework dlls. A blank path raises
		/// InvalidSyntaxException, while a path to a file that is absent raises a general
		/// Exception.
		/// </summary>
		private static void ValidateNetClientsAssemblies(CreateModuleInfo createModuleInfo) {

			if (String.IsNullOrEmpty(createModuleInfo.Clients.DotNetFrontendFrameworkDll))
				throw new InvalidSyntaxException(String.Format("{0} location must be specified", "DecisionsFramework.Net.dll"));
			if (!File.Exists(createModuleInfo.Clients.DotNetFrontendFrameworkDll))
				throw new Exception(String.Format("File {0} was not found", createModuleInfo.Clients.DotNetFrontendFrameworkDll));

			if (String.IsNullOrEmpty(createModuleInfo.Clients.DotNetCoreDll))
				throw new InvalidSyntaxException(String.Format("{0} location must be specified", "CoreServicesClients.Net.dll"));
			if (!File.Exists(createModuleInfo.Clients.DotNetCoreDll))
				throw new Exception(String.Format("File {0} was not found", createModuleInfo.Clients.DotNetCoreDll));
		}

		/// <summary>
		/// Same checks for the two Silverlight dlls, plus the Silverlight SDK path, which must be
		/// an existing directory rather than a file.
		/// </summary>
		private static void ValidateSLClientsAssemblies(CreateModuleInfo createModuleInfo) {
			if (String.IsNullOrEmpty(createModuleInfo.Clients.SLFrontendFrameworkDll))
				throw new InvalidSyntaxException(String.Format("{0} location must be specified", "DecisionsFramework.SL.dll"));
			if (!File.Exists(createModuleInfo.Clients.SLFrontendFrameworkDll))
				throw new Exception(String.Format("File {0} was not found", createModuleInfo.Clients.SLFrontendFrameworkDll));

			if (String.IsNullOrEmpty(createModuleInfo.Clients.SLCoreDll))
				throw new InvalidSyntaxException(String.Format("{0} location must be specified", "CoreServicesClients.SL.dll"));
			if (!File.Exists(createModuleInfo.Clients.SLCoreDll))
				throw new Exception(String.Format("File {0} was not found", createModuleInfo.Clients.SLCoreDll));

			if(String.IsNullOrEmpty(createModuleInfo.Clients.SilverLightsSDKAssembliesPath))
				throw new InvalidSyntaxException("Silverlight SDK directory must be specified");
			if (!Directory.Exists(createModuleInfo.Clients.SilverLightsSDKAssembliesPath))
				throw new Exception(String.Format("Directory {0} was not found", createModuleInfo.Clients.SilverLightsSDKAssembliesPath));
			
		}


		/// <summary>
		/// Runtime-assembly mode needs the .NET and Silverlight dlls, an output directory that
		/// already exists, and the assembly named by the first value of the mode switch.
		/// </summary>
		private static void ValidateBuildRuntimeAssemblyClients(Dictionary<string, Option> options, CreateModuleInfo createModuleInfo) {
			ValidateNetClientsAssemblies(createModuleInfo);
			ValidateSLClientsAssemblies(createModuleInfo);

			//output directory
			if (String.IsNullOrEmpty(createModuleInfo.OutputDirectory))
				throw new Exception("Output directory must be specified");
			if (!Directory.Exists(createModuleInfo.OutputDirectory))
				throw new Exception(String.Format("Output directory '{0}' does not exist", createModuleInfo.OutputDirectory));

			//assembly
			var assemblyPath = options[ArgsParser.SwitchBuildRuntimeAssemblyClients].Values[0];
			if (!File.Exists(assemblyPath))
				throw new Exception(String.Format("Assembly '{0}' was not found", assemblyPath));
		}

		/// <summary>
		/// Module mode checks the client framework dlls only when services dlls are listed, because
		/// clients are generated only in that case.
		/// </summary>
		private static void ValidateBuildModule(CreateModuleInfo createModuleInfo) {

			// IsEmpty is called on ServicesDlls here, so the array must be set before validation.
			if (!createModuleInfo.Resources.ServicesDlls.IsEmpty()) {
				ValidateNetClientsAssemblies(createModuleInfo);
				ValidateSLClientsAssemblies(createModuleInfo);
			}


			if (String.IsNullOrEmpty(createModuleInfo.OutputDirectory))
				throw new Exception("Output directory must be specified");
			if (!Directory.Exists(createModuleInfo.OutputDirectory))
				throw new Exception(String.Format("Output directory '{0}' does not exist", createModuleInfo.OutputDirectory));

			// Unlike the client modes, module mode reports a missing output directory or module
			// name as a general Exception, not as InvalidSyntaxException.
			if (String.IsNullOrEmpty(createModuleInfo.ModuleName))
				throw new Exception("Module name directory must be specified");
		}

		/// <summary>
		/// Silverlight-only client mode. The .NET framework dlls are not required here.
		/// </summary>
		private static void ValidateBuildSLClient(CreateModuleInfo createModuleInfo) {
			ValidateSLClientsAssemblies(createModuleInfo);


			//output directory
			if (String.IsNullOrEmpty(createModuleInfo.OutputDirectory))
				throw new InvalidSyntaxException("Output directory must be specified");
			if (!Directory.Exists(createModuleInfo.OutputDirectory))
				throw new Exception(String.Format("Output directory '{0}' does not exist", createModuleInfo.OutputDirectory));

			if (String.IsNullOrEmpty(createModuleInfo.ModuleName))
				throw new InvalidSyntaxException("Module name directory must be specified");
			// The services list is checked only for having entries. Wildcard sources are expanded
			// and checked later by GetResources in Run.
			if (createModuleInfo.Resources.ServicesDlls.IsEmpty())
				throw new InvalidSyntaxException("At least one service dll must be specified");
		}

		/// <summary>
		/// Combined client mode checks both platforms because it runs both generators in turn.
		/// </summary>
		private static void ValidateBuildClients(CreateModuleInfo createModuleInfo) {
			ValidateNetClientsAssemblies(createModuleInfo);
			ValidateSLClientsAssemblies(createModuleInfo);

			//output directory
			if (String.IsNullOrEmpty(createModuleInfo.OutputDirectory))
				throw new InvalidSyntaxException("Output directory must be specified");
			if (!Directory.Exists(createModuleInfo.OutputDirectory))
				throw new Exception(String.Format("Output directory '{0}' does not exist", createModuleInfo.OutputDirectory));

			if (String.IsNullOrEmpty(createModuleInfo.ModuleName))
				throw new InvalidSyntaxException("Module name directory must be specified");
			if (createModuleInfo.Resources.ServicesDlls.IsEmpty())
				throw new InvalidSyntaxException("At least one service dll must be specified");
		}

		/// <summary>
		/// .NET-only client mode. The Silverlight paths are not required here.
		/// </summary>
		private static void ValidateBuildNetClient(CreateModuleInfo createModuleInfo) {
			ValidateNetClientsAssemblies(createModuleInfo);


			//output directory
			if (String.IsNullOrEmpty(createModuleInfo.OutputDirectory))
				throw new InvalidSyntaxException("Output directory must be specified");
			if (!Directory.Exists(createModuleInfo.OutputDirectory))
				throw new Exception(String.Format("Output directory '{0}' does not exist", createModuleInfo.OutputDirectory));

			if (String.IsNullOrEmpty(createModuleInfo.ModuleName))
				throw new InvalidSyntaxException("Module name directory must be specified");
			if (createModuleInfo.Resources.ServicesDlls.IsEmpty())
				throw new InvalidSyntaxException("At least one service dll must be specified");
		}


		/// <summary>
		/// Replaces each listed resource array with the transformed copy. ComponentsDlls is not
		/// part of the list, so its entries stay relative and are later joined with the staged
		/// Silverlight directory. Select is called on each array directly, so none of them may be
		/// null.
		/// </summary>
		private static void TransformResources(CreateModuleInfo createModuleInfo, Func<string, string> transform )
		{
			createModuleInfo.Resources.AgentDlls = createModuleInfo.Resources.AgentDlls.Select(transform).ToArray();
			createModuleInfo.Resources.CliDlls = createModuleInfo.Resources.CliDlls.Select(transform).ToArray();
			createModuleInfo.Resources.InstallScript = createModuleInfo.Resources.InstallScript.Select(transform).ToArray();
			createModuleInfo.Resources.MsSqlScript = createModuleInfo.Resources.MsSqlScript.Select(transform).ToArray();
			createModuleInfo.Resources.AzureScript = createModuleInfo.Resources.AzureScript.Select(transform).ToArray();
			createModuleInfo.Resources.MySqlScript = createModuleInfo.Resources.MySqlScript.Select(transform).ToArray();
			createModuleInfo.Resources.OracleScript = createModuleInfo.Resources.OracleScript.Select(transform).ToArray();
			createModuleInfo.Resources.ObjectsToImport = createModuleInfo.Resources.ObjectsToImport.Select(transform).ToArray();
			createModuleInfo.Resources.ServicesDlls = createModuleInfo.Resources.ServicesDlls.Select(transform).ToArray();
			createModuleInfo.Resources.SilverlightDlls = createModuleInfo.Resources.SilverlightDlls.Select(transform).ToArray();
			createModuleInfo.Resources.WebDlls = createModuleInfo.Resources.WebDlls.Select(transform).ToArray();
			createModuleInfo.Resources.WebPages = createModuleInfo.Resources.WebPages.Select(transform).ToArray();
			createModuleInfo.Resources.MvcViews = createModuleInfo.Resources.MvcViews.Select(transform).ToArray();
			createModuleInfo.Resources.MvcDlls = createModuleInfo.Resources.MvcDlls.Select(transform).ToArray();
		}

		/// <summary>
		/// merge all resources with a vars
		/// </summary>
		/// <param name="vars"></param>
		/// <param name="createModuleInfo"></param>
		private static void MergeResources(Dictionary<string,string> vars, CreateModuleInfo createModuleInfo)
		{
			// Example: with vars {output: "C:\out"}, an entry "$(output)\a.dll" becomes
			// "C:\out\a.dll".
			TransformResources(createModuleInfo, s => Merge(vars, s));
		}

		/// <summary>
		/// changes each relative resources path to an absolute path relative to the baseDir
		/// </summary>
		/// <param name="createModuleInfo"></param>
		/// <param name="baseDir"></param>
		private static void ChangeResourcesPath(CreateModuleInfo createModuleInfo, string baseDir)
		{
			// Example: with baseDir "C:\build", "bin\a.dll" becomes "C:\build\bin\a.dll", while
			// "D:\lib\b.dll" is rooted and kept as is.
			TransformResources( createModuleInfo, s => (Path.IsPathRooted(s) ? s : Path.Combine(baseDir, s)));
		}

		/// <summary>
		/// Scans for $(name) references and copies the text between them unchanged. A known name is
		/// replaced by its value; an unknown or empty name is left in place. An opening "$(" with
		/// no later ")" stops the scan, and the rest of the text is copied verbatim. Replacement
		/// values are not scanned again, so nested substitution does not happen.
		/// </summary>
		private static string Merge(Dictionary<string,string> variables, string text)
		{
			var merged = "";
			int offset = 0;
			int copyStart = 0;
			// The scan stops while three characters remain. The shortest useful reference, "$(x)",
			// has four characters, so a reference that starts at Length-4 is still examined.
			while( offset < text.Length - 3 )
			{
				// if finding an opening var $(
				if (text[offset] == '$' && text[offset + 1] == '(')
				{
					// find the closing parentheses from that start point to escape nested vars
					var closingParenthesesIndex = text.IndexOf(')', offset+2);
					if (closingParenthesesIndex == -1)
						break;

					// get var name
					var varName = text.Substring(offset+2, closingParenthesesIndex-(offset+2));
					// Example: "a$()b" yields an empty name, so nothing is replaced and scanning
					// resumes after the ")".
					if (!String.IsNullOrEmpty(varName))
					{
						// if variable name is valid
						if (variables.ContainsKey(varName))
						{
							// The literal text since the last replacement and the value are
							// appended, and copyStart then skips the whole reference. For an
							// unknown name copyStart does not move, so the reference text is
							// copied later with the surrounding literal.
							merged += text.Substring(copyStart, offset-copyStart) + variables[varName];
							copyStart = closingParenthesesIndex + 1;
							
						}
					}
					// Resuming after the ")" means a "$(" inside a reference that was just
					// examined is not scanned again.
					offset = closingParenthesesIndex + 1;
				}
				else
					++offset;
			}
			// Appends the tail. When nothing was replaced this is the whole input, so text without
			// references comes back equal to itself.
			merged += text.Substring(copyStart);

			return merged;
		}

		/// <summary>
		/// Option sources are layered in this order: the environment variable first, then the
		/// parsed arguments, then, if given, the build file (rebased and merged). Options mapping,
		/// client dll paths and dependency setup follow, then exactly one mode branch runs.
		/// Exceptions other than ToolException are logged and rewrapped as ToolException.
		/// </summary>
		static void Run( string[] args ) {
			Dictionary<string, Option> options = new Dictionary<string, Option>();
			// check if any enviroment variables need to be added to the things
			var envVar = Environment.GetEnvironmentVariable("decbuildmulticore");
			if (envVar != null)
			{
				options["-parallel"] = new Option("-parallel", new String[] {envVar});
				Console.WriteLine("Enviroment Variable {0} = {1}", "decbuildmulticore", envVar);
			}

			// Collects warning texts from GetResources across the whole run. The list is checked
			// only after the build and cleanup.
			List<String> warnings = new List<string>();

			//parse arguments

			foreach (var o in ArgsParser.ParseArgs(args)) {
				// Later occurrences of a switch overwrite earlier ones, because the dictionary is
				// keyed by option name.
				options[o.Name] = o;
			}

			//create temp directory for dependancies
			var dependenciesTempDir = FileUtilities.CreateTempDirectory();
			try {


				CreateModuleInfo createInfo;
				// Without a build file, createInfo starts as a new default instance, and the path
				// rebasing and variable merging are not performed.
				if (options.HasValue(ArgsParser.SwitchBuildFile)) {

					FileInfo buildInfoFile = new FileInfo(options[ArgsParser.SwitchBuildFile].Values[0]);
					createInfo = ReadBuildInfo(buildInfoFile.FullName);


					//setup variables and merge
					var variables = new Dictionary<string, string>();

					// add command line arguments as variables
					foreach (var optionName in options.Keys)
					{
						// Each option that has a value becomes a variable named without its
						// leading dashes, holding its first value. For example, "-output C:\out"
						// makes $(output) available to the build file.
						var option = options[optionName];
						if (option.HasValue)
							variables.Add(optionName.TrimStart('-'), option.Values[0]);
					}


					//change relative path to be relative to build file directory
					log.LogDebug(null, "adjusting relative paths to be relatives to build file directory '{0}'", buildInfoFile.Directory.FullName);
					// Runs before MergeResources, so the rooted-path test sees the text before any
					// $(name) is replaced.
					ChangeResourcesPath(createInfo, buildInfoFile.Directory.FullName); 

					//merge variables
					log.LogDebug(null, "merging resources paths with variables");
					MergeResources( variables, createInfo);
				}
				else
					createInfo = new CreateModuleInfo();

				//set values from command line options
				OptionsMapper.MapToProperties(options, createInfo);

				// Runs after the options mapping, so sdk-derived paths replace any client dll
				// paths set earlier.
				SetClientsAssemblies(options, createInfo);

				
				// Must run before any branch, because BuildRuntimeAssembly and CreateModule read
				// Dependencies as directories and CreateModule reads DependsOn.
				SetupDependencies(createInfo, dependenciesTempDir);
				
				// The mode switches are tested in this order, so if several are given, only the
				// first match here runs.
				if (options.HasValue(ArgsParser.SwitchBuildRuntimeAssemblyClients)) {

					// The output switch is applied again inside each branch, after the options
					// mapping.
					if (options.HasValue(ArgsParser.SwitchOutput))
						createInfo.OutputDirectory = options[ArgsParser.SwitchOutput].Values[0];

					log.LogDebug(null, "validating input");
					ValidateBuildRuntimeAssemblyClients(options, createInfo);
					var runtimeAssemblyPath = options[ArgsParser.SwitchBuildRuntimeAssemblyClients].Values[0];

					log.LogDebug(null, "building runtime assembly clients");
					BuildRuntimeAssembly(runtimeAssemblyPath, createInfo);
				}
				else if (options.HasValue(ArgsParser.SwitchBuildNetClients)) {
					if (options.HasValue(ArgsParser.SwitchOutput))
						createInfo.OutputDirectory = options[ArgsParser.SwitchOutput].Values[0];

					// References given on the command line replace the whole references array
					// instead of being appended to it.
					if (options.HasValue(ArgsParser.SwitchReferences))
						createInfo.Clients.References = options[ArgsParser.SwitchReferences].Values;

					// The mode switch value is the module name. It later names the zip file in
					// module mode.
					createInfo.ModuleName = options[ArgsParser.SwitchBuildNetClients].Values[0];

					log.LogDebug(null, "validating input");
					ValidateBuildNetClient(createInfo);


					// Expands wildcard patterns and turns each match into a full path. A pattern
					// that matches nothing only adds a warning, so the empty-result check below is
					// what stops a run that has no services assemblies.
					var servicesDlls = GetResources(createInfo.Resources.ServicesDlls, warnings ).Select(path => new FileInfo(path).FullName).ToArray();
					if(servicesDlls.Length==0)
						throw new Exception("no services assembly was found");
					// The generator receives concrete files instead of the original patterns.
					createInfo.Resources.ServicesDlls = servicesDlls;

					log.LogDebug( null, "building module net clients");
					// The generator is given Console.Out and Console.In for its output and any
					// input it reads.
					ModuleClientGenerator.GenerateModuleNetClients(createInfo, Console.Out, Console.In);
				}
				else if (options.HasValue(ArgsParser.SwitchBuildSlClients)) {
					if (options.HasValue(ArgsParser.SwitchOutput))
						createInfo.OutputDirectory = options[ArgsParser.SwitchOutput].Values[0];

					if (options.HasValue(ArgsParser.SwitchReferences))
						createInfo.Clients.References = options[ArgsParser.SwitchReferences].Values;
					createInfo.ModuleName = options[ArgsParser.SwitchBuildSlClients].Values[0];

					log.LogDebug(null, "validating input");
					ValidateBuildSLClient(createInfo);


					var servicesDlls = GetResources(createInfo.Resources.ServicesDlls, warnings).Select(path => new FileInfo(path).FullName).ToArray();
					if (servicesDlls.Length == 0)
						throw new Exception("no services assembly was found");
					createInfo.Resources.ServicesDlls = servicesDlls;

					log.LogDebug(null, "building module silverlight clients");
					ModuleClientGenerator.GenerateModuleSilverlightClients(createInfo, Console.Out, Console.In);
				}
				else if (options.HasValue(ArgsParser.SwitchBuildClients)) {
					if (options.HasValue(ArgsParser.SwitchOutput))
						createInfo.OutputDirectory = options[ArgsParser.SwitchOutput].Values[0];

					if (options.HasValue(ArgsParser.SwitchReferences))
						createInfo.Clients.References = options[ArgsParser.SwitchReferences].Values;

					createInfo.ModuleName = options[ArgsParser.SwitchBuildClients].Values[0];

					log.LogDebug(null, "validating input");
					ValidateBuildClients(createInfo);


					var servicesDlls = GetResources(createInfo.Resources.ServicesDlls, warnings).Select(path => new FileInfo(path).FullName).ToArray();
					if (servicesDlls.Length == 0)
						throw new Exception("no services assembly was found");
					createInfo.Resources.ServicesDlls = servicesDlls;

					log.LogDebug(null, "building module net clients");
					// Both generators read the same createInfo, with the same OutputDirectory and
					// References.
					ModuleClientGenerator.GenerateModuleNetClients(createInfo, Console.Out, Console.In);

					log.LogDebug(null, "building module silverlight clients");
					ModuleClientGenerator.GenerateModuleSilverlightClients(createInfo, Console.Out, Console.In);
				}
				else if (options.HasValue(ArgsParser.SwitchBuildModule)) {
					if (options.HasValue(ArgsParser.SwitchOutput))
						createInfo.OutputDirectory = options[ArgsParser.SwitchOutput].Values[0];

					if (options.HasValue(ArgsParser.SwitchReferences))
						createInfo.Clients.References = options[ArgsParser.SwitchReferences].Values;

					createInfo.ModuleName = options[ArgsParser.SwitchBuildModule].Values[0];

					//validate
					log.LogDebug(null, "validating input");
					ValidateBuildModule(createInfo);

					log.LogDebug(null, "building module");
					// In module mode the services patterns are resolved by CreateModule when it
					// copies them, not in this branch.
					CreateModule(createInfo, warnings);
				}
				else {
					throw new InvalidSyntaxException(String.Format("must specify either {0}, {1} or {2}", ArgsParser.SwitchBuildModule, ArgsParser.SwitchBuildNetClients, ArgsParser.SwitchBuildSlClients));
				}
			}
			catch (ToolException) {
				// Rethrown unchanged so that ToolException messages are not wrapped a second time
				// by the general handler below.
				throw;
			}
			catch (ReflectionTypeLoadException err) {
				Console.WriteLine("Error : error loading types. ({0})", err.Message);
				// LoaderExceptions can be null, and an empty array stands in so the loop is
				// skipped.
				foreach (var loadErr in err.LoaderExceptions ?? new Exception[0]) {
					log.LogError( null, loadErr);
					Console.WriteLine("Loader Exception : " + loadErr.Message);
				}
				throw new ToolException(string.Format("Error : error loading types. ({0})", err.Message));
			}
			catch (Exception err) {
				// Every other exception is printed in full with its ToString text and turned into
				// a ToolException, so Main reports it with exit code 1.
				log.LogError( null, err  );
				Console.WriteLine("Error : " + err);
				throw new ToolException("Error : " + err);
			}
			finally {
				// Deletes the dependency directory recursively, including any zip dependencies
				// unpacked into it, whether or not the build succeeded.
				log.LogDebug(@"deleting module dependencies directory '{0}'", dependenciesTempDir.FullName);
				// delete module dependencies directory if not needed
				// it should be removed anyway, this is just for cleanup
				FileUtilities.DirectoryDelete(dependenciesTempDir.FullName, true);
			}
			// Reached only when the try block completed, after the temporary directory has been
			// deleted.
			if (warnings.Count > 0) {
				Console.WriteLine("({0}) warning(s).", warnings.Count);
				// The switch counts by its presence alone. Its value is not read.
				if( options.ContainsKey(ArgsParser.SwitchFailIfWarning))
					throw new WarningsException();
			}
		}

		/// <summary>
		/// Generates .NET and then Silverlight clients for a compiled assembly, using the client
		/// assemblies of the dependency modules as references. Each step that fails is printed and
		/// raised as a ToolException.
		/// </summary>
		private static void BuildRuntimeAssembly(string runtimeAssemblyPath, CreateModuleInfo createInfo ) {
			if (String.IsNullOrEmpty(createInfo.OutputDirectory)) {
				Console.WriteLine("Output Directory was not specified.");
				Console.WriteLine();
				throw new InvalidSyntaxException("Output Directory was not specified.");
			}
			var fi = new FileInfo(runtimeAssemblyPath);
			if( !fi.Exists) {
				Console.WriteLine("assembly '{0}' was not found", runtimeAssemblyPath);
				Console.WriteLine();
				throw new ToolException(String.Format("assembly '{0}' was not found", runtimeAssemblyPath));
			}

			// The full path is used from here on, so later loads do not depend on the current
			// directory.
			runtimeAssemblyPath = fi.FullName;

			// The output directory is created if missing. A failure to create it is printed,
			// logged and raised as ToolException.
			if (!Directory.Exists(createInfo.OutputDirectory)) {
				log.LogDebug( "Creating output directory '{0}'", createInfo.OutputDirectory );
				try {
					Directory.CreateDirectory(createInfo.OutputDirectory);
				}
				catch (Exception e) {
					Console.WriteLine("Error creating output directory '{0}'. Error Message : {1}", createInfo.OutputDirectory, e.Message);
					Console.WriteLine();
					log.LogError(null, e, string.Format("error creating output directory '{0}'", createInfo.OutputDirectory));
					throw new ToolException(String.Format("error creating output directory '{0}'", createInfo.OutputDirectory));
				}
			}

			// The two client sets are HashSets, so a client path listed twice is referenced only
			// once.
			var addedModules = new HashSet<string>();
			var referencedNetClients = new HashSet<string>();
			var referencedSlClients = new HashSet<string>();

			//add custom directories for Dependancies
			if (!createInfo.Dependencies.IsEmpty()) {
				Console.WriteLine("checking referenced modules...");
				foreach (var moduleDir in createInfo.Dependencies) {

					// Entries here are the directories produced by SetupDependencies, including
					// the unpacked zip directories under the temporary dependency folder.
					if (!Directory.Exists(moduleDir))
						throw new ToolException(String.Format("referenced module '{0}' does not exists.", moduleDir));

					var info = new DirectoryInfo(moduleDir);
					var moduleName = info.Name;

					if (addedModules.Contains(moduleDir))
						continue;

					var servicesDir = new DirectoryInfo(System.IO.Path.Combine(moduleDir, "ServicesDlls"));
					if (servicesDir.Exists) {
						AssemblyHandling.AddCustomDirectory(servicesDir.FullName);
					}
					else {
						log.LogWarn( null, String.Format("services directory '{0}' does not exist", System.IO.Path.Combine(moduleDir, "ServicesDlls")) );
					}

					// The expected layout is built by name. For example, "C:\mods\Foo" gives
					// C:\mods\Foo\ServiceClientDlls\Foo.ServicesClients.Net.dll.
					var netClientsDll = moduleDir + @"\ServiceClientDlls\" + moduleName + ".ServicesClients.Net.dll";
					var slClientsDll = moduleDir + @"\ServiceClientDlls\" + moduleName + ".ServicesClients.SL.dll";

					// Both platform clients must be present. A module that has only one of them
					// stops the build.
					if (!File.Exists(netClientsDll) || !File.Exists(slClientsDll))
						throw new ToolException(String.Format("module '{0}' does not contains all it's services clients assemblies", moduleName));


					// The two platform client paths go into separate sets, because each generator
					// below is given only the clients for its own platform.
					referencedNetClients.Add(netClientsDll);
					referencedSlClients.Add(slClientsDll);
						
					addedModules.Add(moduleName);
				}

			}

			// Assembly.LoadFile needs an absolute path, which the FullName assignment above
			// provides.
			var runtimeAssembly = Assembly.LoadFile(runtimeAssemblyPath);
			if (runtimeAssembly == null) {
				Console.WriteLine("cannot load assembly '{0}'", runtimeAssemblyPath);
				Console.WriteLine();
				throw new ToolException(String.Format("cannot load assembly '{0}'", runtimeAssemblyPath));
			}


			log.LogDebug(null, "building runtime compiled assembly's net clients");
			Console.WriteLine("building runtime compiled assembly's net clients...");

			createInfo.Clients.References = referencedNetClients.ToArray();
			try {
				
				BuildRuntimeAssemblyNetClients(runtimeAssembly, createInfo);
			}
			catch (Exception err) {
				Console.WriteLine("error building .net client. Error message : {0}", err.Message);

				throw new ToolException(String.Format("error building .net client. Error message : {0}", err.Message));
			}

			log.LogDebug(null, "building runtime compiled assembly's");
			log.LogDebug(null, "Silverlight Core Directory: {0}", createInfo.Clients.SLCoreDll);
			log.LogDebug(null, "Silverlight Frontend Directory: {0}", createInfo.Clients.SLFrontendFrameworkDll);
			log.LogDebug(null, "Silverlight SDK Directory: {0}", createInfo.Clients.SilverLightsSDKAssembliesPath);
			Console.WriteLine("building runtime compiled assembly's silverlight clients...");

			createInfo.Clients.References = referencedSlClients.ToArray();
			try {
				
				BuildRuntimeAssemblySLClients(runtimeAssembly, createInfo);
			}
			catch (Exception err) {
				Console.WriteLine("error building silverlight client. Error message : {0}", err.Message);

				throw new ToolException(String.Format("error building sl client. Error message : {0}", err.Message));
			}
		}

		/// <summary>
		/// Writes one data type name per line to ServiceClientDlls\Module.DataTypes under the
		/// module directory, replacing any existing file.
		/// </summary>
		private static void WriteModuleDataTypesFile(string moduleDirectory, String[] datatypes) {

			File.WriteAllLines( 
				System.IO.Path.Combine(moduleDirectory+@"\ServiceClientDlls", "Module.DataTypes"),
				datatypes);
		}

		/// <summary>
		/// Turns each dependency into a directory: zip files are unpacked into dependenciesTempDir
		/// and directories are used by their full path. Duplicate zip names are skipped. DependsOn records
		/// every distinct module name.
		/// </summary>
		private static void SetupDependencies(CreateModuleInfo createInfo, DirectoryInfo dependenciesTempDir ) {
			// Collects directory paths in the order dependencies are listed. The name set is
			// separate, so DependsOn keeps only distinct names.
			var resultDependis = new List<string>();
			var moduleNames = new HashSet<string>();

			if (!createInfo.Dependencies.IsEmpty()) {
				Console.WriteLine("checking dependencies...");

				foreach (var moduleLoc in createInfo.Dependencies) {
					string moduleName;

					if (File.Exists(moduleLoc)) {
						// The extension test ignores case, so ".ZIP" is accepted. Any other
						// existing file is rejected.
						if (System.IO.Path.GetExtension(moduleLoc).ToLower() != ".zip")
							throw new ToolException(String.Format("invalid referenced module '{0}'. Must be a .zip file.", moduleLoc));

						moduleName = System.IO.Path.GetFileNameWithoutExtension(moduleLoc);


						if (moduleNames.Contains(moduleName))
							continue;


						if (!File.Exists(moduleLoc))
							throw new ToolException(String.Format("referenced module '{0}' was not found", moduleLoc) );

						// A zip dependency is unpacked and added as a directory only when services
						// dlls are listed. Otherwise its name still reaches DependsOn, but no
						// directory is added.
						if (!createInfo.Resources.ServicesDlls.IsEmpty()) {
							//sort module clients dll in appropriate directories
							var moduleDir = dependenciesTempDir.CreateSubdirectory(moduleName);
							Console.WriteLine("unpacking referenced module '{0}' clients assemblies", moduleName);
							// Only entries whose names start with ServicesDlls or
							// ServiceClientDlls are extracted, which are the two folders that
							// later steps read.
							ZipUtilities.UnzipFileWithAction(new FileInfo(moduleLoc), moduleDir, (FileInfoData f) => f.FileName.StartsWith("ServicesDlls") || f.FileName.StartsWith("ServiceClientDlls"));
							resultDependis.Add(moduleDir.FullName);
						}
					}
					else if (System.IO.Directory.Exists(moduleLoc)) {
						if (!Directory.Exists(moduleLoc))
							throw new ToolException(String.Format("referenced module '{0}' does not exists.", moduleLoc));

						var info = new DirectoryInfo(moduleLoc);
						moduleName = info.Name;

						// Directory dependencies are not checked against names already seen, so
						// two directories with the same name are both added. A later zip of that
						// name is skipped.
						resultDependis.Add(info.FullName);
					}
					else
						throw new Exception(String.Format("module '{0}' was not found", moduleLoc) );


					// The final ordering of DependsOn comes from the HashSet and is not guaranteed
					// to match the order in the input.
					if (!moduleNames.Contains(moduleName))
						moduleNames.Add(moduleName);
				}

			}

			// Both arrays are replaced even when there are no dependencies, leaving them empty
			// rather than keeping their original values.
			createInfo.Dependencies = resultDependis.ToArray();
			createInfo.DependsOn = moduleNames.ToArray();
		}

		/// <summary>
		/// Stages the module in a temporary directory, one subfolder per resource kind, then
		/// generates clients and writes the metadata files. It zips the result to
		/// OutputDirectory\ModuleName.zip and deletes the staging directory in the finally block.
		/// </summary>
		private static void CreateModule( CreateModuleInfo createInfo, List<string> warnings ) {
			var tempDir = FileUtilities.CreateTempDirectory();
			log.LogDebug(null, "temp directory created : " + tempDir.FullName);
			try {

				//Services
				if (!createInfo.Resources.ServicesDlls.IsEmpty()) {
					log.LogDebug(null, "copying Services Dlls");
					Console.WriteLine();
					Console.WriteLine("Services Dlls");
					CopyResources(tempDir, "ServicesDlls", createInfo.Resources.ServicesDlls,warnings);
					// The staging directory is handed to AssemblyHandling as SharedDirectoryBase
					// once the services dlls have been copied there.
					AssemblyHandling.SharedDirectoryBase = tempDir.FullName;
				}
				if (!createInfo.Resources.CliDlls.IsEmpty() ) {
					log.LogDebug(null, "copying CLI Dlls");
					Console.WriteLine();
					Console.WriteLine("CLI Dlls");
					CopyResources(tempDir, "CLIDlls", createInfo.Resources.CliDlls, warnings);
				}
				if (!createInfo.Resources.WebDlls.IsEmpty()) {
					log.LogDebug(null, "copying Web Dlls");
					Console.WriteLine();
					Console.WriteLine("Web Dlls");
					CopyResources(tempDir, "WebHostFiles", createInfo.Resources.WebDlls, warnings);
				}

				if (!createInfo.Resources.WebPages.IsEmpty()) {
					log.LogDebug(null, "copying Web Pages");
					Console.WriteLine();
					Console.WriteLine("Web Pages");
					CopyResources(tempDir, "WebPages", createInfo.Resources.WebPages, warnings);
				}
				if (!createInfo.Resources.MvcViews.IsEmpty()) {
					log.LogDebug(null, "copying MVC views");
					Console.WriteLine();
					Console.WriteLine("Mvc Views");
					CopyResources(tempDir, "MvcViews", createInfo.Resources.MvcViews, warnings);
				}
				if (!createInfo.Resources.MvcDlls.IsEmpty()) {
					log.LogDebug(null, "copying MVC dlls");
					Console.WriteLine();
					Console.WriteLine("Mvc Views");
					CopyResources(tempDir, "MvcDlls", createInfo.Resources.MvcDlls, warnings);
				}
				if (!createInfo.Resources.SilverlightDlls.IsEmpty()) {
					log.LogDebug(null, "copying SilverLight Dlls");
					Console.WriteLine();
					Console.WriteLine("SilverLight Dlls");
					CopyResources(tempDir, "SilverlightDlls", createInfo.Resources.SilverlightDlls, warnings);
				}
				if (!createInfo.Resources.AgentDlls.IsEmpty() ) {
					log.LogDebug(null, "copying Agent Dlls");
					Console.WriteLine();
					Console.WriteLine("Agent Dlls");
					CopyResources(tempDir, "AgentDlls", createInfo.Resources.AgentDlls, warnings);
				}
				if (!createInfo.Resources.InstallScript.IsEmpty()) {
					log.LogDebug(null, "copying Scripts");
					Console.WriteLine();
					Console.WriteLine("Scripts");
					CopyResources(tempDir, "InstallScripts", createInfo.Resources.InstallScript, warnings);
				}
				// Each SQL dialect gets its own folder under SQL, for example SQL\MSSQL, and the
				// same variable is reused for each path.
				string sqlDir;
				if (!createInfo.Resources.MsSqlScript.IsEmpty()) {
					log.LogDebug(null, "copying SQL Scripts for MSSQL");
					Console.WriteLine();
					Console.WriteLine("SQL Scripts for MSSQL");
					sqlDir = System.IO.Path.Combine("SQL", "MSSQL");
					CopyResources(tempDir, sqlDir, createInfo.Resources.MsSqlScript, warnings);
				}

				if (!createInfo.Resources.AzureScript.IsEmpty()) {
					log.LogDebug(null, "copying SQL Scripts for Azure SQL");
					Console.WriteLine();
					Console.WriteLine("SQL Scripts for Azure SQL");
					sqlDir = System.IO.Path.Combine("SQL", "AZURE");
					CopyResources(tempDir, sqlDir, createInfo.Resources.AzureScript, warnings);
				}
				if (!createInfo.Resources.MySqlScript.IsEmpty()) {
					log.LogDebug(null, "copying SQL Scripts for MYSQL");
					Console.WriteLine();
					Console.WriteLine("SQL Scripts for MYSQL");
					sqlDir = System.IO.Path.Combine("SQL", "MYSQL");
					CopyResources(tempDir, sqlDir, createInfo.Resources.MySqlScript, warnings);
				}
				if (!createInfo.Resources.OracleScript.IsEmpty()) {
					log.LogDebug(null, "copying SQL Scripts for ORACLE");
					Console.WriteLine();
					Console.WriteLine("SQL Scripts for ORACLE");
					sqlDir = System.IO.Path.Combine("SQL", "ORACLE");
					CopyResources(tempDir, sqlDir, createInfo.Resources.OracleScript, warnings);
				}
				if (!createInfo.Resources.ObjectsToImport.IsEmpty()) {
					log.LogDebug(null, "copying Objects to Import");
					Console.WriteLine();
					Console.WriteLine("Objects to Import");
					CopyResources(tempDir, "ImportedObjects", createInfo.Resources.ObjectsToImport, warnings);
				}


				// Unlike BuildRuntimeAssembly, a missing client dll here is skipped instead of
				// stopping the build. A missing module directory still throws.
				var netClients = new HashSet<string>();
				var slClients = new HashSet<string>();
				if (createInfo.Dependencies != null) {
					foreach (var moduleDir in createInfo.Dependencies) {

						var info = new DirectoryInfo(moduleDir);
						if (!info.Exists)
							throw new ToolException("Module Directory '" + info.FullName + "' was not found");
						
						var netClientsDll = moduleDir + @"\ServiceClientDlls\" + info.Name + ".ServicesClients.Net.dll";
						var slClientsDll = moduleDir + @"\ServiceClientDlls\" + info.Name + ".ServicesClients.SL.dll";

						if( File.Exists(netClientsDll) )
							netClients.Add(netClientsDll);
						if(File.Exists(slClientsDll))
							slClients.Add(slClientsDll);
					}
				}


				//build .Net clients
				var clientsOut = Directory.CreateDirectory(tempDir.FullName + @"\ServiceClientDlls");
				// The client build reads the staged copies in ServicesDlls rather than the
				// original patterns. If the patterns matched no files, no clients, data types file
				// or staged client references are produced.
				var servicesDlllsPaths = createInfo.Resources.ServicesDlls.IsEmpty() ? new string[0] : Directory.GetFiles(System.IO.Path.Combine(tempDir.FullName, "ServicesDlls"), "*.dll");
				if (servicesDlllsPaths.Length>0) {
					createInfo.Resources.ServicesDlls = servicesDlllsPaths;

					log.LogDebug(null, "building net clients");
					// Adds each referenced dll to the .NET references, and registers the folder of
					// each one with AssemblyHandling once.
					if (createInfo.Clients.References != null && createInfo.Clients.References.Length > 0) {
						var directories = new List<string>();
						//add any referenced module only dll's
						foreach (var dlllFile in createInfo.Clients.References) {
							var filePath = new FileInfo(dlllFile);
							if (!directories.Contains(filePath.DirectoryName))
							{
								directories.Add( filePath.DirectoryName);
							}
							netClients.Add(filePath.FullName);
							

						}

						foreach(var dir in directories)
						{
							AssemblyHandling.AddCustomDirectory(dir);
						}
					}
					createInfo.Clients.References = netClients.Distinct().ToArray();
					
					var output = createInfo.OutputDirectory;
					createInfo.OutputDirectory = clientsOut.FullName;
					string[] modulesDataTypesNet = ModuleClientGenerator.GenerateModuleNetClients(createInfo, Console.Out, Console.In);

					log.LogDebug(null, "building sl clients");
					log.LogDebug(null, "Silverlight Core Directory: {0}", createInfo.Clients.SLCoreDll);
					log.LogDebug(null, "Silverlight Frontend Directory: {0}", createInfo.Clients.SLFrontendFrameworkDll);
					log.LogDebug(null, "Silverlight SDK Directory: {0}", createInfo.Clients.SilverLightsSDKAssembliesPath);
					createInfo.Clients.References = slClients.ToArray();
					// A null result from the Silverlight generator counts as an empty list, so no
					// data type is shared and the file is written empty.
					string[] modulesDataTypesSl = ModuleClientGenerator.GenerateModuleSilverlightClients(createInfo, Console.Out, Console.In) ?? new string[0];
					createInfo.OutputDirectory = output;

					// Keeps only the types both generators reported. Example: .NET {A, B} and
					// Silverlight {B, C} give {B}.
					var modulesDataTypesCommon = modulesDataTypesNet.Intersect(modulesDataTypesSl).ToArray();
					log.LogDebug(null, "writing common datatypes list file");
					WriteModuleDataTypesFile( tempDir.FullName, modulesDataTypesCommon);
				}

				var module = new DecisionsFramework.ServiceLayer.Services.Module.ModuleInfo();
				// DependsOn holds the distinct module names collected by SetupDependencies, or an
				// empty array if none were set.
				module.DependsOn = createInfo.DependsOn??new string[0];
				module.Version = createInfo.Version;
				module.CompiledOnDate = DateTime.Now;
				module.CompiledOnServer = Environment.MachineName;
				// Writes Module.xml at the root of the staging directory, so it ends up at the
				// root of the zip.
				CreateModuleInfo(tempDir, module);

				
				// Components.xml is produced only when Silverlight dlls are staged, and
				// BuildComponentsFile can still skip it through NoComponents.
				if (!createInfo.Resources.SilverlightDlls.IsEmpty()) {
					log.LogDebug(null, "building components file");
					BuildComponentsFile(createInfo,tempDir, warnings);
				}

				// The zip is named after the module and written into the output directory that was
				// restored above.
				var zipFilePath = System.IO.Path.Combine(createInfo.OutputDirectory, createInfo.ModuleName + ".zip");
				Console.WriteLine("creating module file " + zipFilePath);
				log.LogDebug(null, "zipping module files to " + zipFilePath);
				ZipUtilities.ZipDirectory(new FileInfo(zipFilePath), tempDir);
			}
			finally {
				log.LogDebug(null, "deleting temp dir :" + tempDir.FullName);
				// The staging directory is deleted recursively even when zipping or generation
				// fails.
				FileUtilities.DirectoryDelete(tempDir.FullName, true);
			}
		}

		/// <summary>
		/// Loads each component dll from the staged Silverlight folder, parses its components and
		/// serializes them all into SilverlightDlls\Components.xml. Any load or parse failure is
		/// logged and rethrown, which stops the module build.
		/// </summary>
		private static void BuildComponentsFile(CreateModuleInfo createInfo, DirectoryInfo tempDir, List<string> warnings) {
			// build components file Components.xml
			if (createInfo.Resources.NoComponents)
				return;

			// When ComponentsDlls is empty, the Silverlight sources are used. Otherwise each
			// component entry is joined with this staged folder. Only file names are kept
			// afterwards, so parsing always reads the staged copies.
			var silverlightDllsDir = System.IO.Path.Combine(tempDir.FullName, "SilverlightDlls");

			//if there is components dlls then get the whole path, if empty then must be using the silverlightdlls
			string[] fullPathComponentDlls = (createInfo.Resources.ComponentsDlls.IsEmpty()) 
				? createInfo.Resources.SilverlightDlls
				: createInfo.Resources.ComponentsDlls.Select((s) => System.IO.Path.Combine(silverlightDllsDir, s)).ToArray();

			// GetResources expands wildcards here as well, and adds to the same warnings list when
			// a pattern matches nothing.
			var componentDlls =
				GetResources(fullPathComponentDlls, warnings)
				.Select(s => System.IO.Path.GetFileName(s))
				.ToArray();


			var components = new List<SilverComponent>();
			// The folders searched for referenced assemblies are the staged Silverlight and client
			// folders, the SDK, and the folders of the two Silverlight framework dlls. Duplicates
			// and folders that do not exist are removed. The user-supplied folder is added after
			// this filtering, so it is not checked for existence.
			var silverlightDlls = new[] {
				silverlightDllsDir,
				System.IO.Path.Combine(tempDir.FullName, "ServiceClientDlls"),
				createInfo.Clients.SilverLightsSDKAssembliesPath,
				System.IO.Path.GetDirectoryName(createInfo.Clients.SLCoreDll),
				System.IO.Path.GetDirectoryName(createInfo.Clients.SLFrontendFrameworkDll),
			};
			//fixing directories for references
			var assemFolders = new List<string>( silverlightDlls
				.Select(s => new DirectoryInfo(s).FullName)
				.Distinct()
				.Where(s => Directory.Exists(s))
				.ToArray());

			//add user reference directory if one is provided
			if (!String.IsNullOrEmpty(createInfo.Clients.SilverLightDlls))
				assemFolders.Add(new DirectoryInfo(createInfo.Clients.SilverLightDlls).FullName);

			foreach (var file in componentDlls) {
				var path = System.IO.Path.Combine(silverlightDllsDir, file);
				Console.WriteLine("parsing dll " + file + " for components");
				if (!File.Exists(path)) { 
					// A missing file is only logged and printed. It is not added to warnings, so
					// the fail-on-warning switch does not count it.
					log.LogWarn( null, String.Format("components dll {0} was not found", path) );
					Console.WriteLine("components dll {0} was not found", path);
				}
				else {
					// A new parser is created for each dll, each with the same set of reference
					// folders.
					var parser = new SilverlightComponentsParser(path, assemFolders.ToArray());
					log.LogDebug( null, "loading component dll '{0}'", parser.AssemblyPath);
					try {
						parser.Load();
					}
					catch (Exception e) {
						log.LogError( null, e, String.Format("error component dll '{0}'", parser.AssemblyPath));
						throw;
					}
					log.LogDebug( null, "Parsing components in dll '{0}'", parser.AssemblyPath);
					try {
						components.AddRange(parser.Parse());
					}
					catch (ReflectionTypeLoadException e) {
						Console.WriteLine("error parsing component dll '{0}'", parser.AssemblyPath);
						// At most three loader messages are printed, so a long list does not flood
						// the console. The full exception goes to the log.
						foreach( var ex in e.LoaderExceptions.Take(3) ) {
							Console.WriteLine(ex.Message);
						}
						log.LogError( null, e, String.Format("error parsing component dll '{0}'", parser.AssemblyPath));
						throw;
						
					}
					catch (Exception e) {
						log.LogError( null, e, String.Format("error parsing component dll '{0}'", parser.AssemblyPath));
						throw;
					}
				}
			}

			log.LogDebug(null, "Writing components file Components.xml");
			Stream f = File.Create(System.IO.Path.Combine(silverlightDllsDir, "Components.xml"));
			try {
				// The root element is named Components, and the array holds every component parsed
				// from every dll.
				XmlSerializer xs = new XmlSerializer(typeof(SilverComponent[]), new XmlRootAttribute("Components"));
				xs.Serialize(f, components.ToArray());
			}
			finally {

				f.Close();
			}
		}

		/// <summary>
		/// Copies a directory tree recursively. The target must not exist yet, and each nested
		/// subdirectory is created by the recursive call.
		/// </summary>
		private static void CopyDirectory( string source, string target ) {
			if (String.IsNullOrEmpty(source))
				throw new ArgumentException("source cannot be null nor empty", "source");
			if (String.IsNullOrEmpty(target))
				throw new ArgumentException("target cannot be null nor empty", "target");

			var sourceInfo = new DirectoryInfo(source);
			if( !sourceInfo.Exists)
				throw new Exception(String.Format("directory '{0}' does not exist", source));
			if (Directory.Exists(target))
				throw new Exception(String.Format("directory '{0}' already exist", target));

			Directory.CreateDirectory(target);

			// Files are copied before subdirectories are recursed into. CopyTo here does not
			// overwrite.
			foreach (var file in sourceInfo.GetFiles()) {
				file.CopyTo( System.IO.Path.Combine(target, file.Name) );
			}
			foreach(var dir in sourceInfo.GetDirectories()) {
				CopyDirectory( dir.FullName, System.IO.Path.Combine(target, dir.Name) );
			}
		}

		/// <summary>
		/// Generates the .NET clients straight into the output directory, with debug info, and
		/// references the dependency client dlls.
		/// </summary>
		private static void BuildRuntimeAssemblyNetClients(Assembly runtimeCompiledAssembly, CreateModuleInfo createInfo ) {
			var clientBuilder = new RuntimeCompiledAssemblyServicesClients(
				runtimeCompiledAssembly,
				createInfo.OutputDirectory
			);
			
			clientBuilder.CoreServicesClientsDll = createInfo.Clients.DotNetCoreDll;
			clientBuilder.FrontendFrameworkDll = createInfo.Clients.DotNetFrontendFrameworkDll;
			clientBuilder.IncludeDebugInfo = true;
			clientBuilder.ModulesServicesClientsDlls = createInfo.Clients.References;
			clientBuilder.Platform = TargetFramework.Net;

			// An assembly that produces no client code is logged as a warning only. It is not
			// added to the warnings list and does not stop the run.
			try {
				clientBuilder.BuildServicesClients();
			}
			catch (NoCodeGeneratedException) {
				log.LogWarn( null, "no code was generated for Runtime Assembly .Net Client assembly");
			}
		}


		/// <summary>
		/// The Silverlight counterpart. It also needs the SDK directory to compile against.
		/// </summary>
		private static void BuildRuntimeAssemblySLClients(Assembly runtimeCompiledAssembly, CreateModuleInfo createInfo ) {
			var clientBuilder = new RuntimeCompiledAssemblyServicesClients(
				runtimeCompiledAssembly,
				createInfo.OutputDirectory
			);

			clientBuilder.CoreServicesClientsDll = createInfo.Clients.SLCoreDll;
			clientBuilder.FrontendFrameworkDll = createInfo.Clients.SLFrontendFrameworkDll;
			clientBuilder.IncludeDebugInfo = true;
			clientBuilder.ModulesServicesClientsDlls = createInfo.Clients.References;
			clientBuilder.Platform = TargetFramework.Silverlight;
			clientBuilder.SilverlightLibsDirectory = createInfo.Clients.SilverLightsSDKAssembliesPath;

			try {
				clientBuilder.BuildServicesClients();
			}
			catch (NoCodeGeneratedException) {
				log.LogWarn( null, "no code was generated for Runtime Assembly .Net Client assembly");
			}
		}

		/// <summary>
		/// Module.xml is always placed directly in the given directory.
		/// </summary>
		private static void CreateModuleInfo( DirectoryInfo moduleDir, DecisionsFramework.ServiceLayer.Services.Module.ModuleInfo info) {
			var filePath = System.IO.Path.Combine(moduleDir.FullName, "Module.xml");
			ModuleInfo.Write(info, filePath);
		}

		/// <summary>
		/// Lazy iterator, so existence errors surface only when the result is enumerated. A path
		/// without wildcards must exist, while a wildcard path skips that check. Each source is
		/// split into a directory and a file-name pattern, so wildcards work only in the last
		/// segment. Example: "bin\*.dll" lists the *.dll files in bin.
		/// </summary>
		private static IEnumerable<string> GetResources( string[] sources, List<string> warnings ) {
			foreach (var path in sources) {
				//if its a wildcard path
				if (path.Contains('?') || path.Contains('*')) {

				}
				else if (!File.Exists(path)) {
					throw new ToolException(String.Format("File '{0}' does not exist", path));
				}

				// Reached by both branches of the check above. A plain path acts as a pattern that
				// matches itself.
				Console.WriteLine("looking for '{0}'...", path);

				// A bare file name or pattern has no directory part and is looked up in the
				// current working directory.
				var dir = System.IO.Path.GetDirectoryName(path);
				if(String.IsNullOrEmpty(dir))
					dir = Directory.GetCurrentDirectory();
				log.LogDebug(null, "dir : " + dir);
				var pattern = System.IO.Path.GetFileName(path);
				log.LogDebug(null, "pattern : " + pattern);

				var files = Directory.GetFiles(dir, pattern);
				// A pattern with no match records a warning and yields nothing, rather than
				// failing.
				if (files.Length == 0) {
					warnings.Add( String.Format("no file were found for source '{0}'", path) );
					log.LogWarn(null, "no file were found for source '{0}'", path);
					Console.WriteLine("Warning : no file was found looking for '{0}'", path);
				}

				foreach (var s in files)
					yield return s;
			}
		}

		/// <summary>
		/// Creates the named subfolder even if no source matches, then copies each match into it
		/// under its own file name.
		/// </summary>
		private static void CopyResources( DirectoryInfo moduleDir, String resourceDirName, String[] sources, List<string> warnings) {
			log.LogDebug(null, "creating sub directory :" + resourceDirName);
			var dir = moduleDir.CreateSubdirectory(resourceDirName);

			foreach (var source in GetResources(sources, warnings) ) {
				
				Console.WriteLine("copying {0} to {1}", source, resourceDirName);
				var dest = System.IO.Path.Combine(dir.FullName, System.IO.Path.GetFileName(source));
				log.LogDebug(null, "copying {0} to {1}", source, dest);
				// File.Copy without overwrite throws when two sources share a file name, so the
				// second file with the same name stops the build.
				File.Copy(source, dest);
			}
			Console.WriteLine();
		}

	}
}
