/*
 * Turns a flat command-line array into named options: each argument starting with '-' opens a new
 * switch, and the non-empty arguments after it become its values. For example, "-services a.dll
 * b.dll -output out" yields two Option objects: "-services" with two values and "-output" with
 * one. The switch constants alias names defined on Options, so callers can refer to switches
 * through this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;



namespace CreateModule
{
    static class ArgsParser
    {
        public const string SwitchSdk = Options.OP_SDKDIR;
        public const string SwitchServices = Options.OP_SERVICES;
        public const string SwitchCliLibs = Options.OP_CLILIBS;
        public const string SwitchSilverlightLibs = Options.OP_SLLIBS;
        public const string SwitchComponentsLibs = Options.OP_COMPSLIBS;
        public const string SwitchWebLibs = Options.OP_WEBLIBS;
        public const string SwitchWebPages = Options.OP_WEBPAGES;
        public const string SwitchAgentLibs = Options.OP_AGENTLIBS;
        public const string SwitchScripts = Options.OP_INSTALL_SCRIPTS;
        public const string SwitchObjects = Options.OP_OBJECTS;
        public const string SwitchOutput = Options.OP_OUTPUT;
        public const string SwitchMsSql = Options.OP_MSSQL;
        public const string SwitchMySql = Options.OP_MYSQL;
        public const string SwitchAzure = Options.OP_AZURE;
        public const string SwitchReferences = Options.OP_REFERENCE;
        public const string SwitchFailIfWarning = Options.OP_FAILIFWARNINGS;
        public const string SwitchSlSdkdir = Options.OP_SLSDKDIRECTORY;
        public const string SwitchCoreClientsdir = Options.OP_CORECLIENTSDIRECTORY;
        public const string SwitchFrontendClientsdir = Options.OP_FRONTENDCLIENTSDIRECTORY;
        public const string SwitchBuildNetClients = Options.OP_BUILDNETCLIENTS;
        public const string SwitchBuildSlClients = Options.OP_BUILDSLCLIENTS;
        public const string SwitchBuildClients = Options.OP_BUILDCLIENTS;
        public const string SwitchReferencedModule = Options.OP_REFMODULES;
        public const string SwitchBuildRuntimeAssemblyClients = Options.OP_BUILDRUNTIMEASSEMBLYCLIENTS;
        public const string SwitchBuildFile = Options.OP_BUILD_FILE;
        public const string SwitchBuildModule = Options.OP_BUILD_MODULE;

        /// <summary>
        /// Returns options in the order their switches appear. A repeated switch produces a
        /// separate Option each time, and a switch with no values gets an empty array rather than
        /// null.
        /// </summary>
        public static Option[] ParseArgs(string[] args)
        {
            List<Option> ret = new List<Option>();

            //parse arguments
            int ai = 0;
            List<string> curValues = new List<string>();
            string curName = null;
            while (ai < args.Length)
            {
                // Any argument beginning with '-' counts as a switch, so a negative number meant
                // as a value starts a new option instead.
                if (args[ai].StartsWith("-"))
                {
                    // Values seen before the first switch have no owner and are dropped.
                    if (curName != null)
                    {
                        ret.Add(new Option(curName, curValues.ToArray()));
                    }

                    // ToArray above copied the values, so clearing the shared list does not alter
                    // the option just added.
                    curValues.Clear();
                    curName = args[ai];
                }
                else
                {
                    if (!string.IsNullOrEmpty(args[ai]))
                        curValues.Add(args[ai]);
                }

                ai++;
            }

            // The last switch is only flushed here, since no later switch triggers it.
            if (curName != null)
                ret.Add(new Option(curName, curValues.ToArray()));


            return ret.ToArray();


        }
    }
}
