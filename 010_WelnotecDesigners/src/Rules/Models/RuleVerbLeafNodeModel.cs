using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Flow;

namespace Welnotec.Designers.Rules.Models
{
    /// <summary>
    /// Leaf node for one catalogue action. Its DummyTreeModel gives it a tree model without any
    /// children of its own.
    /// </summary>
    public sealed class RuleVerbLeafNodeModel : SilverNodeModelBase<DummyTreeModel>
    {
        /// <summary>
        /// Gets the session id of the rule this node belongs to
        /// </summary>
        public string RuleSessionId { get; private set; }
        /// <summary>
        /// Gets the id of the rule step this node belongs to
        /// </summary>
        public string RuleStepId { get; private set; }
        /// <summary>
        /// Gets the Node Path that this node represents
        /// </summary>
        public string[] NodePath { get; private set; }
        /// <summary>
        /// Gets the toolbox information of the step this node represents
        /// </summary>
        public FlowStepToolboxInformation ToolboxInfo { get; private set; }

        /// <summary>
        /// Uses the toolbox entry's label, so toolboxInfo must not be null here.
        /// </summary>
        public RuleVerbLeafNodeModel(string ruleSessionId, string ruleStepId, string[] path, FlowStepToolboxInformation toolboxInfo)
            : this(ruleSessionId, ruleStepId, path, toolboxInfo, toolboxInfo.Label)
        {
        }
        /// <summary>
        /// Takes a label of its own in place of the toolbox label.
        /// </summary>
        public RuleVerbLeafNodeModel(string ruleSessionId, string ruleStepId, string[] path, FlowStepToolboxInformation toolboxInfo, string label)
            : base(new DummyTreeModel())
        {
            this.RuleSessionId = ruleSessionId;
            this.RuleStepId = ruleStepId;
            this.NodePath = path;
            this.ToolboxInfo = toolboxInfo;
            this.Label = label;
        }
    }
}
