/*
 * Tree model for the quick-add column picker with two roots, the report's columns and its
 * calculated columns, both built for the same report context id. QuickAddColumnsNodeModel wraps a
 * freshly built model for each instance, so every tree gets its own nodes.
 */
using Welnotec.Designers.Reports.ToolBox;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using NorbeTix.UI;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Designers.Reports.QuickAdd
{
    public sealed class QuickAddColumnsTreeModel : ISilverTreeModel
    {
        private ISilverNodeModel[] nodes = null;

        public QuickAddColumnsTreeModel(string reportContextId)
        {
            var reportColumns = new ColumnsCategoryNode(reportContextId);
            var calcColumns = new CalculatedColumnToolboxRootNode(reportContextId); 

            nodes = new ISilverNodeModel[] {
                reportColumns, 
                calcColumns, 
            };

            // Only the report columns root is expanded here; the calculated columns root is not.
            reportColumns.Expand();
        }

        public ISilverNodeModel[] Nodes
        {
            get
            {
                return nodes;
            }
        }
    }

    public class QuickAddColumnsNodeModel : SilverNodeModelBase<QuickAddColumnsTreeModel>
    {
        public QuickAddColumnsNodeModel(string reportContextId)
            : base(new QuickAddColumnsTreeModel(reportContextId))
        {
        }
    }
}
