/*
 * Holds the option name strings the tool matches against its arguments. Every name starts with a
 * dash except ENV_VAR_PARALLEL, which has none. Nothing in this class checks that the names are
 * unique or parses values.
 */
namespace CreateModule
{
	static class Options
	{
		/// <summary>
		/// These are const values, so the compiler copies each string into the code that uses it,
		/// and changing one means rebuilding those callers.
		/// </summary>
		public const string OP_SDKDIR = "-sdk";
		public const string OP_SERVICES = "-services";
		public const string OP_CLILIBS = "-clilibs";
		public const string OP_SLLIBS = "-sllibs";
        public const string OP_COMPSLIBS = "-compslibs";
        public const string OP_WEBLIBS = "-weblibs";
		public const string OP_WEBPAGES = "-webpages";
		public const string OP_MVCVIEWS = "-mvcviews";
        public const string OP_MVCLIBS = "-mvclibs";
        public const string OP_AGENTLIBS = "-agentlibs";
		public const string OP_INSTALL_SCRIPTS = "-scripts";
		public const string OP_OBJECTS = "-objects";
		public const string OP_OUTPUT = "-output";
		public const string OP_MSSQL = "-mssql";
		public const string OP_MYSQL = "-mysql";
		public const string OP_ORACLE = "-oracle";
		public const string OP_AZURE = "-azure";
		public const string OP_REFERENCE = "-reference";
		public const string OP_SL_REFERENCE = "-slreference";
		public const string OP_NET_REFERENCE = "-netreference";
		/// <summary>
		/// The string is the singular "-failifwarning" even though the constant name is plural, so
		/// the singular form is the one that matches.
		/// </summary>
		public const string OP_FAILIFWARNINGS = "-failifwarning";

		/// <summary>
		/// These names cover client directories and the switches that turn on client builds.
		/// </summary>
		public const string OP_SLSDKDIRECTORY = "-slsdkdir";
		public const string OP_CORECLIENTSDIRECTORY = "-coreclientsdir";
		public const string OP_FRONTENDCLIENTSDIRECTORY = "-frontendclientsdir";
        public const string OP_BUILDNETCLIENTS = "-buildnetclients";
		public const string OP_BUILDSLCLIENTS = "-buildslclients";
		public const string OP_BUILDCLIENTS = "-buildclients";

		public const string OP_REFMODULES = "-refmodules";
		public const string OP_VERSION = "-version";

		public const string OP_BUILDRUNTIMEASSEMBLYCLIENTS = "-buildruntimeassemblyclients";
		public const string OP_BUILD_FILE = "-buildfile";
		public const string OP_BUILD_MODULE = "-buildmodule";

		public const string OP_PARALLEL = "-parallel";

		/// <summary>
		/// This value has no leading dash, unlike every option name above it.
		/// </summary>
		public const string ENV_VAR_PARALLEL = "decbuildmulticore";
	}
}
