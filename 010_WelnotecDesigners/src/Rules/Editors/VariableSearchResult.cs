/*
 * Holds one variable name matched by a search, split around its first case-insensitive match so
 * the match can be shown apart, together with the full dotted path.
 */
using DecisionsFramework.Design.Flow.Mapping;
using System.Linq;

namespace Welnotec.Designers.Rules.Editors
{
    public sealed class VariableSearchResult
    {
        public string Path { get; private set; }
        public string LeftPart { get; private set; }
        public string CenterPart { get; private set; }
        public string RightPart { get; private set; }

        private VariableSearchResult(string path, string leftPart, string centerPart, string rightPart)
        {
            this.Path = path;
            this.LeftPart = leftPart;
            this.CenterPart = centerPart;
            this.RightPart = rightPart;
        }

        internal static VariableSearchResult Build(string path, DataDescription data, string criteria)
        {
            if (data == null || string.IsNullOrWhiteSpace(data.Name) || string.IsNullOrWhiteSpace(criteria)) return null;
            int idx = data.Name.ToLower().IndexOf(criteria.ToLower());
            if (idx == -1) return null;
            string pth = path ?? string.Empty;
            if (pth.Length > 0) pth += ".";
            // Example: path "Order", name "CustomerName", criteria "name" gives idx 8, LeftPart
            // "Order.Customer", CenterPart "Name", RightPart empty and Path "Order.CustomerName".
            pth += data.Name.Substring(0, idx);

            string cp = data.Name.Substring(idx, criteria.Length);
            string rp = data.Name.Substring(idx + criteria.Length);

            return new VariableSearchResult(string.IsNullOrWhiteSpace(path) ? data.Name : path + "." + data.Name, pth, cp, rp);
        }

        public override string ToString()
        {
            // Puts the dot count of LeftPart first, so the example gives "1.Order.CustomerName",
            // and sorting by this string compares that count before the text.
            return string.Format("{0}.{1}{2}{3}", LeftPart.Count(c => c == '.'), LeftPart, CenterPart, RightPart);
        }
    }
}
