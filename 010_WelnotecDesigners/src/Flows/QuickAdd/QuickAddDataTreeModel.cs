/*
 * Builds the children of one node in the quick-add data picker, loading them off the UI thread
 * from the flow edit service. The node type selects what is loaded. Root gets a "[From Steps]"
 * node plus the step's top-level outbound data. AllData gets the data under the current path.
 * FromSteps gets either the previous steps or the data of one chosen step. Each child is a
 * QuickAddDataNodeModel built with a new instance of this model, carrying a longer path, so the
 * tree expands one level per instance. When a DataDescription is attached, matching toolbox steps
 * follow the data nodes. ContextUpdated later merges changed service results into already loaded
 * nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorbeTix.UI;
using NorbeTix.UI.Tree;

using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.SL;
using NorbeTix.UI.Logging;
using DecisionsFramework;

using Welnotec.Designers.Flows.Toolbox;
using DecisionsFramework.Utilities;



namespace Welnotec.Designers.Flows.QuickAdd
{
    public class QuickAddDataTreeModel : ISilverTreeAsyncModel, ISilverTreeDynamicModel
    {
        /// <summary>
        /// The session id, step id and outbound path are required, and whitespace-only values
        /// throw. Path, node type and data are stored as given. A non-null data description makes
        /// initialization also list toolbox steps for that data.
        /// </summary>
        public QuickAddDataTreeModel(string flowSessionId, string flowStepId, string outboundPath, string[] path, QuickAddDataNodeType nodeType, DataDescription data = null)
        {
            if (string.IsNullOrWhiteSpace(flowSessionId))
            {
                throw new ArgumentNullException(nameof(flowSessionId));
            }
            this.flowSessionId = flowSessionId;

            if (string.IsNullOrWhiteSpace(flowStepId))
            {
                throw new ArgumentNullException(nameof(flowStepId));
            }
            this.flowStepId = flowStepId;

            if (string.IsNullOrWhiteSpace(outboundPath))
            {
                throw new ArgumentNullException(nameof(outboundPath));
            }
            this.outboundPath = outboundPath;

            this.dataPath = path;
            this.nodeType = nodeType;
            this.data = data;
        }


        #region ISilverModel

        private string flowSessionId;

        private string flowStepId;

        private string outboundPath;

        /// <summary>
        /// For FromSteps nodes the first element is a step id and the rest is a data path inside
        /// that step's output; for the other types every element is a data name.
        /// </summary>
        private string[] dataPath;

        private QuickAddDataNodeType nodeType;


        private ISilverNodeModel[] nodes = null;

        /// <summary>
        /// Three states: null means never started, false means loading or failed, and true means
        /// loaded. After a failure it stays false, so Initialize returns at once on later calls
        /// instead of retrying.
        /// </summary>
        private bool? initialized = null;

        private DataDescription data = null;


        public void Initialize()
        {
            // Check initialized status
            if (initialized.HasValue)
            {
                return;
            }

            // Set before the background thread starts, so a second Initialize call made while
            // loading returns immediately.
            initialized = false;

            // Initialize model
            SilverDispatcher.StartThread(InitializeAsync);
        }

        public bool IsInitialized => initialized.GetValueOrDefault();

        public event EventHandler Initialized;

        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        private void InitializeAsync()
        {
            try {
                FlowEditServiceClient serviceClient = new FlowEditServiceClient();

                // Get nodes
                var newNodes = new List<ISilverNodeModel>();

                // Child paths extend this one by one name. With path ["Customer"] and a
                // description named "Address", the child gets ["Customer","Address"], and an
                // AllData query for this node sends "Customer".
                string[] path = dataPath ?? new string[0];
                DataDescription[] descriptions = null;

                // Data children default to AllData. The FromSteps branch overrides this so that
                // children of a step keep the step-id-first path layout.
                QuickAddDataNodeType newNodeType = QuickAddDataNodeType.AllData;

                if (nodeType == QuickAddDataNodeType.Root) {
                    // The "[From Steps]" entry is added before the data nodes, so it is listed
                    // first under the root.
                    newNodes.Add(new QuickAddDataNodeModel(flowSessionId, 
                                                            flowStepId, 
                                                            outboundPath, 
                                                            null, "[From Steps]",
                                                            QuickAddDataNodeType.FromSteps, 
                                                            null) );
                    
                    descriptions = serviceClient.GetOutboundDataForStep(SilverServices.Context,
                                                                        flowSessionId,
                                                                        flowStepId,
                                                                        outboundPath,
                                                                        string.Empty,
                                                                        DecisionsFramework.Utilities.Data.DataDescriptionType.AllAny,
                                                                        true);
                }
                else if( nodeType == QuickAddDataNodeType.AllData) {
                    descriptions = serviceClient.GetOutboundDataForStep(SilverServices.Context,
                                                                        flowSessionId, 
                                                                        flowStepId,
                                                                        outboundPath,
                                                                        string.Join(".", path),
                                                                        DecisionsFramework.Utilities.Data.DataDescriptionType.AllAny, 
                                                                        true );
                }
                else if( nodeType == QuickAddDataNodeType.FromSteps) {
                    // An empty path means this is the "[From Steps]" node itself. Its children are
                    // one node per previous step, each with a path holding only that step's id.
                    if (dataPath == null || dataPath.Length == 0) {
                        var previousSteps = serviceClient.GetPreviousSteps(SilverServices.Context,
                                                                            flowSessionId, 
                                                                            flowStepId, 
                                                                            true);

                        foreach (var step in (previousSteps ?? new PreviousStepInformation[0]) ) 
						{
							var node = new QuickAddDataNodeModel(flowSessionId,
								flowStepId,
								string.IsNullOrWhiteSpace(step.OutboundPath) ? outboundPath : step.OutboundPath,
								new[] { step.StepId },
								step.StepName,
								QuickAddDataNodeType.FromSteps,
								null);

							newNodes.Add(node);
						}
                    }
                    else if( dataPath != null && dataPath.Length > 0) {
                        // Get the step id and data path
                        string separatorStepId = dataPath[0];
                        // For ["step1","Order","Lines"], the query goes to step "step1" with data
                        // path "Order.Lines".
                        string separatorDataPath = string.Join(".", dataPath.Skip(1));

                        // Get the outbound data
                        descriptions = serviceClient.GetOutboundDataForStep(SilverServices.Context,
                                                                                flowSessionId,
                                                                                separatorStepId,
                                                                                outboundPath,
                                                                                separatorDataPath,
                                                                                DecisionsFramework.Utilities.Data.DataDescriptionType.AllAny,
                                                                                false);
                        newNodeType = QuickAddDataNodeType.FromSteps;
                    }
                }

                // Process the returned data
                if (descriptions != null && descriptions.Length > 0) {
                    foreach (var dataDescription in descriptions) {
                        // Descriptions without a name are skipped, because the name becomes the
                        // next path element.
                        if (dataDescription == null || string.IsNullOrWhiteSpace(dataDescription.Name)) {
                            continue;
                        }

                        var node = new QuickAddDataNodeModel(flowSessionId, 
                            flowStepId, outboundPath,
                            path.Concat(new string[] { dataDescription.Name }).ToArray(),
                            dataDescription.DisplayName, 
                            newNodeType,
                            dataDescription);

                        newNodes.Add(
                            node
                            );
                    }
                }

                if (data != null) {
                    FlowStepToolboxInformation[] toolboxSteps = serviceClient.GetToolboxStepsForDataDescription(SilverServices.Context, data, flowSessionId);
                    // Toolbox steps are sorted by label and appended after all data nodes.
                    foreach (FlowStepToolboxInformation toolboxStep in (toolboxSteps ?? new FlowStepToolboxInformation[0]).OrderBy(t => t.Label) ) {
                        if (toolboxStep == null || string.IsNullOrWhiteSpace(toolboxStep.Label)) {
                            continue;
                        }

                        if (toolboxStep.AdditionalData == null) {
                            toolboxStep.AdditionalData = new StepCreationInfo();
                        }
                        // A FromSteps path drops its leading step id, so ["step1","Order"] anchors
                        // at "Order", while an AllData path ["Order"] also gives "Order".
                        toolboxStep.AdditionalData.AnchorDataPath = string.Join(".", nodeType == QuickAddDataNodeType.FromSteps ? dataPath.Skip(1) : dataPath);

                        FlowToolboxStepNodeModel node = new FlowToolboxStepNodeModel(toolboxStep);

                        newNodes.Add( node );
                    }
                }

                // Nodes are stored before the flag and the event, so Initialized handlers can
                // already read them.
                nodes = newNodes.ToArray();
                initialized = true;

                // Fire event completed
                Initialized?.Invoke(this, EventArgs.Empty);
            } catch (Exception ex) {
                // On any failure, Nodes stays null and the error is both logged and reported
                // through InitializeError.
                ex.LogWarning();

                InitializeError?.Invoke(this, new SilverTreeAsyncModelErrorArgs(ex));
            }
        }


        /// <summary>
        /// Null until initialization succeeds.
        /// </summary>
        public ISilverNodeModel[] Nodes => nodes;

        public event SilverTreeModelEventHandler NodeAdded;

        public event SilverTreeModelEventHandler NodeRemoved;

        
        /// <summary>
        /// The new ids are stored even when the model is not yet loaded, so a later Initialize
        /// queries with them. A merge runs only once the nodes exist.
        /// </summary>
        internal void ContextUpdated(FlowQuickAddContext context) {
            flowSessionId = context.FlowSessionId;
            flowStepId = context.FromStepId;
            outboundPath = context.FromStepPath;

            if (!initialized.GetValueOrDefault()) {
                return;
            }

            // Service calls are moved off the UI thread. On any other thread the merge runs
            // synchronously.
            if (SilverDispatcher.IsOnUIThread) {
                SilverDispatcher.StartSafeThread<FlowQuickAddContext>(UpdateFromNewContext, context );
            }
            else {
                UpdateFromNewContext( context );
            }
        }

        private void UpdateFromNewContext(FlowQuickAddContext context) {
            FlowEditServiceClient client = new FlowEditServiceClient();
            

            if (nodeType == QuickAddDataNodeType.Root) {
                // First get all of the outbound data
                var outboundData = client.GetOutboundDataForStep(SilverServices.Context,
                                                                flowSessionId,
                                                                flowStepId,
                                                                outboundPath,
                                                                string.Empty,
                                                                DecisionsFramework.Utilities.Data.DataDescriptionType.AllAny,
                                                                true);
                // A root model is normally built with a null path, so this usually yields
                // single-name child paths.
                string[] emptyPath = dataPath ?? new string[0];
                // The top-level data is rebuilt the way Initialize builds it, but with the AllData
                // type fixed.
                var newNodes = (outboundData ?? new DataDescription[0])
                .Where(dd => dd != null && !string.IsNullOrWhiteSpace(dd.Name))
                .Select(dd => new QuickAddDataNodeModel(flowSessionId,
                    flowStepId,
                    outboundPath,
                    emptyPath.Concat(new string[] { dd.Name }).ToArray(),
                    dd.DisplayName,
                    QuickAddDataNodeType.AllData,
                    dd)).ToArray();

                // Get the differences between the two routines
                var currentNodes =
                (from n in (nodes ?? new ISilverNodeModel[0]).OfType<QuickAddDataNodeModel>()
                 where n.Model.nodeType == QuickAddDataNodeType.AllData
                 select n).ToArray();

                // Nodes match by label and count as changed when their DataDescription differs.
                // Only additions are applied: each one is appended and announced at the last
                // index.
                foreach (Difference<QuickAddDataNodeModel> diff in ArrayUtilities.GetDifferences(
                    currentNodes,
                    newNodes,
                    (a, b) => a.Label == b.Label,
                    (a, b) => !a.DataDescription.Equals(b.DataDescription))) {
                    if (diff.Type == DecisionsFramework.Utilities.DifferenceType.Addition) {
                        // Added node
                        var newArray = new List<ISilverNodeModel>(nodes ?? new ISilverNodeModel[0]);
                        newArray.Add(diff.Second);
                        nodes = newArray.ToArray();

                        NodeAdded?.Invoke(this, new SilverTreeModelEventArgs(nodes[nodes.Length - 1], nodes.Length - 1));
                    }
                }
            }
            else if (nodeType == QuickAddDataNodeType.FromSteps && (dataPath == null || dataPath.Length == 0)) {
                // Get all of the previous steps with display name
                var previousSteps = client.GetPreviousSteps(SilverServices.Context,
                                                            flowSessionId,
                                                            flowStepId,
                                                            true);


                if (previousSteps == null) {
                    previousSteps = new PreviousStepInformation[0];
                }

                QuickAddDataNodeModel[] newNodes = previousSteps.Select(step => {
                    var node = new QuickAddDataNodeModel(flowSessionId,
                                                            flowStepId,
                                                            string.IsNullOrWhiteSpace(step.OutboundPath) ? outboundPath : step.OutboundPath,
                                                            new[] { step.StepId },
                                                            step.StepName,
                                                            QuickAddDataNodeType.FromSteps,
                                                            null );

                    return node;
                }).ToArray();

                var currentNodes = (nodes ?? new ISilverNodeModel[0]).OfType<QuickAddDataNodeModel>().ToArray();

                // Steps match on their step id, the first path element. A changed step name
                // updates the existing node's label in place, and new steps are appended and
                // announced with NodeAdded.
                foreach (Difference<QuickAddDataNodeModel> diff in ArrayUtilities.GetDifferences(
                    currentNodes,
                    newNodes,
                    (a, b) =>  a.Model.dataPath[0] == b.Model.dataPath[0],
                    (a, b) => a.Label != b.Label)) {
                    if (diff.Type == DecisionsFramework.Utilities.DifferenceType.Addition) {
                        // Added node
                        var newArray = new List<ISilverNodeModel>(nodes ?? new ISilverNodeModel[0]);
                        newArray.Add(diff.Second);
                        nodes = newArray.ToArray();

                        NodeAdded?.Invoke(this, new SilverTreeModelEventArgs(nodes[nodes.Length - 1], nodes.Length - 1));
                    }
                    else if (diff.Type == DecisionsFramework.Utilities.DifferenceType.Difference) {
                        // Item changed
                        diff.First.UpdateLabel(diff.Second.Label);
                    }
                }
            }
        }
        #endregion
    }
}
