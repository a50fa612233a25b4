// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// InputDataService (stored input data of a flow, edited through an edit context) and its client, which
// reaches the implementation registered with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System;

namespace DecisionsFramework.Design.InputData
{
    public partial interface IInputDataServiceContract
    {
        void EditInputData(AbstractUserContext userContext, string inputDataId, string editingContextId);
        void SaveEditedInputData(AbstractUserContext userContext, string inputDataId, string editingContextId);
        void AddEditedFlowInputData(AbstractUserContext userContext, string flowId, string name, string editingContextId);
    }

    public partial class InputDataServiceClient : ServiceClientBase<IInputDataServiceContract>
    {
        public void EditInputData(AbstractUserContext userContext, string inputDataId, string editingContextId)
        {
            Invoke("EditInputData", s => s.EditInputData(userContext, inputDataId, editingContextId));
        }

        public void SaveEditedInputData(AbstractUserContext userContext, string inputDataId, string editingContextId)
        {
            Invoke("SaveEditedInputData", s => s.SaveEditedInputData(userContext, inputDataId, editingContextId));
        }

        public void AddEditedFlowInputData(AbstractUserContext userContext, string flowId, string name, string editingContextId)
        {
            Invoke("AddEditedFlowInputData", s => s.AddEditedFlowInputData(userContext, flowId, name, editingContextId));
        }
    }
}

