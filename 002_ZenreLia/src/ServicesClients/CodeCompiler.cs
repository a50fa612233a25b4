using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DecisionsFramework.Utilities;
using Microsoft.CSharp;

namespace ZenreLia.ServicesClients
{
    /// <summary>
    /// Compiles the generated client code of a directory into a library. The Silverlight platform
    /// compiles without the standard library, against exactly the given (SDK) references.
    /// </summary>
    public static class CodeCompiler
    {
        public static void CompileFromDirectory(string codeDir, string outputAssemblyPath, bool includeDebugInfo, TargetFramework platform, string[] references)
        {
            CompileFromDirectory(codeDir, outputAssemblyPath, includeDebugInfo, platform, "*.cs", references);
        }

        public static void CompileFromDirectory(string codeDir, string outputAssemblyPath, bool includeDebugInfo, TargetFramework platform, string filePattern, string[] references)
        {
            if (string.IsNullOrEmpty(codeDir)) throw new ArgumentException("codeDir cannot be null nor empty", "codeDir");
            if (string.IsNullOrEmpty(outputAssemblyPath)) throw new ArgumentException("outputAssemblyPath cannot be null nor empty", "outputAssemblyPath");
            if (!Directory.Exists(codeDir)) throw new Exception(string.Format("code directory '{0}' does not exist", codeDir));

            string[] files = Directory.GetFiles(codeDir, filePattern ?? "*.cs", SearchOption.TopDirectoryOnly);
            if (files.Length == 0) throw new Exception(string.Format("no code file matching '{0}' was found in '{1}'", filePattern, codeDir));

            CompilerParameters parameters = new CompilerParameters();
            parameters.GenerateExecutable = false;
            parameters.GenerateInMemory = false;
            parameters.OutputAssembly = Path.GetFullPath(outputAssemblyPath);
            parameters.IncludeDebugInformation = includeDebugInfo;
            parameters.TreatWarningsAsErrors = false;
            if (platform == TargetFramework.Silverlight)
                parameters.CompilerOptions = "/nostdlib+ /noconfig";

            HashSet<string> added = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string reference in references ?? new string[0])
            {
                if (!string.IsNullOrEmpty(reference) && added.Add(reference))
                    parameters.ReferencedAssemblies.Add(reference);
            }

            CompilerResults results;
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
                results = provider.CompileAssemblyFromFile(parameters, files);

            if (results.Errors.HasErrors)
            {
                StringBuilder message = new StringBuilder();
                message.AppendFormat("error compiling '{0}' from '{1}':", outputAssemblyPath, codeDir);
                foreach (CompilerError error in results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning))
                    message.AppendLine().Append(error.ToString());
                throw new Exception(message.ToString());
            }
        }
    }
}
