// Stand-in for the outside framework's string helpers (DecisionsFramework.Utilities.StringUtils).
using System.Text;

namespace DecisionsFramework.Utilities
{
    public static class StringUtils
    {
        /// <summary>Keeps only the characters a C# identifier may hold (letters, digits, '_').</summary>
        public static string StripInvalidCharactersFromLanguageName(string name)
        {
            if (name == null)
                return null;
            StringBuilder sb = new StringBuilder(name.Length);
            foreach (char c in name)
                if (char.IsLetterOrDigit(c) || c == '_')
                    sb.Append(c);
            return sb.ToString();
        }
    }
}
