/*
 * Tries to restore a lost server connection, then either logs out or rebuilds the view.
 * ReconnectNow returns true at once during shutdown; otherwise it echoes the server and runs
 * RestoreServices, turning any exception into false. RestoreServices reads the DecisionsSessionID
 * cookie on the UI thread, logs in again with it and writes the returned session value back. It
 * then checks connectivity, pinging only when no session was reused and always reloading the theme
 * unless a login redirect is already decided. The result picks, on the UI thread, between logout
 * and reloading.
 */
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Logging;
using DecisionsFramework.ServiceLayer.Utilities;
using System;
using System.ServiceModel;
using System.Threading;
using System.Windows.Browser;
using System.Xml.Linq;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.SL;
using NorbeTix.UI.Themes;
using System.Xml;

namespace Welnotec.Host.LocalServices{
  public static class ReconnectManager{

    internal static bool ReconnectNow()
    {
        if (SilverUtils.IsApplicationShutingDown)
            return true;

        bool result = false;

        try
        {
            ClientEventsHandler.Echo();
            RestoreServices();
            result = true;
        }
        catch {}

        return result;
    }

    private static void RestoreServices()
    {
        string reusableSessionId = null;
        int cookieVariableIndex = -1;
        ManualResetEvent mre = new ManualResetEvent(false);
        string[] cookies = new string[0];
        // The cookie string is read through the dispatcher, and the event blocks this thread until
        // that delegate has filled the array.
        SilverDispatcher.Send(() => {
            cookies = HtmlPage.Document.Cookies.Split(';');
            mre.Set();
        });
        mre.WaitOne();
        mre.Dispose();
        foreach (string cookie in cookies)
        {
            // The index is advanced before the match test, so after the break it points at the
            // session cookie; for "a=1; DecisionsSessionID=xyz" it ends at 1 and that entry is
            // replaced.
            cookieVariableIndex++;

            string[] cookieVariableValue = cookie.Trim().Split('=');
            // Entries without exactly one '=' are skipped, so a value that itself contains '=' is
            // never matched.
            if (cookieVariableValue.Length == 2)
            {
                if (cookieVariableValue[0] == "DecisionsSessionID")
                {
                    reusableSessionId = cookieVariableValue[1];
                    break;
                }
            }
        }

        if (reusableSessionId != null)
        {
            AccountServiceClient client = new AccountServiceClient();
            try
            {
                SessionUserContext sessionUserContext = client.LoginUser(new SessionUserContext { SessionValue = reusableSessionId });
                if (sessionUserContext != null)
                {
                    if (cookieVariableIndex > -1)
                    {
                        cookies[cookieVariableIndex] = String.Format("DecisionsSessionID={0}", sessionUserContext.SessionValue);
                    }
                    else
                    {
                        cookies = new string[]{ String.Format("DecisionsSessionID={0}" , sessionUserContext.SessionValue) };
                    }
                    

                    // Written on the UI thread, as the cookies were read.
                    SilverDispatcher.Send(() => HtmlPage.Document.SetProperty("cookie", String.Join(";", cookies)));
                }
            }
            catch(Exception exc)
            {
                // Clearing the id makes the ping below run, so a failed relogin still gets a
                // connectivity check.
                reusableSessionId = null;
                exc.LogWarning();
            }
        }


        bool shouldRedirectToLogin = false;

        // just check for the general connection
        try
        {
            if (reusableSessionId == null)
            {
                ClientEventsHandler.Ping();
            }
        }
        catch (Exception eh)
        {
            eh.LogFatal();
            if (eh is FaultException<FrameworkFault>)
            {

                FaultException<FrameworkFault> exc = (FaultException<FrameworkFault>)eh;
                if (exc.Detail != null)
                {
                    // Only a FrameworkFault with error code 30003 forces the login redirect; other
                    // ping failures are logged and fall through to the theme check.
                    if (exc.Detail.ErrorCode == 30003)
                    {
                        shouldRedirectToLogin = true;
                    }
                }

            }
        }

        if (!shouldRedirectToLogin)
        {
            // Try reload theme to verify connectivity to server
            XElement theme = null;
            try
            {
                // A null theme or an XmlException means login; other exceptions from the load
                // leave this method, and ReconnectNow then returns false.
                theme = ThemesHelper.Load();
            }
            catch (XmlException)
            {
                theme = null;
            }

            // if not - redirect to login
            if (theme == null)
                shouldRedirectToLogin = true;
        }

        SilverDispatcher.Send(() => {
            // and restore application view from login or navigate to current url for hosted
            if (shouldRedirectToLogin)
                Welnotec.Host.LocalServices.NavigationService.Instance.Logout();
            else
            {
                // Hosted applications navigate to an empty relative URI with the second argument
                // true to reload the current address; otherwise the whole portal restarts.
                if (SilverUtils.SilverApplication.IsHosted)
                {
                    // reload current url
                    System.Uri url = new System.Uri(string.Empty, System.UriKind.Relative);
                    Welnotec.Host.LocalServices.NavigationService.Instance.NavigateToUri(url, true);
                }
                else
                {
                    Welnotec.Host.LocalServices.NavigationService.Instance.RestartPortal();
                }
            }
        });
    }
  }
}
