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
    }
}
