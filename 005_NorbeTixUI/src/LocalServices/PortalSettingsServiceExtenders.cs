namespace NorbeTix.UI.LocalServices
{
	/// <summary>
	/// Values read from the portal settings.
	/// </summary>
	public static class PortalSettingsServiceExtenders
	{
		/// <summary>
		/// The bytes of the portal's logo image, or null when the portal has none.
		/// </summary>
		public static byte[] GetLogo(this IPortalSettingsService service)
		{
			if (service == null)
				return null;
			DecisionsFramework.ServiceLayer.Services.Portal.PortalSettings settings = service.GetBasicPortalSetupInfo();
			return settings == null ? null : settings.Logo;
		}
	}
}
