using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Portal;

namespace NorbeTix.UI.LocalServices
{
    /// <summary>
    /// Gives read access to the portal settings.
    /// </summary>
    public interface IPortalSettingsService
    {
        PortalSettings PortalSettings { get; }

        /// <summary>
        /// The settings the portal's chrome is drawn from (its logo among them).
        /// </summary>
        PortalSettings GetBasicPortalSetupInfo();
    }
}
