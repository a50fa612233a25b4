// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the folder services that create
// the flows, rules and text merges of entity actions, folder behaviour actions and flow execution extensions (called by
// part 012's create-element handlers). Contracts and clients; each call reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace DecisionsFramework.Design.EntityActions
{
    public partial interface IEntityActionsFolderServiceContract
    {
        string CreateEntityGroupActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateEntityActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateEntityBeforeSaveFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateValidationEntityActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateEntityValidationSimpleRule(AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateEntityValidationAdvanceRule(AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateEntityBeforeDeleteFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateEntityAfterDeleteFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateEntityAfterSaveFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
        string CreateGenerateDescriptionFlow(AbstractUserContext userContext, string folderId, string name, string templateId, GenerateDescriptionField forField);
        string CreateGenerateDescriptionTextMerge(AbstractUserContext userContext, string folderId, string name, string templateId, GenerateDescriptionField forField);
    }

    /// <summary>Creates an entity's action and event flows in a folder; each call returns the new element's id.</summary>
    public partial class EntityActionsFolderServiceClient : ServiceClientBase<IEntityActionsFolderServiceContract>
    {
        public string CreateEntityGroupActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateEntityGroupActionFlow", s => s.CreateEntityGroupActionFlow(userContext, folderId, name, templateId));
        }

        public string CreateEntityBeforeDeleteFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateEntityBeforeDeleteFlow", s => s.CreateEntityBeforeDeleteFlow(userContext, folderId, name, templateId));
        }

        public string CreateEntityAfterDeleteFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateEntityAfterDeleteFlow", s => s.CreateEntityAfterDeleteFlow(userContext, folderId, name, templateId));
        }

        public string CreateEntityAfterSaveFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateEntityAfterSaveFlow", s => s.CreateEntityAfterSaveFlow(userContext, folderId, name, templateId));
        }

        public string CreateGenerateDescriptionFlow(AbstractUserContext userContext, string folderId, string name, string templateId, GenerateDescriptionField forField)
        {
            return Invoke("CreateGenerateDescriptionFlow", s => s.CreateGenerateDescriptionFlow(userContext, folderId, name, templateId, forField));
        }

        public string CreateGenerateDescriptionTextMerge(AbstractUserContext userContext, string folderId, string name, string templateId, GenerateDescriptionField forField)
        {
            return Invoke("CreateGenerateDescriptionTextMerge", s => s.CreateGenerateDescriptionTextMerge(userContext, folderId, name, templateId, forField));
        }

        public string CreateEntityActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateEntityActionFlow", s => s.CreateEntityActionFlow(userContext, folderId, name, templateId));
        }

        public string CreateEntityBeforeSaveFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateEntityBeforeSaveFlow", s => s.CreateEntityBeforeSaveFlow(userContext, folderId, name, templateId));
        }

        public string CreateValidationEntityActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateValidationEntityActionFlow", s => s.CreateValidationEntityActionFlow(userContext, folderId, name, templateId));
        }

        public string CreateEntityValidationSimpleRule(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateEntityValidationSimpleRule", s => s.CreateEntityValidationSimpleRule(userContext, folderId, name, templateId));
        }

        public string CreateEntityValidationAdvanceRule(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateEntityValidationAdvanceRule", s => s.CreateEntityValidationAdvanceRule(userContext, folderId, name, templateId));
        }
    }

    public partial interface IFolderBehaviorActionsFolderServiceContract
    {
        string CreateFolderBehaviorActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
    }

    public partial class FolderBehaviorActionsFolderServiceClient : ServiceClientBase<IFolderBehaviorActionsFolderServiceContract>
    {
        public string CreateFolderBehaviorActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return Invoke("CreateFolderBehaviorActionFlow", s => s.CreateFolderBehaviorActionFlow(userContext, folderId, name, templateId));
        }
    }

    public partial interface IFlowExecutionExtensionActionsFolderServiceContract
    {
        string CreateFlowExecutionExtentionActionFlow(AbstractUserContext userContext, string folderId, string templateId, string name);
    }

    public partial class FlowExecutionExtensionActionsFolderServiceClient : ServiceClientBase<IFlowExecutionExtensionActionsFolderServiceContract>
    {
        public string CreateFlowExecutionExtentionActionFlow(AbstractUserContext userContext, string folderId, string templateId, string name)
        {
            return Invoke("CreateFlowExecutionExtentionActionFlow", s => s.CreateFlowExecutionExtentionActionFlow(userContext, folderId, templateId, name));
        }
    }
}
