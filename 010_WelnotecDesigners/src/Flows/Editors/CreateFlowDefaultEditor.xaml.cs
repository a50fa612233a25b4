/*
 * Lets the user choose data nodes in a tree and then creates a flow linked to the step from them.
 * Initialize stores the session and step data and roots the tree at the step. The custom Submit
 * gathers the selected node paths and starts CreateElement on a background thread. CreateElement
 * calls the flow edit service, reports through the callback, and then opens the new flow in a
 * sub-flow designer on the UI thread. Initialize must run before Submit, because both later paths
 * read the stored fields.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using DecisionsFramework;
using Welnotec.Designers.Flows.QuickAdd;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Tree;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Designers.Flows.Editors
{
    public partial class CreateFlowDefaultEditor : Grid, IFlowStepDefaultEditor, IFlowStepDefaultEditorCustomSubmit
    {
        private string flowSessionId = null;
        private StepDisplayData displayData = null;
        private FlowQuickAddContext quickAddContext = null;

        public CreateFlowDefaultEditor()
        {
            InitializeComponent();
        }

        #region IFlowStepDefaultEditor Members

        public void Initialize(string flowSessionId, StepDisplayData displayData)
        {
            this.flowSessionId = flowSessionId;
            this.displayData = displayData;

            // The root node is built from the session and step id, with null for the two remaining
            // arguments.
            this.tree.RootModelNode = new CreateRuleDataModelNode(flowSessionId, displayData.StepID, null, null);
        }

        #endregion

        #region ISubmitEditor Members

        /// <summary>
        /// Does nothing; the work happens in the custom Submit overload below.
        /// </summary>
        public bool Submit()
        {
            return true;
        }

        #endregion

        #region IFlowStepDefaultEditorCustomSubmit Members

        public void Submit(ISilverContext context, object quickAddContext, string buttonKey, UIElement view, Action<bool, bool> callback)
        {
            // A null selection counts as empty, and nodes without CreateRuleDataModelNode data are
            // skipped. Each path is joined with dots, so ["Order", "Customer"] gives
            // "Order.Customer" and a null path gives "".
            var paths = (this.tree.SelectedNodes ?? new SilverNode[0])
                .Where(n => n != null && n.NodeData is CreateRuleDataModelNode)
                .Select(n => string.Join(".", (((CreateRuleDataModelNode)n.NodeData).Path) ?? new string[0]))
                .ToArray();

            this.quickAddContext = quickAddContext as FlowQuickAddContext;

            // The flow name is the step name plus " Flow", for example "Approve Flow". This
            // returns at once, and the callback is called later from the background thread.
            SilverDispatcher.StartSafeThread<ISilverContext, string, string[], Action<bool, bool>>(
                    this.CreateElement,
                    context,
                    this.displayData.StepName + " Flow",
                    paths ?? new string[0],
                    callback
            );
        }

        // runs on a background thread
        private void CreateElement(ISilverContext context, string ruleName, string[] dataPaths, Action<bool, bool> callback)
        {
            // Throws on the UI thread, because the service call blocks.
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called on ui thread.");

            try
            {
                string folderid = context != null && context.DesignerInformation != null ? context.DesignerInformation.FolderId : string.Empty;

                // A blank name falls back to "My Flow".
                if (string.IsNullOrWhiteSpace(ruleName))
                    ruleName = "My Flow";

                FlowEditServiceClient client = new FlowEditServiceClient();
                // The service creates the flow linked to the step from the dotted data paths and
                // returns its id, which is used to open the designer.
                string flowId = client.CreateLinkedFlowForStep(
                    SilverServices.Context,
                    flowSessionId,
                    displayData.StepID,
                    ruleName,
                    dataPaths
                    );

                if (callback != null)
                    callback(true, true); // prevent other editors from being opened.

                // Runs on the UI thread through Send and opens the created flow as a sub-flow for
                // the same step data.
                Action<string, StepDisplayData> openDesignerAction = (id, dd) =>
                {
                    var quickAddHost = this.GetQuickAddHost();

                    quickAddHost.OpenDesigner(dd, id, ElementType.SubFlow, true);
                };

                SilverDispatcher.Send(openDesignerAction, flowId, this.displayData);
            }
            catch (Exception e)
            {
                // On failure the error is logged and shown, and the callback gets (false, false).
                e.LogWarning();
                SilverErrorPopup.ShowExeption("Create Flow", e);

                if (callback != null)
                    callback(false, false);
            }
        }

        #endregion
    }
}
