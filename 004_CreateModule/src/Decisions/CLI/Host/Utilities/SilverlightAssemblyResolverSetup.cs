/*
 * Registers reference directories with AssemblyHandling at most once: after the first call sets a
 * static flag, later calls return at once, even with different directories.
 */
using System;
using CreateModule;

namespace Decisions.CLI.Host.Utilities
{
	class SilverlightAssemblyResolverSetup
	{
		private static bool resolverSetupDone = false;

		public static void SetupResolver(String[] referencesDirectories)
		{
			if (resolverSetupDone)
				return;

			// A null array is treated as empty, and it still sets the flag.
			foreach (string directory in (referencesDirectories ?? new string[0]))
				AssemblyHandling.AddCustomDirectory(directory);

			resolverSetupDone = true;
		}
	}
}
