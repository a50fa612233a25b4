/*
 * Creates an entity group action flow and opens it in the flow designer. This handler serves
 * CreateEntityGroupActionFlowAction. Unlike most sibling handlers, it reads the element context
 * straight from the configuration service instead of through the inherited GetElementContextInfo
 * helper.
 */
namespace Welnotec.Host.Actions.Handlers
{
    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.DataTypes;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.ServiceLayer.Utilities;
    using DecisionsFramework.Design.EntityActions;
    using Welnotec.Host.Actions;
    using NorbeTix.UI;

    public class CreateEntityGroupActionFlowActionHandler :  BaseCreateElementRegistrationActionHandler<CreateEntityGroupActionFlowAction>
    {
        public CreateEntityGroupActionFlowActionHandler()
            : base(ElementType.Flow, ""){
        }

        protected override string CreateElementRegistration(string contextId) {
            // Folder, name and template for the new flow are resolved from the context id by
            // calling the config service directly with the current session context.
            ElementContextInfo info = SilverServices.ConfigSerivce.GetElementInfoFromContext(SilverServices.Context, contextId);

            var entityActionsFolderServiceClient =
                new EntityActionsFolderServiceClient();

            // The id returned by the entity-actions service is returned unchanged.
            return entityActionsFolderServiceClient.CreateEntityGroupActionFlow(SilverServices.Context,
                info.FolderId, info.Name, info.TemplateId);
        }

        protected override void OnCreated(string elementId, string folderId){
            var vals = new System.Collections.Generic.Dictionary<string, string>();
            vals["wasCreated"] = "yes";
            // Opens the flow designer on the new id with wasCreated set to "yes".
            ShowDesignersHelper.ShowFlowDesigner(elementId, vals);
        }
    }
}
