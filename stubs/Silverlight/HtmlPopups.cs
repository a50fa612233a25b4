// Stand-in for Silverlight's System.Windows.Browser: whether the hosting page lets the plug-in open popup
// windows, and navigation with window features (this stand-in browser records the navigation only, so the
// features are not applied).
using System;

namespace System.Windows.Browser
{
    public static class HtmlPopupExtensions
    {
        // Same-domain hosts let the plug-in open popups unless the page turns it off.
        private static bool popupWindowAllowed = true;

        extension(HtmlPage)
        {
            public static bool IsPopupWindowAllowed
            {
                get { return popupWindowAllowed; }
                set { popupWindowAllowed = value; }
            }
        }

        public static void Navigate(this HtmlWindow window, Uri navigateToUri, string target, string targetFeatures)
        {
            window.Navigate(navigateToUri, target);
        }
    }
}
