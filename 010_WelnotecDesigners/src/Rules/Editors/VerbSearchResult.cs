/*
 * Holds one toolbox step whose label matched a search, split around the first case-insensitive
 * match, along with the step's toolbox entry.
 */
using DecisionsFramework.Design.Flow;

namespace Welnotec.Designers.Rules.Editors
{
    public class VerbSearchResult
    {
        public string LeftPart { get; private set; }
        public string CenterPart { get; private set; }
        public string RightPart { get; private set; }
        public FlowStepToolboxInformation ToolboxInfo { get; private set; }

        private VerbSearchResult(string leftPart, string centerPart, string rightPart)
        {
            this.LeftPart = leftPart;
            this.CenterPart = centerPart;
            this.RightPart = rightPart;
        }

        internal static VerbSearchResult Build(FlowStepToolboxInformation info, string criteria)
        {
            if (info == null || string.IsNullOrWhiteSpace(info.Label) || string.IsNullOrWhiteSpace(criteria)) return null;
            int idx = info.Label.ToLower().IndexOf(criteria.ToLower());
            if (idx == -1) return null;

            string lp = info.StepNode == null ? string.Empty : string.Join(" \\ ", info.StepNode);
            if (lp.Length > 0) lp += " \\ ";
            // LeftPart is the StepNode entries joined by " \ ", followed by the label text before
            // the match. Example: StepNode Data, Text, label "Join Strings", criteria "str" gives
            // idx 5, LeftPart "Data \ Text \ Join ", CenterPart "Str" and RightPart "ings".
            lp += info.Label.Substring(0, idx);

            string cp = info.Label.Substring(idx, criteria.Length);
            string rp = info.Label.Substring(idx + criteria.Length);

            return new VerbSearchResult(lp, cp, rp) { ToolboxInfo = info };
        }
    }

}
