/*
 * Keeps an ordered list of rule items under a group, and raises events and notifies step siblings
 * whenever that list changes. Subclasses build items through the abstract AddItem(displayData,
 * isLoading) and then call the protected AddItem(item), which links each child back to this group.
 * RemoveItem by id looks the child up locally. InvokeRemoveItem instead asks the rule edit service
 * to remove the step and leaves the local list as it is. AllChildren extends the direct children
 * with whatever AllChildrenInternal supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Flow.Service;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;

namespace Welnotec.Designers.Rules.Models {

    public abstract class RuleGroupModelBase : RuleModelBase, IRuleGroup {

        public event Action<IRuleCollection, IRuleItem> ItemAdded;

        public event Action<IRuleCollection, IRuleItem> ItemRemoved;


        protected List<IRuleItem> children = new List<IRuleItem>();
        public IEnumerable<IRuleItem> Children {
            get { return children; }
        }

        /// <summary>
        /// Direct children come first, then the extra items from AllChildrenInternal; a null from
        /// either side counts as empty.
        /// </summary>
        public IEnumerable<IRuleItem> AllChildren {
            get { return (Children ?? new IRuleItem[0]).Concat(AllChildrenInternal() ?? new IRuleItem[0]); }
        }

        protected virtual IEnumerable<IRuleItem> AllChildrenInternal() {
            return new IRuleItem[0];
        }


        public bool IsFirst(IRuleItem item) {
            return (Children ?? new IRuleItem[0]).FirstOrDefault() == item;
        }

        /// <summary>
        /// Compares against the last child that is an IRuleStep, so trailing non-step items are
        /// skipped. IsFirst, by contrast, compares against the first child of any kind.
        /// </summary>
        public bool IsLast(IRuleItem item) {
            return (Children ?? new IRuleItem[0]).LastOrDefault(x => x is IRuleStep) == item;
        }

        public int IndexOf(IRuleItem item) {
            return children.IndexOf(item);
        }


        public RuleGroupModelBase(string ruleSessionId, RuleStepDisplayData displayData) : base(ruleSessionId, displayData) { }

        public abstract IRuleItem AddItem(RuleStepDisplayData displayData, bool isLoading);

        /// <summary>
        /// Matches the first child whose Id equals ruleStepId; an unknown id does nothing.
        /// </summary>
        public virtual void RemoveItem(string ruleStepId) {
            IRuleItem item = children.FirstOrDefault(i => i != null && i.Id == ruleStepId);
            if (item != null) RemoveItem(item);
        }

        /// <summary>
        /// Only sends RemoveStep with the session id and step id; the children list is not changed
        /// here.
        /// </summary>
        public void InvokeRemoveItem(string ruleStepId) {
            IRuleItem item = children.FirstOrDefault(i => i != null && i.Id == ruleStepId);
            if (item != null) {
                Action<RuleEditServiceClient> invocation = null;
                invocation = delegate(RuleEditServiceClient client) {
                    client.RemoveStep(SilverServices.Context, RuleSessionId, item.Id);
                };
                RuleServiceHelper.ExecuteOnRuleEditService(invocation, "Error deleting rule step.", string.Empty);
            }
        }

        /// <summary>
        /// ParentGroup is set after the add and before ItemAdded fires, so handlers see an item
        /// that is already linked. Every RuleStepModel child, including the new one, then gets
        /// SiblingsUpdated.
        /// </summary>
        protected void AddItem(IRuleItem item) {
            if (item == null) throw new ArgumentNullException("item");
            children.Add(item);
            item.ParentGroup = this;

            if (ItemAdded != null) ItemAdded(this, item);

            foreach (RuleStepModel sibling in children.OfType<RuleStepModel>()) sibling.SiblingsUpdated();
        }

        /// <summary>
        /// Items not in the list return early, so ItemRemoved cannot fire twice for one item. A
        /// removed step is deselected after the event; its ParentGroup still points at this group.
        /// </summary>
        protected void RemoveItem(IRuleItem item) {
            if (item == null || !children.Contains(item)) return;
            children.Remove(item);

            if (ItemRemoved != null) ItemRemoved(this, item);
            if (item is IRuleStep) ((IRuleStep)item).IsSelected = false;

            foreach (RuleStepModel sibling in children.OfType<RuleStepModel>()) sibling.SiblingsUpdated();
        }

    }

}
