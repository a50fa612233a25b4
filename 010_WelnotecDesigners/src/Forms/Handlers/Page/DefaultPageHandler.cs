/*
 * Supplies the page designer with a PageElement toolbox and a page quick-add handler. Initialize
 * must be given DesignerInformation before ToolboxModel is read. The toolbox is then built once
 * and reused until RefreshToolboxModel clears it.
 */
using System;
using Welnotec.Designers.Forms.QuickAdd;
using Welnotec.Designers.Forms.Toolbox;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Forms.Handlers.Page
{
    /// <summary>
    /// Defines how the designer gets the runtime services needed for a page.
    /// This will be the provider in the page designer, because it know about the page object.
    /// </summary>
    public class DefaultPageHandler : IPageDesignerHandler
    {
        private DesignerInformation info = null;

        public void Initialize(DesignerInformation info)
        {
            
            if (info == null) throw new InvalidOperationException("info");
            this.info = info;
        }

        public IFormQuickAddHandler QuickAddHandler
        {
            get 
            {
                // A new quick-add handler is created on each read.
                return new PageQuickAddHandler();
            }
        }

        private ISilverNodeModel toolboxModel = null;
        public ISilverNodeModel ToolboxModel
        {
            get
            {
                if (info == null) throw new InvalidOperationException("You have to intialize the handler first.");
                if (toolboxModel == null)
                    toolboxModel = new ToolboxRootNode("PageElement", this.info.FolderId, null, false, "", "", null);
                return toolboxModel;
            }
        }

        public void RefreshToolboxModel()
        {
            toolboxModel = null;
        }

        public Func<ISilverFormComponent, ISilverFormComponent> ComponentPreProcessor
        {
            get { return null; }
        }
    }
}
