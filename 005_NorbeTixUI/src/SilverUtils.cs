using System;
using System.Collections.Generic;
using System.Windows;
using NorbeTix.UI.Core;

namespace NorbeTix.UI
{
	/// <summary>
	/// Access to the running application (ISilverApplication) and the parameters its host page
	/// passed in.
	/// </summary>
	public static class SilverUtils
	{
		/// <summary>
		/// The running application, or null when the current application is not a silver one.
		/// </summary>
		public static ISilverApplication SilverApplication
		{
			get { return Application.Current as ISilverApplication; }
		}

		/// <summary>
		/// The host page parameters; empty when there is no silver application.
		/// </summary>
		public static IDictionary<string, string> HostParameters
		{
			get
			{
				ISilverApplication app = SilverApplication;
				return (app == null ? null : app.InitParameters) ?? new Dictionary<string, string>();
			}
		}

		/// <summary>
		/// The host parameter with the given key, or defaultValue when the host did not pass it.
		/// </summary>
		public static string GetHostParameter(string key, string defaultValue)
		{
			string value;
			if (key != null && HostParameters.TryGetValue(key, out value))
				return value;
			return defaultValue;
		}

		/// <summary>
		/// Whether the shared-memory channel to the host is available; kept on the application.
		/// </summary>
		public static bool IsSHMAvailable
		{
			get
			{
				ISilverApplication app = SilverApplication;
				return app != null && app.IsSHMAvailable;
			}
			set
			{
				ISilverApplication app = SilverApplication;
				if (app != null)
					app.IsSHMAvailable = value;
			}
		}

		/// <summary>
		/// True once the application has started to shut down.
		/// </summary>
		public static bool IsApplicationShutingDown
		{
			get
			{
				ISilverApplication app = SilverApplication;
				return app != null && app.IsShutingDown;
			}
		}
	}
}
