/*
 * Describes an open flow in a designer, with the base type fixed to Flow and an empty subtype, and
 * adds an agent-flow flag and a flow session id. Only CurrentFlowStepId, which starts empty, can
 * change afterward.
 */
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Utilities.Data;

namespace NorbeTix.UI.Contexts
{
    public sealed class FlowDesignerInformation : DesignerInformation, ICloneableData
    {
        public bool IsAgentFlow { get; private set; }

        public string FlowSessionId { get; private set; }

        public string CurrentFlowStepId { get; set; }

        public FlowDesignerInformation(string name, string elementRegistrationId, string folderId, bool isAgentFlow, string flowSessionId) : base(name, elementRegistrationId, folderId, ElementType.Flow, System.String.Empty)
        {
            IsAgentFlow = isAgentFlow;
            FlowSessionId = flowSessionId;
            CurrentFlowStepId = System.String.Empty;
        }

        object ICloneableData.CloneData()
        {
            return CloneData();
        }
        
        /// <summary>
        /// Returns a new instance holding every value, the current step included; the interface
        /// version returns this same copy.
        /// </summary>
        public FlowDesignerInformation CloneData()
        {
            return new FlowDesignerInformation(this.Name, this.ElementRegistrationId, this.FolderId, this.IsAgentFlow, this.FlowSessionId) { CurrentFlowStepId = this.CurrentFlowStepId };
        }
    }
}
