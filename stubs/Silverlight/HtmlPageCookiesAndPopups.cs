// Stands in for Silverlight's HtmlDocument.Cookies (the hosting page's cookie string, "name=value; ..."),
// HtmlPopupWindowOptions and HtmlPage.PopupWindow (this stand-in browser records the navigation in the page's
// window; no separate window opens).
using System;

namespace System.Windows.Browser
{
    public partial class HtmlDocument
    {
        /// <summary>The page's "cookie" property, as document.cookie is in the browser.</summary>
        public string Cookies
        {
            get { return (GetProperty("cookie") as string) ?? string.Empty; }
            set { SetProperty("cookie", value ?? string.Empty); }
        }
    }

    public class HtmlPopupWindowOptions
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
    }

    public static class HtmlPopupWindowExtensions
    {
        extension(HtmlPage)
        {
            public static HtmlWindow PopupWindow(Uri navigateToUri, string target, HtmlPopupWindowOptions options)
            {
                HtmlPage.Window.Navigate(navigateToUri, target);
                return HtmlPage.Window;
            }
        }
    }
}
