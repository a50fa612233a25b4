/*
 * Creates a folder behavior action flow and then shows it in the flow designer. This handler
 * serves CreateFolderBehaviorActionFlowAction. It resolves the context through the inherited
 * helper and delegates creation to the folder-behavior actions folder service.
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


    public class CreateFolderBehaviorActionFlowActionHandler : BaseCreateElementRegistrationActionHandler<CreateFolderBehaviorActionFlowAction>
    {
        public CreateFolderBehaviorActionFlowActionHandler()
            : base(ElementType.Flow, ""){
        }

        protected override string CreateElementRegistration(string contextId) {
            ElementContextInfo info = GetElementContextInfo(contextId);

            var folderBehaviorActionsFolderServiceClient =
                new FolderBehaviorActionsFolderServiceClient();

            // The call takes folder id, name and template id in that order, and its returned
            // string is the new flow's id.
            return folderBehaviorActionsFolderServiceClient.CreateFolderBehaviorActionFlow(SilverServices.Context,
                info.FolderId, info.Name, info.TemplateId);
        }

        protected override void OnCreated(string elementId, string folderId) {
            var vals = new System.Collections.Generic.Dictionary<string, string>();
            vals["wasCreated"] = "yes";
            // wasCreated "yes" goes to the flow designer along with the element id.
            ShowDesignersHelper.ShowFlowDesigner(elementId, vals);
        }
    }
}
