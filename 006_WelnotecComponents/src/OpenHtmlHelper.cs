using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Browser;
using Welnotec.Core;

namespace Welnotec.Components	
{
    public static class OpenHtmlHelper
    {
        /// <summary>
        /// Also used as the script element's Id, which is how an earlier injection is found again.
        /// </summary>
        static readonly string popupScriptName = "silverHtmlDisplayPopup";

        public static void PopupHtml(string html, int width, int height, bool isChrome)
        {
            //In SL5, the <head> is already declared. We need to grab it and add a <script>
            //tag to it if one does not alreay exist that contains the functionality we need
            HtmlElement head = HtmlPage.Document.GetElementsByTagName ("head")[0] as HtmlElement;

            //This script only needs to be attaced once per page, so check for a
            //specific ID and add the script if it does not yet exist
            if (!PopupScriptExists (head))
            {
                StringBuilder script = new StringBuilder ();

                // Width, height and chrome are baked into the script the first time it is added,
                // so later calls with other sizes reuse the first values.
                script.AppendLine ("function " + popupScriptName + "(html) {");

                //Open a new window 
                script.AppendLine (String.Format ("var myWindow = window.open(\"\", \"SilverHtmlDisplay\", \"width={0}, height={1}, toolbar={2}\");", width, height, isChrome? "no":"yes"));

                // Every call writes into the same window named SilverHtmlDisplay, so a second
                // popup reuses the open window instead of making a new one.
                script.AppendLine ("myWindow.document.open();");
                script.AppendLine ("myWindow.document.write(html);");
                script.AppendLine ("myWindow.document.close();");

                script.AppendLine ("}");

                HtmlDocument doc = HtmlPage.Document;
                HtmlElement scriptElement = doc.CreateElement ("script");
                // The Id must match popupScriptName or PopupScriptExists never finds it and the
                // script gets added again on every call.
                scriptElement.Id = popupScriptName;
                scriptElement.SetAttribute ("type", "text/javascript");
                ((ScriptObject)scriptElement).SetProperty ("text", script.ToString ());

                head.AppendChild (scriptElement);
            }
            //Now that the script exists
            //invoke our script passing it the html that will be displayed
            //inside of the newly opened window
            HtmlPage.Window.Invoke (popupScriptName, html);
        }

        //If a script with the specific ID exists, it is safe to assume 
        //that this page has the script we need
        private static bool PopupScriptExists (HtmlElement head)
        {
            // Children may hold non-element nodes such as text, which are skipped.
            foreach (ScriptObject item in head.Children)
            {
                HtmlElement element = item as HtmlElement;

                if (element == null) { continue; }

                if (element.Id == popupScriptName)
                {
                    return true;
                }
            }

            return false;
        }

        public static void OpenUrl(string url, bool relativeToBaseURL, int width, int height, bool isChrome)
        {
            // Get the base URL
            UriBuilder uri = new UriBuilder(SilverApplication.Current.Host.Source);
            string hostURI = string.Empty;
            if (uri.Path.IndexOf("/silverbin/", StringComparison.OrdinalIgnoreCase) > -1)
            {
                hostURI = SilverApplication.Current.Host.Source.AbsoluteUri.Substring(0, SilverApplication.Current.Host.Source.AbsoluteUri.IndexOf("silverbin/", StringComparison.OrdinalIgnoreCase));
            }

            // An empty url opens nothing.
            if (!String.IsNullOrEmpty(url))
            {
                Uri openUri;

                if (!relativeToBaseURL)
                    openUri = new Uri(url, UriKind.Absolute);
                else
                    openUri = new Uri(hostURI + url, UriKind.Absolute);

                // Without popup permission only the target is passed, so size and toolbar options
                // are dropped.
                if (HtmlPage.IsPopupWindowAllowed)
                {
                    string isToolbar = isChrome ? "no" : "yes";

                    HtmlPage.Window.Navigate(openUri, "_blank", "directories=no,menubar=no,resizable=yes,scrollbars=yes,status=no,titlebar=no,toolbar=" + isToolbar + ",width=" + width + ",height=" + height);
                }
                else
                {
                    HtmlPage.Window.Navigate(openUri, "_blank");
                }
            }
        }
    }
}
