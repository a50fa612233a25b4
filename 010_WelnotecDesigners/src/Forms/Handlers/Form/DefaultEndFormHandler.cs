/*
 * Form handler whose toolbox is built for the end form element type instead of FormElement.
 * Otherwise it behaves like DefaultFormHandler, including lazy caching and the need to call
 * Initialize first.
 */
using System;
using Welnotec.Designers.Forms.Toolbox;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Designers.Forms.Handlers.Form
{
    public class DefaultEndFormHandler : DefaultFormHandler
    {
        public override ISilverNodeModel ToolboxModel
        {
            get
            {
                if (info == null) throw new InvalidOperationException("You have to intialize the handler first.");
                if (toolboxModel == null)
                    toolboxModel = new ToolboxRootNode(ElementType.EndFormElement.ToString(), this.info.FolderId, surface, isRanFromFlow, flowSessionId, flowStepId, null);
                return toolboxModel;
            }
        }
    }
}
