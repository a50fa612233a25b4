// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): text helpers (HTML to plain
// text, display labels from data names, URI query parsing).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace DecisionsFramework
{
    public static partial class StringUtils
    {
        /// <summary>Plain text of an HTML fragment: line and paragraph breaks become new lines, other tags go, entities are decoded.</summary>
        public static string HtmlToAscii(string html)
        {
            if (string.IsNullOrEmpty(html)) return html;
            string text = Regex.Replace(html, @"<\s*br\s*/?\s*>|<\s*/\s*(p|div|li)\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(text).Trim();
        }

        /// <summary>Plain text of a help message written in the framework's HTML subset.</summary>
        public static string ConvertCustomHtmlToAscii(string html)
        {
            return HtmlToAscii(html);
        }

        /// <summary>Markup without script or style blocks, trimmed.</summary>
        public static string CleanupHtml(string html)
        {
            if (string.IsNullOrEmpty(html)) return html;
            return Regex.Replace(html, @"<\s*(script|style)[^>]*>.*?<\s*/\s*\1\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline).Trim();
        }

        /// <summary>A display label from a data name: "orderTotal_Amount" becomes "Order Total Amount".</summary>
        public static string CleanupString(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            string text = Regex.Replace(name, "[_\\-]+", " ");
            text = Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
            text = Regex.Replace(text, "\\s+", " ").Trim();
            return text.Length == 0 ? text : char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        /// <summary>The names and unescaped values of a query string ("a=1&amp;b=2", with or without the leading "?").</summary>
        public static Dictionary<string, string> UriQueryToDictionary(string query)
        {
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(query)) return result;
            foreach (string part in query.TrimStart('?').Split('&'))
            {
                if (part.Length == 0) continue;
                int eq = part.IndexOf('=');
                string name = Uri.UnescapeDataString((eq < 0 ? part : part.Substring(0, eq)).Replace('+', ' '));
                string value = eq < 0 ? string.Empty : Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
                result[name] = value;
            }
            return result;
        }
    }
}
