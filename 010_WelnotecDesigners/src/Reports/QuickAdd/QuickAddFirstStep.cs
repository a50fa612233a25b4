/*
 * First wizard step for quickly adding to a report. It shows a tree chosen by category type, and
 * on Submit it turns the selected node into a drop on the designer surface, new report columns or
 * a calculated column. Validity follows the selection, and Submit always completes the step
 * afterwards. It requires a non-null ReportDesigner, whose ReportContextId, ToolboxLoader, inner
 * designer and column-creation methods it uses.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Controls.Timber;
using Welnotec.Designers.Reports.Components;
using Welnotec.Designers.Reports.ToolBox;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Designers.Reports.QuickAdd
{
    public class QuickAddFirstStep : ContentStepBase
    {
        private SilverTree tree = null;

        private ReportDesigner designer;

        public QuickAddFirstStep(ReportingCategoryType? categoryType, ReportDesigner designer)
            : base()
        {
            if (designer == null)
                throw new ArgumentNullException("designer");
            this.designer = designer;

            tree = new SilverTree()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };

            this.Content = tree;

            // CalculatedColumn shows the quick-add column tree for the report context, and any
            // other category shows that category's toolbox root; with no category type, no root
            // model is set.
            if (categoryType.HasValue)
            {
                tree.RootModelNode = 
                    categoryType.Value == ReportingCategoryType.CalculatedColumn ? 
                        new QuickAddColumnsNodeModel(this.designer.ReportContextId) : 
                        (NorbeTix.UI.Tree.ISilverNodeModel)new ReportCategoryRootNode(categoryType.Value, this.designer.ToolboxLoader, false);
            }

            tree.SelectedNodeChanged += OnTreeSelectedNodeChanged;

            this.IsValid = false;
            this.NextStepButtons = new[] { Welnotec.Designers.Resources.Labels.Create };
        }

        private void OnTreeSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            // Validity is judged from the event's NodeModel, whereas Submit inspects the selected
            // node's NodeData; data sources, report elements and both kinds of column make the
            // step valid, and anything else makes it invalid.
            if (args.NodeModel is DataSourceNode
                || (args.NodeModel is ReportElementToolboxNode || args.NodeModel is CalcColumnToolboxNode || args.NodeModel is ReportColumnToolboxNode))
            {
                this.IsValid = true;
            }
            else
            {
                this.IsValid = false;
            }
        }

        public override void Submit(string button)
        {
            try
            {
                object item = this.tree.SelectedNode != null ? this.tree.SelectedNode.NodeData : null;

                // The checks run in order, so the first matching type decides the action.
                if (item is DataSourceNode)
                {
                    DataSourceNode dataSource = (DataSourceNode)item;
                    var reportElement = new SilverReportElement(dataSource);
                    // Data sources and report elements are both wrapped in a SilverReportElement
                    // and passed to the inner designer's ProcessDropElement.
                    this.designer.designer.ProcessDropElement(reportElement);
                }
                else if(item is ReportElementToolboxNode)
                {
                    ReportElementToolboxNode dataInput = (ReportElementToolboxNode)item;
                    var reportElement = new SilverReportElement(dataInput);
                    this.designer.designer.ProcessDropElement(reportElement);
                }
                else if (item is ReportColumnToolboxNode)
                {
                    // Columns allow multi-selection: every selected ReportColumnToolboxNode
                    // becomes a ReportFieldInfo with its field name and data source name, and
                    // other selected nodes are skipped. For example, two columns plus a calculated
                    // column yield a list of two.
                    var selectedColumns = new List<ReportFieldInfo>();
                    foreach (var toolBoxItem in this.tree.SelectedNodes)
                    {
                        var reportColumn = toolBoxItem.NodeData as ReportColumnToolboxNode;
                        if (reportColumn != null)
                        {
                            selectedColumns.Add(new ReportFieldInfo()
                            {
                                FieldName = reportColumn.FieldName, 
                                DataSource = reportColumn.DataSourceName
                            });
                        }
                    }

                    this.designer.CreateColumns(selectedColumns);
                }
                else if (item is CalcColumnToolboxNode)
                {
                    CalcColumnToolboxNode calcColumn = (CalcColumnToolboxNode)item;
                    // Only the primary selection is used for a calculated column; its NodeData is
                    // passed to CreateCalcColumn.
                    this.designer.CreateCalcColumn(calcColumn.NodeData);
                }
            }
            finally
            {
                // Placed in finally so completion follows every branch, including an empty
                // selection or an exception thrown by the designer.
                this.InvokeCompleted(button);
            }
        }
    }
}
