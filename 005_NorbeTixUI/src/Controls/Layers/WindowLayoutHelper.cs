using NorbeTix.UI.LocalServices;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// Keeps the size and position of windows and popups between sessions, per window id, in the
	/// local settings. Without an id or a local settings service nothing is stored or found.
	/// </summary>
	public static class WindowLayoutHelper
	{
		private const string KeyPrefix = "windowlayout:";

		public static void SaveSizeAndPosition(string windowId, double left, double top, double width, double height, double hostWidth, double hostHeight, SilverWindowState windowState)
		{
			ILocalSettingsService settings = LocalServicesHelper.LocalSettingsService;
			if (string.IsNullOrEmpty(windowId) || settings == null)
				return;
			settings.SaveSettings(KeyPrefix + windowId, new WindowLayoutInformation
			{
				Left = left,
				Top = top,
				Width = width,
				Height = height,
				HostWidth = hostWidth,
				HostHeight = hostHeight,
				WindowState = windowState
			});
		}

		/// <summary>
		/// The layout stored for the window id, or null.
		/// </summary>
		public static WindowLayoutInformation RestoreSizeAndPosition(string windowId)
		{
			ILocalSettingsService settings = LocalServicesHelper.LocalSettingsService;
			if (string.IsNullOrEmpty(windowId) || settings == null)
				return null;
			return settings.LoadSettings<WindowLayoutInformation>(KeyPrefix + windowId);
		}
	}
}
