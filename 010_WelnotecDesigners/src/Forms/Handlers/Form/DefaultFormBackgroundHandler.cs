/*
 * Form handler whose toolbox is built for the form background element type instead of FormElement.
 * All other behaviour, including the Initialize requirement and caching until RefreshToolboxModel,
 * comes from DefaultFormHandler.
 */
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Designers.Forms.Toolbox;
using NorbeTix.UI.Tree;
using System;
namespace Welnotec.Designers.Forms.Handlers.Form
{
    public class DefaultFormBackgroundHandler : DefaultFormHandler
    {
        public override ISilverNodeModel ToolboxModel
        {
            get
            {
                if (info == null) throw new InvalidOperationException("You have to intialize the handler first.");
                if (toolboxModel == null)
                    toolboxModel = new ToolboxRootNode(ElementType.FormBackgroundElement.ToString(), this.info.FolderId, surface, isRanFromFlow, flowSessionId, flowStepId, null);
                return toolboxModel;
            }
        }
    }
}
