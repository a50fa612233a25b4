/*
 * Supplies the form designer with its toolbox tree and quick-add handler, built from the
 * DesignerInformation given to Initialize. Initialize must run before ToolboxModel or
 * QuickAddHandler are read. The toolbox is then created once, cached, and rebuilt only after
 * RefreshToolboxModel. Subclasses reuse the protected state and change only the toolbox category.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Contexts;
using System.Windows;
using NorbeTix.UI.Tree;
using Welnotec.Designers.Forms.Toolbox;
using System;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.ConfigurationStorage;
using Welnotec.Designers.Forms.QuickAdd;

namespace Welnotec.Designers.Forms.Handlers.Form
{
    /// <summary>
    /// Provides designer runtime-services to the form designer.
    /// This class can be the default form designer's provider, because it has nothing to do with the form's data.
    /// </summary>
    public class DefaultFormHandler : IFormDesignerHandler
    {
        protected DesignerInformation info = null;
        protected bool isRanFromFlow = false;
        protected ISilverNodeModel toolboxModel = null;
        protected SilverFormSurfaceBase surface = null;
        protected String flowSessionId;
        protected String flowStepId;

        /// <summary>
        /// Flow session and step ids are required, and stored, only when isRanFromFlow is true. The
        /// surface is kept only if it is a SilverFormSurfaceBase; otherwise the field becomes null.
        /// </summary>
        public void Initialize(UIElement surface, DesignerInformation info, bool isRanFromFlow, String flowSessionId, String flowStepId)
        {
            if (info == null) throw new ArgumentNullException("info");
            this.info = info;
            if (isRanFromFlow)
            {
                this.isRanFromFlow = true;
                if (String.IsNullOrWhiteSpace(flowSessionId)) throw new ArgumentNullException("flowSessionId");
                this.flowSessionId = flowSessionId;
                if (String.IsNullOrWhiteSpace(flowStepId)) throw new ArgumentNullException("flowStepId");
                this.flowStepId = flowStepId;
            }
            this.surface = surface as SilverFormSurfaceBase;
        }

        public IFormQuickAddHandler QuickAddHandler
        {
            get
            {
                // A new handler is made on every read, keyed by the element type, so info must
                // already be set.
                return new FormQuickAddHandler(this.info.ElementType);
            }
        }

        public virtual ISilverNodeModel ToolboxModel
        {
            get 
            {
                if (info == null) throw new InvalidOperationException("You have to intialize the handler first.");
                if (toolboxModel == null)
                    toolboxModel = new ToolboxRootNode("FormElement", this.info.FolderId, surface, isRanFromFlow, flowSessionId, flowStepId, null);
                return toolboxModel;
            }
        }

        public void RefreshToolboxModel()
        {
            // Clearing the cache makes the next ToolboxModel read build a fresh tree.
            toolboxModel = null;
        }

        public Func<ISilverFormComponent, ISilverFormComponent> ComponentPreProcessor
        {
            get { return null; }
        }
    }
}
