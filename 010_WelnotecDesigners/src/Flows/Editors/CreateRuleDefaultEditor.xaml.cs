/*
 * Lets the user pick output data items of a flow step in a tree and creates a rule linked to that
 * step from them. Initialize roots the tree at a node with no path and no data, so it loads the
 * step's top-level outputs. Submit collects the selected nodes' dotted paths and, when there are
 * any, runs CreateElement on a background thread. CreateElement calls the flow edit service,
 * reports through the callback, and then opens the new rule's designer through
 * SilverDispatcher.Send.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using C1.Silverlight.RichTextBox;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Tree;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using Welnotec.Designers.Flows.QuickAdd;
using Welnotec.Editors;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Designers.Flows.Editors
{
    public partial class CreateRuleDefaultEditor : Grid, IFlowStepDefaultEditor, IFlowStepDefaultEditorCustomSubmit
    {
        private string flowSessionId;
        private StepDisplayData displayData;
        private FlowQuickAddContext quickAddContext;

        public CreateRuleDefaultEditor()
        {
            this.InitializeComponent();
        }

        public void Initialize(string flowSessionId, StepDisplayData displayData)
        {
            this.flowSessionId = flowSessionId;
            this.displayData = displayData;
            tree.RootModelNode = new CreateRuleDataModelNode(flowSessionId, displayData.StepID, null, null);
        }

        /// <summary>
        /// Always accepts; creation is done through the overload that takes a callback.
        /// </summary>
        public bool Submit()
        {
            return true;
        }

        public void Submit(ISilverContext context, object quickAddContext, string buttonKey, UIElement view, Action<bool, bool> callback)
        {
            // Each selected node becomes one dotted path, e.g. path ["Order","Total"] gives
            // "Order.Total". Nodes of other types are skipped, and a null Path yields an empty
            // string.
            string[] selectedPaths = (tree.SelectedNodes ?? new SilverNode[0])
                .Where(n => n != null && n.NodeData is CreateRuleDataModelNode)
                .Select(n => string.Join(".", ((CreateRuleDataModelNode)n.NodeData).Path ?? new string[0]))
                .ToArray();
            // With nothing selected, only a message is shown and the callback is never called.
            if (selectedPaths != null && selectedPaths.Length > 0)
            {
                this.quickAddContext = quickAddContext as FlowQuickAddContext;
                SilverDispatcher.StartSafeThread(CreateElement, context, displayData.StepName + " Rule", selectedPaths, callback);
            }
            else MessageDialog.Show("Create Rule", "You must select at least one data item.");
        }

        private void CreateElement(ISilverContext context, string ruleName, string[] dataPaths, Action<bool, bool> callback)
        {
            // The service call must run off the UI thread. Submit meets this by starting the
            // method through StartSafeThread.
            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method cannot be called on ui thread.");
            try
            {
                string folderId = context != null && context.DesignerInformation != null ? context.DesignerInformation.FolderId : string.Empty;
                if (string.IsNullOrWhiteSpace(ruleName)) ruleName = "My Rule";
                FlowEditServiceClient service = new FlowEditServiceClient();
                string elementId = service.CreateLinkedRuleForStep(SilverServices.Context, flowSessionId, displayData.StepID, ruleName, dataPaths);

                // The callback gets (true, true) before the designer is opened. If anything in the
                // try block throws, it gets (false, false) after the warning is logged and the
                // error popup is shown.
                if (callback != null) callback(true, true);
                Action<string, StepDisplayData> openDesigner = (id, dd) =>
                    {
                        QuickAddHost host = this.GetQuickAddHost();
                        host.OpenDesigner(dd, id, ElementType.Rule, true);
                    };
                SilverDispatcher.Send(openDesigner, elementId, displayData);
            }
            catch (Exception e)
            {
                e.LogWarning();
                SilverErrorPopup.ShowExeption("Create Rule", e);
                if (callback != null) callback(false, false);
            }
        }
    }
}
