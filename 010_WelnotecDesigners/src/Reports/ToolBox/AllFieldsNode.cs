using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions;
using Timber = NorbeTix.UI.Controls.Timber;
using Welnotec.Designers.Reports.Controls;

namespace Welnotec.Designers.Reports.ToolBox
{
    /// <summary>
    /// A tree node for which contains all of the fields for the currently active project.
    /// </summary>
    public class AllFieldsNode : SilverNodeModelBase<AllFieldsNodeModel>, ISilverUINodeModel, IExpandable
    {
        private SilverNode uiNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="AllFieldsNode"/> class.
        /// </summary>
        /// <param name="toolbarLoader">
        /// The loader which supplies all of the fields.
        /// </param>
        public AllFieldsNode(IToolboxLoader toolbarLoader)
            : base(new AllFieldsNodeModel(toolbarLoader))
        {
            this.Label = "All Fields";
        }

        /// <summary>
        /// Sets the view for this node.
        /// </summary>
        /// <param name="element">
        /// The control which is the view of this node.
        /// </param>
        public void SetView(UIElement element)
        {
            // The cast yields null for any element that is not a SilverNode, in which case Expand
            // leaves the view untouched.
            this.uiNode = element as SilverNode;
        }

        public void RefreshNodesAsync()
        {
            // A refresh requested from the UI thread is moved to a worker thread so loading the
            // fields does not block the UI; off the UI thread it runs in place.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
                DecisionsFramework.SL.SilverDispatcher.StartThread(this.Model.Refresh);
            else
                this.Model.Refresh();
        }

        public void Expand()
        {
            // On first expansion the fields are loaded before the node opens; once initialized,
            // the node opens immediately.
            if (!this.Model.IsInitialized)
            {
                // The node needs to be expanded after the nodes have been initialized.
                this.Model.Initialized += (sender, e) =>
                {
                    // Initialized is raised on the UI thread, but Send keeps the Expanded change
                    // on the UI thread whatever thread raises the event.
                    DecisionsFramework.SL.SilverDispatcher.Send(() =>
                    {
                        if (this.uiNode != null)
                        {
                            this.uiNode.Expanded = true;
                        }
                    });
                };

                this.Model.Initialize();
            }
            else
            {
                if (this.uiNode != null)
                {
                    this.uiNode.Expanded = true;
                }
            }
        }

        /// <summary>
        /// Gets the key to the style that represents the icon for this node.
        /// </summary>
        public override string NodeIconStyleKey
        {
            get { return "Icons.ActiveFields"; }
        }

        /// <summary>
        /// Sets the fields IsUsed flag.
        /// </summary>
        /// <param name="fieldName">
        /// The field to update.
        /// </param>
        /// <param name="isActive">
        /// The new value of the flag.
        /// </param>
        internal void ToggleFieldIsActive(string fieldName, bool isActive)
        {
            // Only ReportColumnToolboxNode entries are matched, by NodeData equal to the field
            // name; an unknown name changes nothing, and with duplicates only the first is
            // updated.
            ReportColumnToolboxNode node = this.Model.Nodes.OfType<ReportColumnToolboxNode>().FirstOrDefault(item => item.NodeData == fieldName);
            if (node != null)
                node.IsUsed = isActive;
        }
    }
}
