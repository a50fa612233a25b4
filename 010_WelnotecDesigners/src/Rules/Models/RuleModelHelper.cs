/*
 * Builds a rule tree model from flat display rows that name their parent by group id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Flow.Service;
using NorbeTix.UI.Contexts;

namespace Welnotec.Designers.Rules.Models
{
	internal static class RuleModelHelper
    {
        /// <summary>
        /// Overload for non-debug use with no context.
        /// </summary>
        internal static AllGroupModel ConvertToModel(this RuleStepDisplayData[] displayData, string ruleSessionId)
        {
            return ConvertToModel(displayData, ruleSessionId, false, default(ISilverContext));
        }

        internal static AllGroupModel ConvertToModel(this RuleStepDisplayData[] displayData, string ruleSessionId, bool debugMode, ISilverContext context)
        {
            AllGroupModel root = null;
            // Root rows are those with no parent group id. Exactly one root is required, and it
            // must be of type All; otherwise "No root rule found" is thrown.
            var rootSteps = displayData.Where(s => string.IsNullOrWhiteSpace(s.ParentGroupId)).ToArray();

            if (rootSteps != null && rootSteps.Length == 1 && rootSteps[0].StepType == RuleStepType.All) {
                root = new AllGroupModel(ruleSessionId, rootSteps[0], debugMode, context);
                var groups = new Dictionary<string, IRuleGroup>();
                groups.Add(root.Id, root);
                var remainingSteps = new List<RuleStepDisplayData>(displayData.Where(d => !string.IsNullOrWhiteSpace(d.ParentGroupId)));
                // Rows may come in any order, so each pass adds every row whose parent group is
                // already known and registers any new groups for later passes. For example, a step
                // listed before its parent group is placed on the next pass. A pass that adds
                // nothing means some parent id never resolves, and the tree is rejected.
                while (remainingSteps.Count > 0) {
                    bool itemAdded = false;
                    foreach (var display in remainingSteps.ToArray()) {
                        var groupId = display.ParentGroupId ?? string.Empty;
                        if (!groups.ContainsKey(groupId)) continue;
                        var item = groups[groupId].AddItem(display, true);
                        if (item is IRuleGroup) groups.Add(item.Id, (IRuleGroup) item);
                        remainingSteps.Remove(display);
                        itemAdded = true;
                    }
                    if (!itemAdded) throw new InvalidOperationException("Invalid rule tree structure.");
                }
                return root;
            }
            throw new InvalidOperationException("No root rule found.");
        }

    }
}
