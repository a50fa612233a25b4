using System;
using System.Windows.Browser;
using DecisionsFramework.SL;

namespace NorbeTix.UI.LocalServices
{
	/// <summary>
	/// Navigation the portal's navigation service offers besides its folders: leaving for a URL.
	/// </summary>
	public static class NavigationServiceExtenders
	{
		/// <summary>
		/// Opens the address (relative to the current page when it is not absolute) in a new
		/// browser window when inNewWindow or showInPopup is set, else in place of the portal.
		/// An empty address does nothing.
		/// </summary>
		public static void NavigateToUrl(this INavigationService service, string url, bool inNewWindow, bool showInPopup)
		{
			if (string.IsNullOrWhiteSpace(url))
				return;
			Uri target = new Uri(url, UriKind.RelativeOrAbsolute);
			if (!target.IsAbsoluteUri && HtmlPage.Document.DocumentUri != null)
				target = new Uri(HtmlPage.Document.DocumentUri, target);
			string frame = inNewWindow || showInPopup ? "_blank" : "_self";
			SilverDispatcher.Send(() => HtmlPage.Window.Navigate(target, frame));
		}
	}
}
