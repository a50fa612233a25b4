// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): reading and removing the
// bracketed fields ("[Name]") of a merge text, as the report designer does when columns go away.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DecisionsFramework.Utilities.Data
{
    public static partial class MergeDataUtility
    {
        /// <summary>The names of the fields the template uses, in order; with distinct each name once. Empty for no template.</summary>
        public static string[] GetDataFields(string template, bool distinct)
        {
            if (string.IsNullOrEmpty(template))
                return new string[0];
            IEnumerable<string> names = FieldPattern.Matches(template).Cast<Match>().Select(m => m.Groups[1].Value);
            return (distinct ? names.Distinct() : names).ToArray();
        }

        /// <summary>The template without any use of the named field.</summary>
        public static string RemoveDataField(string template, string fieldName)
        {
            if (string.IsNullOrEmpty(template) || string.IsNullOrEmpty(fieldName))
                return template;
            return template.Replace("[" + fieldName + "]", string.Empty);
        }
    }
}
