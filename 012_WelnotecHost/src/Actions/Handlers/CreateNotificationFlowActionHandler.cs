/*
 * Creates a notification flow from a template and opens it in the flow designer. Every such flow
 * is placed in a fixed notification folder rather than the folder from the context. A built-in
 * template id fills in when the context supplies none.
 */
namespace Welnotec.Host.Actions.Handlers
{
    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.DataTypes;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.ServiceLayer.Services.Notifications;
    using DecisionsFramework.ServiceLayer.Utilities;
    using Welnotec.Host.Actions;
    using NorbeTix.UI;


    public sealed class CreateNotificationFlowActionHandler : BaseCreateElementRegistrationActionHandler<CreateNotificationFlowAction>
    {
        private const string NOTIFICATION_FLOW_FOLDER = "NOTIFICATION FLOWS";
        /// <summary>
        /// Default template id used only when the context info carries no template id.
        /// </summary>
        private const string NOFIFICATION_TEMPLATE_ID = "f2aaf70b-fc1b-4021-946b-b32879863a7e";

        public CreateNotificationFlowActionHandler()
            : base(ElementType.Flow, "")
        {
        }

        protected override string CreateElementRegistration(string contextId)
        {
            // The context's FolderId is read here but not used, because the flow's folder is fixed
            // below.
            ElementContextInfo info = GetElementContextInfo(contextId);

            // Both null and empty count as missing. The default is written onto the info object
            // itself before the create call reads it.
            if (string.IsNullOrEmpty(info.TemplateId))
                info.TemplateId = CreateNotificationFlowActionHandler.NOFIFICATION_TEMPLATE_ID;


            // The folder argument is the constant folder name, so the new flow's location does not
            // depend on where the action was started.
            return SilverServices.ConfigSerivce.CreateFlowFromTemplate(SilverServices.Context, 
                CreateNotificationFlowActionHandler.NOTIFICATION_FLOW_FOLDER, info.Name, info.TemplateId);
        }

        protected override void OnCreated(string elementId, string folderId)
        {
            var vals = new System.Collections.Generic.Dictionary<string, string>();
            vals["wasCreated"] = "yes";
            ShowDesignersHelper.ShowFlowDesigner(elementId, vals);
        }
    }
}
