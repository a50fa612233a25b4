/*
 * Wraps one data item of a flow step's output as a tree node with a check box. Its child items are
 * fetched by the paired CreateRuleDataModelTree, built from the same session, step, path and data.
 */
using System.Diagnostics.CodeAnalysis;
using NorbeTix.UI.Tree;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.CoreSteps.Decision;
using DecisionsFramework.Utilities;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Design.Flow.CoreSteps.Connectors;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Data;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace Welnotec.Designers.Flows.Editors
{
    public sealed class CreateRuleDataModelNode : SilverNodeModelBase<CreateRuleDataModelTree>
    {
        private DataDescription data;
        /// <summary>
        /// Holds the name segments from the top-level output item down to this one. The editors
        /// join them with dots to identify each selected item.
        /// </summary>
        public string[] Path { get; private set; }

        public CreateRuleDataModelNode(string flowSessionId, string flowStepId, string[] path, DataDescription data)
            : base(new CreateRuleDataModelTree(flowSessionId, flowStepId, path, data))
        {
            this.Path = path;
            // The root node is built with null data and gets an empty label. Otherwise DisplayName
            // is shown, falling back to Name when DisplayName is blank. The data field is assigned
            // only in the non-null branch, so it stays null for the root.
            this.Label = data == null ? string.Empty : (string.IsNullOrWhiteSpace((this.data = data).DisplayName) ? this.data.Name : this.data.DisplayName);
            ShowCheckBox = true;
        }
    }
}
