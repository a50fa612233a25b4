/*
 * Supplies the report page designer with a PageElement toolbox narrowed to printable components, a
 * report page quick-add handler and a component preprocessor. The toolbox is built after
 * Initialize and cached until RefreshToolboxModel. Filter decides which nodes the toolbox shows,
 * and PreprocessComponent adjusts silver parts.
 */
using System;
using NorbeTix.UI.Export;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Contexts;
using Welnotec.Designers.Forms.QuickAdd;
using Welnotec.Designers.Forms.Toolbox;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Forms.Handlers.Page
{
    /// <summary>
    /// For the reportPage designer
    /// </summary>
    public class ReportPageHandler : IPageDesignerHandler
    {
        private DesignerInformation info;

        public void Initialize(DesignerInformation info)
        {
            if (info == null) throw new ArgumentNullException("info");
            this.info = info;
        }

        public IFormQuickAddHandler QuickAddHandler
        {
            get { return new ReportPageQuickAddHandler(); }
        }

        private ISilverNodeModel toolbox;
        public ISilverNodeModel ToolboxModel
        {
            get
            {
                if (info == null) throw new InvalidOperationException("The handler needs to be initialized first.");
                if (toolbox == null)
                    toolbox = new ToolboxRootNode("PageElement", 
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
            // Top-level nodes labelled Actions, Navigation or Portal are removed, and every other
            // top-level node is kept.
            if (node.ParentNode == null)
            {
                if (node.Label == "Actions" || node.Label == "Navigation" || node.Label == "Portal")
                    return false;
            } else
            {
                // Below the top level, a toolbox node is kept only if its ClassName resolves to a
                // type implementing IPrintExport. If the lookup yields null, IsAssignableFrom
                // returns false and the node is dropped. Nodes that are not toolbox nodes are
                // kept.
                var toolbox = node as ISilverFormToolboxNode;
                if (toolbox != null)
                {
                    Type found = TypeUtilities.FindTypeByFullName(toolbox.ClassName);
                    if (!typeof (IPrintExport).IsAssignableFrom(found))
                        return false;
                }
            }
            return true;
        }

        public Func<ISilverFormComponent, ISilverFormComponent> ComponentPreProcessor { get
        {
            return PreprocessComponent;
        } }

        internal static ISilverFormComponent PreprocessComponent(ISilverFormComponent component)
        {
            // Every SilverPart is marked as page content, and report viewer parts also hide their
            // header. The same instance is returned, and other components pass through untouched.
            if (component is SilverPart)
            {
                SilverPart part = (SilverPart) component;
                part.SilverPartType = SilverPartType.PageContent;
                if (part is Welnotec.Components.Page.ReportViewer.ReportViewerPart)
                {
                    ((Welnotec.Components.Page.ReportViewer.ReportViewerPart)part).HideSilverpartHeader = true;
                }
            }

            return component;
        }
    }
}
