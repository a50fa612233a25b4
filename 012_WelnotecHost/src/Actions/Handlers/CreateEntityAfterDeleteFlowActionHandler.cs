/*
 * Creates a flow that runs after an entity is deleted and then opens it in the flow designer. The
 * generic base ties this handler to CreateEntityAfterDeleteFlowAction. The handler passes
 * ElementType.Flow to the base as the kind of element it makes.
 */
namespace Welnotec.Host.Actions.Handlers
{
    using DecisionsFramework.Design.EntityActions;
    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.DataTypes;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.ServiceLayer.Utilities;
    using Welnotec.Host.Actions;
    using NorbeTix.UI;

    public class CreateEntityAfterDeleteFlowActionHandler : BaseCreateElementRegistrationActionHandler<CreateEntityAfterDeleteFlowAction>
    {
        public CreateEntityAfterDeleteFlowActionHandler()
            : base(ElementType.Flow, ""){
        }

        protected override string CreateElementRegistration(string contextId) {
            ElementContextInfo info = GetElementContextInfo(contextId);

            var entityActionsFolderServiceClient =
                new EntityActionsFolderServiceClient();

            // The entity-actions folder service builds the flow from the resolved folder, name and
            // template, and its returned id becomes this method's result.
            return entityActionsFolderServiceClient.CreateEntityAfterDeleteFlow(SilverServices.Context,
                info.FolderId, info.Name, info.TemplateId);
        }

        protected override void OnCreated(string elementId, string folderId) {
            var vals = new System.Collections.Generic.Dictionary<string, string>();
            // The designer receives the new element id plus one entry, wasCreated set to "yes".
            vals["wasCreated"] = "yes";
            ShowDesignersHelper.ShowFlowDesigner(elementId, vals);
        }
    }
}
