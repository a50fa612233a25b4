/*
 * Classifies a platform URL string and builds the matching action object. GetPlatformActionType
 * parses the string as a URI and checks for the reportaction scheme with host flow or url. Failing
 * that, it falls back to a separator test and then to Default. BuildPlatformActionFromUrl maps the
 * result to a RunFlow, OpenUrl or Default action.
 */
using System;

namespace Welnotec.Controls.ReportDesigner
{
    public static class PlatformActionHelper
    {
        public static IPlatformAction BuildPlatformActionFromUrl(String platformUrl)
        {
            PlatformAction platformAction = null;
            PlatformActionType platformActionType = GetPlatformActionType(platformUrl);
            if (platformActionType == PlatformActionType.RunFlow)
            {
                platformAction = new RunFlowPlatformAction(platformUrl);

            }
            else if (platformActionType == PlatformActionType.OpenUrl)
            {
                platformAction = new OpenUrlPlatformAction(platformUrl);
            }
            else if (platformActionType == PlatformActionType.Default)
            {
                platformAction = new DefaultPlatformAction(platformUrl);
            }
            // Unkown is the only type with no action, so null means the string was null or empty
            // or did not parse as a URI.
            return platformAction;
        }

        public static PlatformActionType GetPlatformActionType(String platformUrl)
        {
            PlatformActionType platformActionType = PlatformActionType.Unkown;

            if (!String.IsNullOrEmpty(platformUrl))
            {
                Uri uri;
                if (Uri.TryCreate(platformUrl, UriKind.RelativeOrAbsolute, out uri))
                {
                    // Due to a bug with accessing Scheme and Host before SL 5.1 release we opted to do a warped try catch
                    string scheme;
                    try { scheme = uri.Scheme; }
                    catch (InvalidOperationException) { scheme = null; }
                    string host;
                    try { host = uri.Host; }
                    catch (InvalidOperationException) { host = null; }

                    // A relative URI yields no scheme or host, so it skips the scheme test and
                    // goes straight to the fallback below.
                    if (scheme != null && host != null)
                    {
                        if (0 == String.Compare("reportaction", uri.Scheme, StringComparison.OrdinalIgnoreCase)) // ignore case 
                        {
                            if (0 == String.Compare("flow", uri.Host, StringComparison.OrdinalIgnoreCase))
                            {
                                platformActionType = PlatformActionType.RunFlow;
                            }
                            else if (0 == String.Compare("url", uri.Host, StringComparison.OrdinalIgnoreCase))
                            {
                                platformActionType = PlatformActionType.OpenUrl;
                            }
                        }
                    }
                    if (platformActionType == PlatformActionType.Unkown)
                    {
                        // This is the same sequence as ReportColumn.URL_TEXT_SEPARATOR; any string
                        // holding it counts as OpenUrl, even when it is not a reportaction URI.
                        if (platformUrl.Contains("|^|"))
                        {
                            platformActionType = PlatformActionType.OpenUrl;
                        }
                        else if (uri != null)
                        {
                            platformActionType = PlatformActionType.Default;
                        }
                    }
                }
            }

            return platformActionType;
        }

    }
}
