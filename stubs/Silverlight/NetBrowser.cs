// Stands in for Silverlight's System.Net.Browser.WebRequestCreator: the choice between the browser's and the
// client's HTTP stack. Both make ordinary .NET HTTP requests here.
using System;
using System.Net;

namespace System.Net.Browser
{
    public static class WebRequestCreator
    {
        private static readonly IWebRequestCreate http = new HttpRequestCreator();

        public static IWebRequestCreate BrowserHttp
        {
            get { return http; }
        }

        public static IWebRequestCreate ClientHttp
        {
            get { return http; }
        }

        private sealed class HttpRequestCreator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateHttp(uri);
            }
        }
    }
}
