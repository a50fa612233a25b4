using DecisionsFramework.Design;
using DecisionsFramework.ServiceLayer.Services.Portal;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Host.LocalServices
{
    /// <summary>
    /// The designer settings of the signed-in user's portal (LocalServicesHelper.DesignerSettingsService),
    /// read from the portal set-up the application loads at start (and again after a restart).
    /// </summary>
    internal sealed class DesignerSettingsService : IDesignerSettingsService
    {
        public static readonly DesignerSettingsService Instance = new DesignerSettingsService();

        private DesignerSettingsService()
        {
        }

        public DesignerSettings DesignerSettings
        {
            get
            {
                UserPortalSetupInfo info = Core.SilverApplication.Current.UserPortalSetupInfo;
                return info == null ? null : info.DesignerSettings;
            }
        }
    }
}
