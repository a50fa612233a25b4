// Stand-in for the outside framework's directory sign-in settings (DecisionsFramework.ServiceLayer.Services.Accounts.ActiveDirectory).
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Accounts.ActiveDirectory
{
    public class ActiveDirectorySettings
    {
        public bool AutoSignIn { get; set; }

        public static ActiveDirectorySettings GetSettings() { return ModuleSettingsAccessor<ActiveDirectorySettings>.GetSettings(); }
    }
}
