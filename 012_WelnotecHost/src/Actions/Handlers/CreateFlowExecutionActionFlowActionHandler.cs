/*
 * Creates a flow-execution extension action flow through a separate folder service client, then
 * opens it in the flow designer. The handler serves CreateFlowExecutionActionFlowAction and
 * declares ElementType.Flow to its base. Its service call takes the template id before the name,
 * unlike the entity-action handlers.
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

    public class CreateFlowExecutionActionFlowActionHandler : BaseCreateElementRegistrationActionHandler<CreateFlowExecutionActionFlowAction>
    {
        public CreateFlowExecutionActionFlowActionHandler()
            : base(ElementType.Flow, ""){
        }

        protected override string CreateElementRegistration(string contextId) {
            ElementContextInfo info = GetElementContextInfo(contextId);

            var flowExecutionExtensionActionsFolderServiceClient =
                new FlowExecutionExtensionActionsFolderServiceClient();

            // The argument order here is folder id, template id, then name, so swapping the last
            // two would give the flow the template id as its name.
            return flowExecutionExtensionActionsFolderServiceClient.CreateFlowExecutionExtentionActionFlow(SilverServices.Context,
                info.FolderId, info.TemplateId, info.Name);
        }

        protected override void OnCreated(string elementId, string folderId) {
            var vals = new System.Collections.Generic.Dictionary<string, string>();
            vals["wasCreated"] = "yes";
            // The designer receives the new id and a wasCreated flag of "yes".
            ShowDesignersHelper.ShowFlowDesigner(elementId, vals);
        }
    }
}
