// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): merging data into a text that names
// fields in brackets ("Order [OrderId] of [Customer]"), as the merge text editors write them.
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace DecisionsFramework.Utilities.Data
{
    public static partial class MergeDataUtility
    {
        private static readonly Regex FieldPattern = new Regex(@"\[([^\[\]]+)\]");

        /// <summary>
        /// The template with each [Name] replaced by the string of data's value of that name (empty for null). With raw
        /// the values go in as they are, otherwise HTML-encoded. A bracketed name the data does not hold stays as written.
        /// </summary>
        public static string GetRawMergedString(string template, IDictionary<string, object> data, bool raw)
        {
            if (string.IsNullOrEmpty(template) || data == null)
                return template;
            return FieldPattern.Replace(template, match =>
            {
                object value;
                if (!data.TryGetValue(match.Groups[1].Value, out value))
                    return match.Value;
                string text = value == null ? string.Empty : value.ToString();
                return raw ? text : WebUtility.HtmlEncode(text);
            });
        }
    }
}
