/*
 * Creates an advanced validation rule for an entity. The handler registers the element as a rule,
 * builds it through the entity actions folder service from the context's folder, name and
 * template, and opens the result in the rule designer rather than the flow designer.
 */
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using DecisionsFramework.Design.EntityActions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System.Collections.Generic;

namespace Welnotec.Host.Actions.Handlers
{
    public class CreateEntityValidationAdvanceRuleActionHandler : BaseCreateElementRegistrationActionHandler<CreateEntityValidationAdvanceRuleAction>
    {
        public CreateEntityValidationAdvanceRuleActionHandler() :
            base(ElementType.Rule, "")
        {
        }

        /// <summary>
        /// Looks up folder, name and template for contextId and calls the advanced rule creation
        /// method. Whatever the service returns is passed back to the base class.
        /// </summary>
        protected override string CreateElementRegistration(string contextId)
        {
            ElementContextInfo info = GetElementContextInfo(contextId);
            EntityActionsFolderServiceClient client = new EntityActionsFolderServiceClient();
            return client.CreateEntityValidationAdvanceRule(SilverServices.Context, info.FolderId, info.Name, info.TemplateId);
        }

        /// <summary>
        /// Opens the rule designer, not the flow designer, with "wasCreated" = "yes".
        /// </summary>
        protected override void OnCreated(string elementId, string folderId)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("wasCreated", "yes");
            ShowDesignersHelper.ShowRuleDesigner(elementId, args);
        }
    }
}
