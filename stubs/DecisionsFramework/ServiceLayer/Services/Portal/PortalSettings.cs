// Stand-in for the outside framework's portal settings service (DecisionsFramework.ServiceLayer.Services.Portal).
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    public class PortalSettings
    {
        public string Title { get; set; } = "Portal";
        public bool CanRegisterUsers { get; set; }
        public bool ShowRememberMe { get; set; } = true;
        public bool EnableGuestAccount { get; set; }
        public string ContactUsURL { get; set; }
        public string HelpURL { get; set; }
        public string NewsFeed { get; set; }
    }

    public class PortalSettingsService
    {
        public static PortalSettingsService Instance { get; } = new PortalSettingsService();

        public PortalSettings GetPortalSettings() { return ModuleSettingsAccessor<PortalSettings>.GetSettings(); }
        public bool CanRegisterUsers() { return GetPortalSettings().CanRegisterUsers; }
        public bool ShowRememberMe() { return GetPortalSettings().ShowRememberMe; }
        public string GetTitle() { return GetPortalSettings().Title; }
    }
}
