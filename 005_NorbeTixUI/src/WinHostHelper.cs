using System;
using System.Windows.Browser;

namespace NorbeTix.UI
{
	/// <summary>
	/// Talks to the desktop host (WinHost) when the application runs inside it instead of a
	/// browser: the host page passes "isWinHost" = "true", and provides the script functions the
	/// notifications call.
	/// </summary>
	public static class WinHostHelper
	{
		public static bool IsAppHostedFromWinHost
		{
			get
			{
				bool hosted;
				return bool.TryParse(SilverUtils.GetHostParameter("isWinHost", "false"), out hosted) && hosted;
			}
		}

		/// <summary>
		/// Tells the host that the dialog shown in it was closed.
		/// </summary>
		public static void NotifyBrowserDialogClose()
		{
			HtmlPage.Window.Invoke("WinHostDialogClose");
		}

		/// <summary>
		/// Tells the host the new size of the dialog shown in it.
		/// </summary>
		public static void NotifyBrowserDialogResize(int width, int height)
		{
			HtmlPage.Window.Invoke("WinHostDialogResize", width, height);
		}
	}
}
