using System;
using System.Windows;
using Welnotec.Core;

namespace Welnotec.Host.Actions
{
    public static class PortalHelper
    {
        /// <summary>
        /// Takes a derivitive of "/Silverlight.aspx?name=silverlight&page=form" and returns the current
        /// site's equivalent.  Example:  "/silverlight.aspx?name=silverlight&page=form" gets a few levels
        /// deep and then gets translated to "http://site/silverlight.aspx?name=silverlight&page=form"
        /// </summary>
        public static string MakePortalBaseUrl(string relativeUrl)
        {
            UriBuilder ub = new UriBuilder(Application.Current.Host.Source);
            string portalRoot = String.Empty;
            // Without "/slui/" in the path, portalRoot stays empty and the relative URL is
            // returned unchanged.
            if (ub.Path.IndexOf("/slui/", StringComparison.OrdinalIgnoreCase) > -1)
            {
                portalRoot = Application.Current.Host.Source.AbsoluteUri.Substring(0, 
                    Application.Current.Host.Source.AbsoluteUri.IndexOf("slui/", StringComparison.OrdinalIgnoreCase));
            }
            return portalRoot + relativeUrl;
        }
    }
}
