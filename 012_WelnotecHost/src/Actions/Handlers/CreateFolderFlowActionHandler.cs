/*
 * Creates a flow inside a new subfolder of the chosen folder, then opens it in the flow designer.
 * Creation builds the subfolder first and places the flow into it. The flow comes either from a
 * template or blank, depending on the context info.
 */
namespace Welnotec.Host.Actions.Handlers
{
    using System;

    using DecisionsFramework.Design.EntityActions;
    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.DataTypes;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.ServiceLayer.Utilities;
    using Welnotec.Host.Actions;
    using NorbeTix.UI;

    public class CreateFolderFlowActionHandler : BaseCreateElementRegistrationActionHandler<CreateFolderFlowAction>
    {
        public CreateFolderFlowActionHandler()
            : base(ElementType.Flow, ""){
        }

        protected override string CreateElementRegistration(string contextId) {
            ElementContextInfo info = GetElementContextInfo(contextId);

            //make a subfolder in the same folder
            string subfolder = SilverServices.FolderService.CreateSubFolder(SilverServices.Context,
                Guid.NewGuid().ToString(), "[Flow]" + info.Name, null, info.FolderId);
            // The template path needs both BasedOn equal to Template and a non-empty TemplateId;
            // if either fails, a blank flow is created. For example, a name of "Approve" yields a
            // subfolder named "[Flow]Approve" holding a flow named "Approve".
            String actionId = info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId) ?
                SilverServices.ConfigSerivce.CreateFlowFromTemplate(SilverServices.Context, subfolder, info.Name, info.TemplateId) :
                SilverServices.ConfigSerivce.CreateFlow(SilverServices.Context, subfolder, info.Name);

            // The result is the flow's id, not the subfolder's.
            return actionId;
        }

        protected override void OnCreated(string elementId, string folderId) {
            var vals = new System.Collections.Generic.Dictionary<string, string>();
            vals["wasCreated"] = "yes";
            ShowDesignersHelper.ShowFlowDesigner(elementId, vals);
        }
    }
}
