// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): client-side helpers the
// application sets up at start: the culture the user interface runs in, the resolver of user-defined data
// types, and the client-side part of approval chains.
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using DecisionsFramework.Utilities;

namespace DecisionsFramework.Client
{
    public static partial class UserCultureHelper
    {
        /// <summary>Name of the culture the client runs in (e.g. "en-US"); null keeps the system's.</summary>
        public static string CurrentCultureName { get; set; }

        /// <summary>Starts from the culture the client was started with.</summary>
        public static void Initialize()
        {
            if (string.IsNullOrEmpty(CurrentCultureName))
                CurrentCultureName = CultureInfo.CurrentCulture.Name;
        }

        /// <summary>Makes CurrentCultureName the culture and UI culture of the current and of new threads.</summary>
        public static void SetupCurrentCulture()
        {
            if (string.IsNullOrEmpty(CurrentCultureName)) return;
            CultureInfo culture = new CultureInfo(CurrentCultureName);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }

    /// <summary>Keeps the metadata of user-defined data types the client has looked up, by type name.</summary>
    public partial class DefinedTypeMetadataResolver : IDefinedTypeResolver
    {
        private readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

        public void Invalidate(string typeName)
        {
            lock (metadata) metadata.Remove(typeName ?? string.Empty);
        }
    }

    /// <summary>The client side of approval chains.</summary>
    public partial class ApprovalChainClientSideHelper
    {
    }
}
