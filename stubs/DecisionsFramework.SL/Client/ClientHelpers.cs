// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): client-side helpers the
// application sets up at start: the culture the user interface runs in, the resolver of user-defined data
// types, and the client-side part of approval chains.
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

    /// <summary>Resolves user-defined data types for the client; the stand-in looks none up, so it keeps nothing to forget.</summary>
    public partial class DefinedTypeMetadataResolver : IDefinedTypeResolver
    {
        public void Invalidate(string typeName)
        {
        }
    }

    /// <summary>The client side of approval chains.</summary>
    public partial class ApprovalChainClientSideHelper
    {
    }
}
