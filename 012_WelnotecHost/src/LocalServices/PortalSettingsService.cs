using DecisionsFramework.ServiceLayer.Services.Portal;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Host.LocalServices
{
    /// <summary>
    /// The portal settings of the signed-in user's portal (LocalServicesHelper.PortalSettingsService),
    /// read from the portal set-up the frontend controller loads at start and after a restart.
    /// </summary>
    internal sealed class PortalSettingsService : IPortalSettingsService
    {
        public static readonly PortalSettingsService Instance = new PortalSettingsService();

        private PortalSettingsService()
        {
        }

        public PortalSettings PortalSettings { get; private set; }

        /// <summary>
        /// The settings the portal's chrome is drawn from (the logo among them).
        /// </summary>
        public PortalSettings GetBasicPortalSetupInfo()
        {
            return this.PortalSettings;
        }

        /// <summary>
        /// Takes the settings of the loaded portal set-up and tells the views (top bar) that they
        /// changed.
        /// </summary>
        internal void Load(UserPortalSetupInfo info)
        {
            this.PortalSettings = info == null ? null : info.PortalSettings;
            NotificationsHelper.Instance.SendNotification(KnownNotificationBuses.WelnotecNotificationBus,
                new PortalSettingsChanged { PortalSettings = this.PortalSettings });
        }
    }
}
