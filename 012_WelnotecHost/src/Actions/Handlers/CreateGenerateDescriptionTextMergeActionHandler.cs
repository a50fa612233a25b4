/*
 * Creates a description-generating text merge for a chosen field and opens it in the text merge
 * designer. Execute requires a CreateGenerateDescriptionTextMergeAction and copies its ForField
 * onto the handler before calling the base Execute. The handler declares ElementType.TextMerge
 * rather than Flow.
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


    public class CreateGenerateDescriptionTextMergeActionHandler : BaseCreateElementRegistrationActionHandler<CreateGenerateDescriptionTextMergeAction>
    {
        public CreateGenerateDescriptionTextMergeActionHandler()
            : base(ElementType.TextMerge, ""){
        }

        protected override string CreateElementRegistration(string contextId) {
            ElementContextInfo info = SilverServices.ConfigSerivce.GetElementInfoFromContext(SilverServices.Context, contextId);

            var entityActionsFolderServiceClient =
                new EntityActionsFolderServiceClient();

            // Passes the stored ForField as the last argument. The id this service call returns is
            // the handler's result.
            return entityActionsFolderServiceClient.CreateGenerateDescriptionTextMerge(SilverServices.Context,
                info.FolderId, info.Name, info.TemplateId, ForField);
        }

        protected override void OnCreated(string elementId, string folderId){
            // Unlike the flow handlers, this opens the text merge designer with the folder id
            // first and the element id second, and passes no wasCreated values.
            ShowDesignersHelper.ShowTextMergeDesigner(folderId, elementId);
        }

        private GenerateDescriptionField ForField { get; set; }
        /// <summary>
        /// A null or differently typed action throws before anything is stored. Otherwise ForField
        /// is set first so it is in place whenever registration runs inside base.Execute.
        /// </summary>
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID){
            var del = (action as CreateGenerateDescriptionTextMergeAction);
            if (del == null){
                throw new Exception("Action must be of type CreateGenerateDescriptionTextMergeAction");
            }

            this.ForField = del.ForField;
            base.Execute(userContext, action, entityID, entityTypeName, folderID);
        }
    }
}
