// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// FlowEditService (the operations the flow designer calls on an open flow edit session) and its client,
// which reaches the implementation registered with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using System;
using DecisionsFramework.Design.Flow.Annotations;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Utilities.Data;

namespace DecisionsFramework.Design.Flow
{
    public partial interface IFlowEditServiceContract
    {
        FlowEditSession OpenFlowForEditing(AbstractUserContext userContext, string flowId);
        void CancelFlowEdit(AbstractUserContext userContext, string flowSessionId);
        void SaveFlowWithPreview(AbstractUserContext userContext, string flowSessionId, byte[] pdfPreview, byte[] imagePreview);
        string GetOverrideDebugUIClassName(AbstractUserContext userContext, string flowId);
        void EnableStartupScreen(AbstractUserContext userContext, string flowSessionId);
        void DisableStartupScreen(AbstractUserContext userContext, string flowSessionId);
        StepDisplayData[] GetStepDisplayData(AbstractUserContext userContext, string flowSessionId);
        void SetStepDisplayData(AbstractUserContext userContext, string flowSessionId, StepDisplayData[] data);
        StepConnectionData[] GetStepConnectionData(AbstractUserContext userContext, string flowSessionId);
        void SetStepConnectionDisplayData(AbstractUserContext userContext, string flowSessionId, StepConnectionData[] data);
        FlowAnnotation[] GetAnnotations(AbstractUserContext userContext, string flowSessionId);
        void UpdateAnnotations(AbstractUserContext userContext, string flowSessionId, FlowAnnotation[] changedAnnotations, string[] removedAnnotationIds);
        DecisionsFramework.ValidationIssue[] GetValidationIssues(AbstractUserContext userContext, string flowSessionId);
        NewFlowEntityInfo AddStepWithAdditionalInfo(AbstractUserContext userContext, string flowSessionId, string[] stepConfigNodes, string stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalData);
        NewFlowEntityInfo DuplicateStep(AbstractUserContext userContext, string flowSessionId, string stepId, int x, int y, StepCreationInfo additionalData);
        void ReplaceStep(AbstractUserContext userContext, string flowSessionId, string existingStepId, string[] stepConfigNodes, string stepConfigId);
        void RemoveStep(AbstractUserContext userContext, string flowSessionId, string flowStepId);
        void CopyFlowStep(AbstractUserContext userContext, string clientId, string flowSessionId, string flowStepId);
        bool PasteFlowStep(AbstractUserContext userContext, string clientId, string flowSessionId);
        void AddStepConnection(AbstractUserContext userContext, string flowSessionId, string fromStepId, string pathName, int fromPortNumber, string toStepId, int toPortNumber);
        void AddStepConnectionWithAdditionalInfo(AbstractUserContext userContext, string flowSessionId, string fromStepId, string pathName, int fromPortNumber, string toStepId, int toPortNumber, StepConnectionCreationInfo creationInfo);
        void RemoveStepConnection(AbstractUserContext userContext, string flowSessionId, string flowStepConnectionId);
        string GetEditContextForFlow(AbstractUserContext userContext, string flowSessionId);
        string GetEditContextForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, bool includeMapping);
        DataPair[] GetDefaultEditorDataForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId);
        void SetWrapperStepTarget(AbstractUserContext userContext, string flowSessionId, string flowStepId, string registrationId);
        void UpdateWrapperSteps(AbstractUserContext userContext, string flowSessionId, string registrationId);
        void SetAnchorData(AbstractUserContext userContext, string flowSessionId, string flowStepId, string dataPath);
        string CreateLinkedFlowForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string name, string[] dataPaths);
        string CreateLinkedRuleForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string name, string[] dataPaths);
        string CreateLinkedTruthTableForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string name, string[] dataPaths);
        void CreateFlowStepTemplate(AbstractUserContext userContext, string flowSessionId, string flowStepId, string folderId, string templateName);
        string[] GetToolboxCategories(AbstractUserContext userContext, string flowSessionId, string[] nodePath);
        FlowStepToolboxInformation[] GetToolboxStepsInformation(AbstractUserContext userContext, string flowSessionId, string[] nodePath);
        FlowStepToolboxInformation[] GetToolboxFavoriteSteps(AbstractUserContext userContext, string flowSessionId);
        FlowStepToolboxInformation[] SearchToolboxStepsInformation(AbstractUserContext userContext, string flowSessionId, string searchString, int maxResults);
        DataDescription[] GetDataDescriptionsForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, DataDescriptionType dataType);
        DataDescription[] GetSubDataDescriptionsForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string path, DataDescriptionType dataType);
        DataDescription[] GetCustomDataDescriptionsForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string path, DataDescriptionType dataType);
        DataDescription[] GetOutboundDataForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string outboundPath, string dataPath, DataDescriptionType dataType, bool includeSubData);
        string GetInputMappingContextForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string path);
        string GetOutputMappingContextForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId);
        string GetCustomInputMappingContextId(AbstractUserContext userContext, string flowSessionId, string flowStepId);
        bool CanPasteFlowStep(AbstractUserContext userContext, string clientId);
        PreviousStepInformation[] GetPreviousSteps(AbstractUserContext userContext, string flowSessionId, string flowStepId, bool includeAllPrevious);
        FlowStepToolboxInformation[] GetToolboxStepsForDataDescription(AbstractUserContext userContext, DataDescription data, string flowSessionId);
    }

    public partial class FlowEditServiceClient : ServiceClientBase<IFlowEditServiceContract>
    {
        public FlowEditSession OpenFlowForEditing(AbstractUserContext userContext, string flowId)
        {
            return Invoke("OpenFlowForEditing", s => s.OpenFlowForEditing(userContext, flowId));
        }

        public void CancelFlowEdit(AbstractUserContext userContext, string flowSessionId)
        {
            Invoke("CancelFlowEdit", s => s.CancelFlowEdit(userContext, flowSessionId));
        }

        public void SaveFlowWithPreview(AbstractUserContext userContext, string flowSessionId, byte[] pdfPreview, byte[] imagePreview)
        {
            Invoke("SaveFlowWithPreview", s => s.SaveFlowWithPreview(userContext, flowSessionId, pdfPreview, imagePreview));
        }

        public string GetOverrideDebugUIClassName(AbstractUserContext userContext, string flowId)
        {
            return Invoke("GetOverrideDebugUIClassName", s => s.GetOverrideDebugUIClassName(userContext, flowId));
        }

        public void EnableStartupScreen(AbstractUserContext userContext, string flowSessionId)
        {
            Invoke("EnableStartupScreen", s => s.EnableStartupScreen(userContext, flowSessionId));
        }

        public void DisableStartupScreen(AbstractUserContext userContext, string flowSessionId)
        {
            Invoke("DisableStartupScreen", s => s.DisableStartupScreen(userContext, flowSessionId));
        }

        public StepDisplayData[] GetStepDisplayData(AbstractUserContext userContext, string flowSessionId)
        {
            return Invoke("GetStepDisplayData", s => s.GetStepDisplayData(userContext, flowSessionId));
        }

        public void SetStepDisplayData(AbstractUserContext userContext, string flowSessionId, StepDisplayData[] data)
        {
            Invoke("SetStepDisplayData", s => s.SetStepDisplayData(userContext, flowSessionId, data));
        }

        public StepConnectionData[] GetStepConnectionData(AbstractUserContext userContext, string flowSessionId)
        {
            return Invoke("GetStepConnectionData", s => s.GetStepConnectionData(userContext, flowSessionId));
        }

        public void SetStepConnectionDisplayData(AbstractUserContext userContext, string flowSessionId, StepConnectionData[] data)
        {
            Invoke("SetStepConnectionDisplayData", s => s.SetStepConnectionDisplayData(userContext, flowSessionId, data));
        }

        public FlowAnnotation[] GetAnnotations(AbstractUserContext userContext, string flowSessionId)
        {
            return Invoke("GetAnnotations", s => s.GetAnnotations(userContext, flowSessionId));
        }

        public void UpdateAnnotations(AbstractUserContext userContext, string flowSessionId, FlowAnnotation[] changedAnnotations, string[] removedAnnotationIds)
        {
            Invoke("UpdateAnnotations", s => s.UpdateAnnotations(userContext, flowSessionId, changedAnnotations, removedAnnotationIds));
        }

        public DecisionsFramework.ValidationIssue[] GetValidationIssues(AbstractUserContext userContext, string flowSessionId)
        {
            return Invoke("GetValidationIssues", s => s.GetValidationIssues(userContext, flowSessionId));
        }

        public NewFlowEntityInfo AddStepWithAdditionalInfo(AbstractUserContext userContext, string flowSessionId, string[] stepConfigNodes, string stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalData)
        {
            return Invoke("AddStepWithAdditionalInfo", s => s.AddStepWithAdditionalInfo(userContext, flowSessionId, stepConfigNodes, stepConfigId, x, y, width, height, additionalData));
        }

        public NewFlowEntityInfo DuplicateStep(AbstractUserContext userContext, string flowSessionId, string stepId, int x, int y, StepCreationInfo additionalData)
        {
            return Invoke("DuplicateStep", s => s.DuplicateStep(userContext, flowSessionId, stepId, x, y, additionalData));
        }

        public void ReplaceStep(AbstractUserContext userContext, string flowSessionId, string existingStepId, string[] stepConfigNodes, string stepConfigId)
        {
            Invoke("ReplaceStep", s => s.ReplaceStep(userContext, flowSessionId, existingStepId, stepConfigNodes, stepConfigId));
        }

        public void RemoveStep(AbstractUserContext userContext, string flowSessionId, string flowStepId)
        {
            Invoke("RemoveStep", s => s.RemoveStep(userContext, flowSessionId, flowStepId));
        }

        public void CopyFlowStep(AbstractUserContext userContext, string clientId, string flowSessionId, string flowStepId)
        {
            Invoke("CopyFlowStep", s => s.CopyFlowStep(userContext, clientId, flowSessionId, flowStepId));
        }

        public bool PasteFlowStep(AbstractUserContext userContext, string clientId, string flowSessionId)
        {
            return Invoke("PasteFlowStep", s => s.PasteFlowStep(userContext, clientId, flowSessionId));
        }

        public void AddStepConnection(AbstractUserContext userContext, string flowSessionId, string fromStepId, string pathName, int fromPortNumber, string toStepId, int toPortNumber)
        {
            Invoke("AddStepConnection", s => s.AddStepConnection(userContext, flowSessionId, fromStepId, pathName, fromPortNumber, toStepId, toPortNumber));
        }

        public void AddStepConnectionWithAdditionalInfo(AbstractUserContext userContext, string flowSessionId, string fromStepId, string pathName, int fromPortNumber, string toStepId, int toPortNumber, StepConnectionCreationInfo creationInfo)
        {
            Invoke("AddStepConnectionWithAdditionalInfo", s => s.AddStepConnectionWithAdditionalInfo(userContext, flowSessionId, fromStepId, pathName, fromPortNumber, toStepId, toPortNumber, creationInfo));
        }

        public void RemoveStepConnection(AbstractUserContext userContext, string flowSessionId, string flowStepConnectionId)
        {
            Invoke("RemoveStepConnection", s => s.RemoveStepConnection(userContext, flowSessionId, flowStepConnectionId));
        }

        public string GetEditContextForFlow(AbstractUserContext userContext, string flowSessionId)
        {
            return Invoke("GetEditContextForFlow", s => s.GetEditContextForFlow(userContext, flowSessionId));
        }

        public string GetEditContextForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, bool includeMapping)
        {
            return Invoke("GetEditContextForStep", s => s.GetEditContextForStep(userContext, flowSessionId, flowStepId, includeMapping));
        }

        public DataPair[] GetDefaultEditorDataForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId)
        {
            return Invoke("GetDefaultEditorDataForStep", s => s.GetDefaultEditorDataForStep(userContext, flowSessionId, flowStepId));
        }

        public void SetWrapperStepTarget(AbstractUserContext userContext, string flowSessionId, string flowStepId, string registrationId)
        {
            Invoke("SetWrapperStepTarget", s => s.SetWrapperStepTarget(userContext, flowSessionId, flowStepId, registrationId));
        }

        public void UpdateWrapperSteps(AbstractUserContext userContext, string flowSessionId, string registrationId)
        {
            Invoke("UpdateWrapperSteps", s => s.UpdateWrapperSteps(userContext, flowSessionId, registrationId));
        }

        public void SetAnchorData(AbstractUserContext userContext, string flowSessionId, string flowStepId, string dataPath)
        {
            Invoke("SetAnchorData", s => s.SetAnchorData(userContext, flowSessionId, flowStepId, dataPath));
        }

        public string CreateLinkedFlowForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string name, string[] dataPaths)
        {
            return Invoke("CreateLinkedFlowForStep", s => s.CreateLinkedFlowForStep(userContext, flowSessionId, flowStepId, name, dataPaths));
        }

        public string CreateLinkedRuleForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string name, string[] dataPaths)
        {
            return Invoke("CreateLinkedRuleForStep", s => s.CreateLinkedRuleForStep(userContext, flowSessionId, flowStepId, name, dataPaths));
        }

        public string CreateLinkedTruthTableForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string name, string[] dataPaths)
        {
            return Invoke("CreateLinkedTruthTableForStep", s => s.CreateLinkedTruthTableForStep(userContext, flowSessionId, flowStepId, name, dataPaths));
        }

        public void CreateFlowStepTemplate(AbstractUserContext userContext, string flowSessionId, string flowStepId, string folderId, string templateName)
        {
            Invoke("CreateFlowStepTemplate", s => s.CreateFlowStepTemplate(userContext, flowSessionId, flowStepId, folderId, templateName));
        }

        public string[] GetToolboxCategories(AbstractUserContext userContext, string flowSessionId, string[] nodePath)
        {
            return Invoke("GetToolboxCategories", s => s.GetToolboxCategories(userContext, flowSessionId, nodePath));
        }

        public FlowStepToolboxInformation[] GetToolboxStepsInformation(AbstractUserContext userContext, string flowSessionId, string[] nodePath)
        {
            return Invoke("GetToolboxStepsInformation", s => s.GetToolboxStepsInformation(userContext, flowSessionId, nodePath));
        }

        public FlowStepToolboxInformation[] GetToolboxFavoriteSteps(AbstractUserContext userContext, string flowSessionId)
        {
            return Invoke("GetToolboxFavoriteSteps", s => s.GetToolboxFavoriteSteps(userContext, flowSessionId));
        }

        public FlowStepToolboxInformation[] SearchToolboxStepsInformation(AbstractUserContext userContext, string flowSessionId, string searchString, int maxResults)
        {
            return Invoke("SearchToolboxStepsInformation", s => s.SearchToolboxStepsInformation(userContext, flowSessionId, searchString, maxResults));
        }

        public DataDescription[] GetDataDescriptionsForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, DataDescriptionType dataType)
        {
            return Invoke("GetDataDescriptionsForStep", s => s.GetDataDescriptionsForStep(userContext, flowSessionId, flowStepId, dataType));
        }

        public DataDescription[] GetSubDataDescriptionsForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string path, DataDescriptionType dataType)
        {
            return Invoke("GetSubDataDescriptionsForStep", s => s.GetSubDataDescriptionsForStep(userContext, flowSessionId, flowStepId, path, dataType));
        }

        public DataDescription[] GetCustomDataDescriptionsForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string path, DataDescriptionType dataType)
        {
            return Invoke("GetCustomDataDescriptionsForStep", s => s.GetCustomDataDescriptionsForStep(userContext, flowSessionId, flowStepId, path, dataType));
        }

        public DataDescription[] GetOutboundDataForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string outboundPath, string dataPath, DataDescriptionType dataType, bool includeSubData)
        {
            return Invoke("GetOutboundDataForStep", s => s.GetOutboundDataForStep(userContext, flowSessionId, flowStepId, outboundPath, dataPath, dataType, includeSubData));
        }

        public string GetInputMappingContextForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string path)
        {
            return Invoke("GetInputMappingContextForStep", s => s.GetInputMappingContextForStep(userContext, flowSessionId, flowStepId, path));
        }

        public string GetOutputMappingContextForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId)
        {
            return Invoke("GetOutputMappingContextForStep", s => s.GetOutputMappingContextForStep(userContext, flowSessionId, flowStepId));
        }

        public string GetCustomInputMappingContextId(AbstractUserContext userContext, string flowSessionId, string flowStepId)
        {
            return Invoke("GetCustomInputMappingContextId", s => s.GetCustomInputMappingContextId(userContext, flowSessionId, flowStepId));
        }

        public bool CanPasteFlowStep(AbstractUserContext userContext, string clientId)
        {
            return Invoke("CanPasteFlowStep", s => s.CanPasteFlowStep(userContext, clientId));
        }

        public PreviousStepInformation[] GetPreviousSteps(AbstractUserContext userContext, string flowSessionId, string flowStepId, bool includeAllPrevious)
        {
            return Invoke("GetPreviousSteps", s => s.GetPreviousSteps(userContext, flowSessionId, flowStepId, includeAllPrevious));
        }

        public FlowStepToolboxInformation[] GetToolboxStepsForDataDescription(AbstractUserContext userContext, DataDescription data, string flowSessionId)
        {
            return Invoke("GetToolboxStepsForDataDescription", s => s.GetToolboxStepsForDataDescription(userContext, data, flowSessionId));
        }
    }
}

