/*
 * Wraps one flow component as a tree leaf that displays its step name and records its step id and
 * whether it may serve as a connection target.
 */
using System;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Flows.QuickAdd
{
    public class QuickAddExistingComponentLeafNode : SilverNodeModelBase<DummyTreeModel>
    {
        public bool CanConnectTo { get; private set; }
        public string FlowStepId { get; private set; }
        public QuickAddExistingComponentLeafNode(FlowComponent component, bool canConnect)
            : base(new DummyTreeModel())
        {
            // A component without display data is rejected with the same exception as a missing
            // component.
            if (component == null || component.DisplayData == null)
                throw new ArgumentNullException("component");
            // With a blank step name, the label falls back to the step type in square brackets, so
            // step type "Email" gives "[Email]".
            this.Label = string.IsNullOrWhiteSpace(component.DisplayData.StepName) ? string.Format("[{0}]", component.DisplayData.StepType, component.FlowStepId) : component.DisplayData.StepName;
            this.CanConnectTo = canConnect;
            this.FlowStepId = component.FlowStepId;
        }
        internal void UpdateLabel(string label)
        {
            this.Label = label;
        }
    }
}
