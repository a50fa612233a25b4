// Stands in for Silverlight's System.Windows.Browser namespace (HtmlPage, HtmlWindow, HtmlDocument, HtmlElement,
// ScriptObject, HttpUtility): the HTML page that hosts the plug-in. There is no browser here, so the page objects
// hold their properties and attributes, keep the event handlers attached to them, and remember where they were sent.
using System;
using System.Collections.Generic;
using System.Net;

namespace System.Windows.Browser
{
    public class ScriptObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object GetProperty(string name)
        {
            object value;
            return properties.TryGetValue(name, out value) ? value : null;
        }

        public void SetProperty(string name, object value)
        {
            properties[name] = value;
        }

        /// <summary>Calls a script method. With no script engine the call is kept in Invocations and returns null.</summary>
        public object Invoke(string name, params object[] args)
        {
            Invocations.Add(new KeyValuePair<string, object[]>(name, args));
            return null;
        }

        public List<KeyValuePair<string, object[]>> Invocations { get; } = new List<KeyValuePair<string, object[]>>();
    }

    public class HtmlObject : ScriptObject
    {
        private readonly Dictionary<string, List<EventHandler>> handlers = new Dictionary<string, List<EventHandler>>();

        public bool AttachEvent(string eventName, EventHandler handler)
        {
            List<EventHandler> list;
            if (!handlers.TryGetValue(eventName, out list))
                handlers[eventName] = list = new List<EventHandler>();
            list.Add(handler);
            return true;
        }

        public void DetachEvent(string eventName, EventHandler handler)
        {
            List<EventHandler> list;
            if (handlers.TryGetValue(eventName, out list))
                list.Remove(handler);
        }

        /// <summary>Raises a page event on this object, as the browser would.</summary>
        public void RaiseEvent(string eventName)
        {
            List<EventHandler> list;
            if (handlers.TryGetValue(eventName, out list))
                foreach (EventHandler handler in list.ToArray())
                    handler(this, EventArgs.Empty);
        }
    }

    public partial class HtmlElement : HtmlObject
    {
        private readonly Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string GetAttribute(string name)
        {
            string value;
            return attributes.TryGetValue(name, out value) ? value : null;
        }

        public void SetAttribute(string name, string value)
        {
            attributes[name] = value;
        }
    }

    public partial class HtmlDocument : HtmlObject
    {
        private readonly HtmlElement documentElement = new HtmlElement();

        public HtmlDocument()
        {
            DocumentUri = new Uri("http://localhost/");
        }

        /// <summary>The address of the hosting page; set it to point the client at its server.</summary>
        public Uri DocumentUri { get; set; }

        public HtmlElement DocumentElement
        {
            get { return documentElement; }
        }
    }

    public class HtmlWindow : HtmlObject
    {
        /// <summary>Where the last Navigate call sent the window, and to which target frame.</summary>
        public Uri LastNavigatedUri { get; private set; }

        public string LastNavigationTarget { get; private set; }

        public void Navigate(Uri navigateToUri)
        {
            Navigate(navigateToUri, "_self");
        }

        public void Navigate(Uri navigateToUri, string target)
        {
            LastNavigatedUri = navigateToUri;
            LastNavigationTarget = target;
        }

        /// <summary>Runs script in the page. With no script engine the code is kept in Evaluated and null is returned.</summary>
        public object Eval(string code)
        {
            Evaluated.Add(code);
            return null;
        }

        public List<string> Evaluated { get; } = new List<string>();
    }

    public static class HtmlPage
    {
        private static readonly HtmlWindow window = new HtmlWindow();
        private static readonly HtmlDocument document = new HtmlDocument();
        private static readonly HtmlElement plugin = new HtmlElement();

        public static HtmlWindow Window
        {
            get { return window; }
        }

        public static HtmlDocument Document
        {
            get { return document; }
        }

        public static HtmlElement Plugin
        {
            get { return plugin; }
        }

        /// <summary>The page bridge of this stand-in (Window, Document, Plugin) is always there.</summary>
        public static bool IsEnabled
        {
            get { return window != null && document != null; }
        }
    }

    public static class HttpUtility
    {
        public static string UrlEncode(string url)
        {
            return WebUtility.UrlEncode(url);
        }

        public static string UrlDecode(string url)
        {
            return WebUtility.UrlDecode(url);
        }

        public static string HtmlEncode(string html)
        {
            return WebUtility.HtmlEncode(html);
        }

        public static string HtmlDecode(string html)
        {
            return WebUtility.HtmlDecode(html);
        }
    }
}
