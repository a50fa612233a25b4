using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Versioning;
using System.Linq;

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
    }
}
