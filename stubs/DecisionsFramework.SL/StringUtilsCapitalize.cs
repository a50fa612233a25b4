// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the string helper the form
// designer uses for its titles ("form" -> "Form").
namespace DecisionsFramework
{
    public static partial class StringUtils
    {
        /// <summary>The text with its first letter in upper case.</summary>
        public static string CapitalizeString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return char.ToUpperInvariant(value[0]) + value.Substring(1);
        }
    }
}
