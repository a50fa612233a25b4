/*
 * Creates an entity action flow. The base class calls this handler's registration step, which uses
 * the folder, name and template read from the creation context. Once the element exists, the
 * handler opens it in the flow designer, marked as newly created.
 */
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using DecisionsFramework.Design.EntityActions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System.Collections.Generic;

namespace Welnotec.Host.Actions.Handlers
{
    public class CreateEntityActionFlowActionHandler : BaseCreateElementRegistrationActionHandler<CreateEntityActionFlowAction>
    {
        public CreateEntityActionFlowActionHandler() :
            base(ElementType.EntityAction, "")
        {
        }

        /// <summary>
        /// Reads the folder, name and template from the context and asks the entity actions folder
        /// service to create the flow. The service's returned string is handed back to the base
        /// class unchanged.
        /// </summary>
        protected override string CreateElementRegistration(string contextId)
        {
            ElementContextInfo info = GetElementContextInfo(contextId);
            EntityActionsFolderServiceClient client = new EntityActionsFolderServiceClient();
            return client.CreateEntityActionFlow(SilverServices.Context, info.FolderId, info.Name, info.TemplateId);
        }

        /// <summary>
        /// Opens the flow designer on the new element and passes "wasCreated" = "yes".
        /// </summary>
        protected override void OnCreated(string elementId, string folderId)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("wasCreated", "yes");
            ShowDesignersHelper.ShowFlowDesigner(elementId, args);
        }
    }
}
