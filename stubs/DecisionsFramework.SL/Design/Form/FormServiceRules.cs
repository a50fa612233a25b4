// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the FormService operations a
// running form calls for its rules (a rule or flow that answers true/false, a flow that returns data); the client
// reaches the implementation registered with ServiceClientFactory (no server here).
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Design.Form
{
    public partial interface IFormServiceContract
    {
        bool RunRuleOrFlow(AbstractUserContext userContext, string flowTrackingId, string ruleOrFlowId, DataPair[] inputData);
        DataPair[] RunComplexRuleOrFlow(AbstractUserContext userContext, string flowTrackingId, string ruleOrFlowId, DataPair[] inputData);
    }

    public partial class FormServiceClient
    {
        public bool RunRuleOrFlow(AbstractUserContext userContext, string flowTrackingId, string ruleOrFlowId, DataPair[] inputData)
        {
            return Invoke("RunRuleOrFlow", s => s.RunRuleOrFlow(userContext, flowTrackingId, ruleOrFlowId, inputData));
        }

        public DataPair[] RunComplexRuleOrFlow(AbstractUserContext userContext, string flowTrackingId, string ruleOrFlowId, DataPair[] inputData)
        {
            return Invoke("RunComplexRuleOrFlow", s => s.RunComplexRuleOrFlow(userContext, flowTrackingId, ruleOrFlowId, inputData));
        }
    }
}
