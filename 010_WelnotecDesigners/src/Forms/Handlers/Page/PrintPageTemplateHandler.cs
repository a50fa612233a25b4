/*
 * Supplies the print page template designer with a toolbox of PrintPageTemplateElement components,
 * with no quick-add handler and no component preprocessor. The toolbox is built lazily after
 * Initialize and cached until RefreshToolboxModel.
 */
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Tree;

using System;
namespace Welnotec.Designers.Forms.Handlers.Page
{
    /// <summary>
    /// Responsible for the printpage template designer's component toolbox
    /// </summary>
    public class PrintPageTemplateHandler : IPageDesignerHandler
    {
        private DesignerInformation info;
        
        public void Initialize(DesignerInformation info)
        {
            if (info == null) throw new ArgumentNullException("info");
            this.info = info;
        }

        public IFormQuickAddHandler QuickAddHandler { get { return null; } }

        private ISilverNodeModel toolbox;
        public ISilverNodeModel ToolboxModel
        {
            get
            {
                if (info == null) throw new InvalidOperationException("The handler needs to be initialized first.");
                if (toolbox == null)
                    toolbox = new Welnotec.Designers.Forms.Toolbox.ToolboxRootNode("PrintPageTemplateElement", 
                        this.info.FolderId, null, false, String.Empty, String.Empty, Filter);
                return toolbox;
            }
        }

        public void RefreshToolboxModel()
        {
            toolbox = null;
        }

        private Boolean Filter(ISilverNodeModel node)
        {
            // Every node is kept, so the toolbox lists all components of the category.
            return true;
        }

        public Func<ISilverFormComponent, ISilverFormComponent> ComponentPreProcessor
        {
            get { return null; }
        }
    }
}
