using System;
using System.Linq;

using Welnotec.Designers.Common.Inspector;
using Welnotec.Designers.Common.Validation;

using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Flow.Service;
using System.ComponentModel;

namespace Welnotec.Designers.Rules.Models
{
    /// <summary>
    /// Represents an item in a component tree.
    /// </summary>
    public abstract class ComponentNodeBase<TModel> : SilverNodeModelBase<TModel>, IComponentNode
        where TModel : ISilverTreeModel
    {
        /// <summary>
        /// Gets the item this node represents.
        /// </summary>
        public IRuleItem Item { get; private set; }

        /// <summary>
        /// Initializes the ComponentNodeBase class.
        /// </summary>
        /// <param name="item">A data item that sits behind the node.</param>
        /// <param name="model">Tree model.</param>
        /// <exception cref="ArgumentNullException">Null <see cref="IRuleItem" /> seen.</exception>
        public ComponentNodeBase(IRuleItem item, TModel model)
            : base(model)
        {
            // Checked before Item is set, so a node never exists without an item.
            if (item == null)
                throw new ArgumentNullException("item");

            Item = item;
            // Only rule steps raise changes that affect the label; group labels depend only on
            // their step type.
            if (item is IRuleStep)
                ((IRuleStep)item).PropertyChanged += new PropertyChangedEventHandler(OnStepPropertyChanged);
            // Called in the constructor so the node has a label before any property change
            // arrives.
            UpdateLabel();
        }

        private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            // A group whose step type is neither ALL nor ANY, or an item that is not a step, keeps
            // its earlier label.
            if (Item == null)
                Label = "[n/a]";
            else if (Item is IRuleGroup && ((IRuleGroup)Item).DisplayData.StepType == RuleStepType.AllGroup)
                Label = "ALL";
            else if (Item is IRuleGroup && ((IRuleGroup)Item).DisplayData.StepType == RuleStepType.AnyGroup)
                Label = "ANY";
            else if (Item is IRuleStep)
            {
                IRuleStep step = (IRuleStep)Item;
                // The label joins anchor, verb and value with spaces; a null part leaves an extra
                // space.
                Label = string.Format("{0} {1} {2}", step.AnchorInfo, step.VerbInfo, step.ValueInfo);
            }
        }

        /// <summary>
        /// Checks if the node is a match for a given search.
        /// </summary>
        /// <param name="searchString">String to search for.</param>
        /// <returns>True is the node is a match for the search string.</returns>
        public bool IsMatch(string searchString)
        {
            // Matching ignores case and treats a null label or search as empty, so an empty search
            // matches every node.
            return (Label ?? string.Empty).ToLowerInvariant().Contains((searchString ?? string.Empty).ToLowerInvariant());
        }

        /// <summary>
        /// Clones the node.
        /// </summary>
        public ISilverNodeModel Clone()
        {
            // The clone wraps the same item in a detached tree model, so the tree state is not
            // shared but the item is.
            return new ComponentDummyNode(Item);
        }
    }

    /// <summary>
    /// Unplugged node that's used to access properties on any <see cref="IRuleItem" />.
    /// </summary>
    public sealed class ComponentDummyNode : ComponentNodeBase<DummyTreeModel>
    {
        /// <summary>
        /// Initializes the ComponentDummyNode class.
        /// </summary>
        /// <param name="item">A data item that sits behind the node.</param>
        /// <exception cref="ArgumentNullException">Null <see cref="IRuleItem" /> seen.</exception>
        public ComponentDummyNode(IRuleItem item)
            : base(item, new DummyTreeModel()) { }
    }

    /// <summary>
    /// Describes a node that represents a rule group.
    /// </summary>
    public class ComponentGroupNodeModel : ComponentNodeBase<ComponentGroupTreeModel>
    {
        /// <summary>
        /// Initializes the ComponentGroupNodeModel class.
        /// </summary>
        /// <param name="validationWatcher">The component level validation watcher.  Shared with other nodes and the diagram.</param>
        /// <param name="group">The rule group this node represents.</param>
        /// <exception cref="ArgumentNullException">Invalid <see cref="IRuleGroup" /> passed in.</exception>
        /// <exception cref="ArgumentNullException">Invalid <see cref="ValidationWatcher" /> passed in.</exception>
        public ComponentGroupNodeModel(ValidationWatcher validationWatcher, IRuleGroup group)
            : base(group, new ComponentGroupTreeModel(validationWatcher, group)) { }
    }
}
