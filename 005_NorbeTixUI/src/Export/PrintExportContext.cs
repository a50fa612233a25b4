using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Versioning;
using System.Linq;
using System.Collections.Generic;
using DecisionsFramework.Design.Page;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Core.FormDesignerModel;

namespace NorbeTix.UI.Export
{
    /// <summary>
    /// The context object in which this thing is generated.
    /// </summary>
    public sealed class PrintExportContext
    {
        /// <summary>
        /// Because the exported data is in a different context, we need to capture some information from the context it was generated.
        /// </summary>
        internal PrintExportContext(string folderId, string selectedView)
        {
            this.FolderId = folderId;
            this.SelectedView = selectedView;
        }

        /// <summary>
        /// Which view was selected.
        /// </summary>
        public string SelectedView { get; private set; }

        /// <summary>
        /// The folder in which this report output is located.
        /// </summary>
        public string FolderId { get; private set; }

        /// <summary>
        /// The runtime data of the exported components (IPrintExportEx), by component id; e.g.
        /// the report context a report part shows, so its export shows the same data.
        /// </summary>
        public IDictionary<string, DataPair[]> RuntimeData { get; private set; } = new Dictionary<string, DataPair[]>();

        /// <summary>
        /// Takes the runtime data of root and of the components on it (a surface's, or a page's layout container's).
        /// </summary>
        internal void CollectRuntimeData(NorbeTix.UI.Core.FormDesignerModel.ISilverFormComponent root)
        {
            List<IPrintExportEx> sources = new List<IPrintExportEx>();
            if (root is IPrintExportEx)
                sources.Add((IPrintExportEx)root);
            NorbeTix.UI.Core.FormDesignerModel.ISilverFormSurface surface = root as NorbeTix.UI.Core.FormDesignerModel.ISilverFormSurface;
            if (surface != null)
                sources.AddRange(surface.FilterChildren(c => c is IPrintExportEx).OfType<IPrintExportEx>());
            ISilverFormContainer container = root as ISilverFormContainer;
            if (container != null)
                sources.AddRange(container.EnumerateChildrenAndSelf().OfType<IPrintExportEx>());
            foreach (IPrintExportEx source in sources)
            {
                if (!string.IsNullOrEmpty(source.ComponentId))
                    this.RuntimeData[source.ComponentId] = source.RuntimeData;
            }
        }
    }
}
