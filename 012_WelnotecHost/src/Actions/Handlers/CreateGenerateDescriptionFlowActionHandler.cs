/*
 * Creates a flow that generates descriptions for a chosen field, then opens it in the flow
 * designer. Execute first checks that the action is a CreateGenerateDescriptionFlowAction and
 * copies its ForField onto the handler. It then hands control to the base Execute. The
 * registration step reads that stored field when asking the entity-actions service to build the
 * flow.
 */
namespace Welnotec.Host.Actions.Handlers
{
    using System;

    using DecisionsFramework.Design.EntityActions;
    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.DataTypes;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.ServiceLayer.Utilities;
    using NorbeTix.UI;


    public class CreateGenerateDescriptionFlowActionHandler : BaseCreateElementRegistrationActionHandler<CreateGenerateDescriptionFlowAction>
    {
        public CreateGenerateDescriptionFlowActionHandler()
            : base(ElementType.Flow, ""){
        }

        protected override string CreateElementRegistration(string contextId) {
            ElementContextInfo info = SilverServices.ConfigSerivce.GetElementInfoFromContext(SilverServices.Context, contextId);

            var entityActionsFolderServiceClient =
                new EntityActionsFolderServiceClient();

            // ForField is whatever the most recent Execute stored on this handler instance. It is
            // the only extra argument compared with the other entity-action calls.
            return entityActionsFolderServiceClient.CreateGenerateDescriptionFlow(SilverServices.Context,
                info.FolderId, info.Name, info.TemplateId, ForField);
        }

        protected override void OnCreated(string elementId, string folderId){
            var vals = new System.Collections.Generic.Dictionary<string, string>();
            vals["wasCreated"] = "yes";
            ShowDesignersHelper.ShowFlowDesigner(elementId, vals);
        }

        /// <summary>
        /// This is per-instance state, not per-call state. It keeps its value between Execute calls
        /// until overwritten.
        /// </summary>
        private GenerateDescriptionField ForField { get; set; }
        /// <summary>
        /// The order matters: ForField is assigned before base.Execute, so it is already set for
        /// any registration call made during it. An action of any other type, or a null action,
        /// makes the as-cast yield null and throws a plain Exception before the base runs.
        /// </summary>
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID){
            var del = (action as CreateGenerateDescriptionFlowAction);
            if (del == null){
                throw new Exception("Action must be of type GenerateDescriptionFlowAction");
            }

            this.ForField = del.ForField;
            base.Execute(userContext, action, entityID, entityTypeName, folderID);
        }
    }
}
