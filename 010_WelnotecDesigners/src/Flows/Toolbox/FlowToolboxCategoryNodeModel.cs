/*
 * Wraps a new FlowToolboxCategoryTreeModel built from the category path, session and favorites
 * flag, and disposing the node disposes that model.
 */
namespace Welnotec.Designers.Flows.Toolbox {

    using System;
    using System.Linq;
    using NorbeTix.UI.Tree;
    using Welnotec.Designers.Flows.QuickAdd;

    public sealed class FlowToolboxCategoryNodeModel : SilverNodeModelBase<FlowToolboxCategoryTreeModel>, IDisposable {
        public FlowToolboxCategoryNodeModel(string[] nodes, string flowSessionId, string label = null, bool showFavorite = true)
            : base(new FlowToolboxCategoryTreeModel(nodes ?? new string[] { }, flowSessionId, showFavorite)) {
            // A blank label falls back to the last path segment, so {"Integration", "Reporting"}
            // gives "Reporting"; with no path it is empty.
            this.Label = string.IsNullOrWhiteSpace(label) ?
                (nodes != null && nodes.Length > 0 ? nodes.Last() : string.Empty)
                : label;
        }

        public void Dispose() {
            this.Model.Dispose();
        }
    }
}
