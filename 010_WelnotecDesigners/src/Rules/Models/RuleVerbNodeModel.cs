/*
 * Represents a non-leaf node in the rule verb tree, whose children load through a
 * RuleVerbTreeModel built from the same session, step and path. The label is the path's last
 * segment, so ["Data", "Lists"] shows "Lists". A null or empty root path leaves the label unset.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Rules.Models
{
    public sealed class RuleVerbNodeModel : SilverNodeModelBase<RuleVerbTreeModel>
    {
        /// <summary>
        /// Gets the Node Path that this node represents
        /// </summary>
        public string[] NodePath { get; private set; }

        public RuleVerbNodeModel(string ruleSessionId, string ruleStepId)
            : this(ruleSessionId, ruleStepId, null)
        {
        }
        public RuleVerbNodeModel(string ruleSessionId, string ruleStepId, string[] path)
            : base(new RuleVerbTreeModel(ruleSessionId, ruleStepId, path))
        {
            this.NodePath = path;
            if (path != null && path.Length > 0)
                Label = path[path.Length - 1];
        }
    }
}
