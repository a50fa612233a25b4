/*
 * Creates a validation entity action flow. The element is registered as an entity action and
 * created through the entity actions folder service from the context's folder, name and template.
 * The result is then opened in the flow designer as a freshly created element.
 */
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using DecisionsFramework.Design.EntityActions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System.Collections.Generic;

namespace Welnotec.Host.Actions.Handlers
{
    public class CreateValidationEntityActionFlowActionHandler : BaseCreateElementRegistrationActionHandler<CreateValidationEntityActionFlowAction>
    {
        public CreateValidationEntityActionFlowActionHandler() :
            base(ElementType.EntityAction, "")
        {
        }

        /// <summary>
        /// Resolves contextId into folder, name and template, then calls the validation flow
        /// creation method. The service's string result goes back to the base class.
        /// </summary>
        protected override string CreateElementRegistration(string contextId)
        {
            ElementContextInfo info = GetElementContextInfo(contextId);
            EntityActionsFolderServiceClient client = new EntityActionsFolderServiceClient();
            return client.CreateValidationEntityActionFlow(SilverServices.Context, info.FolderId, info.Name, info.TemplateId);
        }

        /// <summary>
        /// Shows the flow designer for the new element with "wasCreated" = "yes".
        /// </summary>
        protected override void OnCreated(string elementId, string folderId)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("wasCreated", "yes");
            ShowDesignersHelper.ShowFlowDesigner(elementId, args);
        }
    }
}
