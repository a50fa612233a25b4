/*
 * Supplies the child nodes for one level of a data tree in a for-each step default editor, loading
 * them from the flow edit service on a background thread. When the given data has no readable
 * sub-elements, the constructor marks the model as initialized at once, so Initialize starts no
 * load. Otherwise Initialize runs LoadNodes once. LoadNodes fetches the step's variable
 * descriptions, either at the root or below the dotted path, and wraps each in a node whose path
 * extends this one. It then raises Initialized or InitializeError through the dispatcher.
 */
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Designers.Flows.Editors
{
    public sealed class ForEachDefaultEditorModelTree : ISilverTreeAsyncModel
    {
        private readonly string[] path;
        private readonly string flowSessionId;
        private readonly string flowStepId;

        /// <summary>
        /// Null means no load has started, false means a load is running, and true means the nodes
        /// are ready or there was nothing to load.
        /// </summary>
        private bool? initialized = default(bool?);
        private ISilverNodeModel[] nodes = null;

        public ForEachDefaultEditorModelTree(string flowSessionId, string flowStepId, string[] path, DecisionsFramework.Design.Flow.Mapping.DataDescription data)
        {
            this.path = path;
            this.flowSessionId = flowSessionId;
            this.flowStepId = flowStepId;

            // A leaf element has nothing to expand, so it counts as initialized and keeps an empty
            // Nodes array without calling the service.
            if (data != null && !data.HasReadableSubElements)
                initialized = true;
        }

        public void Initialize()
        {
            // A running load (false) or a finished one (true) both return here, so Initialize
            // starts at most one background load per instance.
            if (initialized != default(bool?))
                return;

            initialized = false;
            SilverDispatcher.StartSafeThread(LoadNodes);
        }

        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;
        public bool IsInitialized { get { return initialized == true; } }
        /// <summary>
        /// Until loading finishes, and for a leaf, this returns a new empty array rather than null.
        /// </summary>
        public ISilverNodeModel[] Nodes { get { return nodes ?? new ISilverNodeModel[0]; } }

        private void LoadNodes()
        {
            try
            {
                var flowService = new DecisionsFramework.Design.Flow.FlowEditServiceClient();
                DecisionsFramework.Design.Flow.Mapping.DataDescription[] dataDescriptions = null;
                // A null or empty path means the root level. Otherwise the parts are joined with
                // dots, so {"Order","Lines"} becomes "Order.Lines".
                if (path == null || path.Length == 0)
                    dataDescriptions = flowService.GetDataDescriptionsForStep(SilverServices.Context, flowSessionId, flowStepId, DataDescriptionType.Variable);
                else
                    dataDescriptions = flowService.GetSubDataDescriptionsForStep(SilverServices.Context, flowSessionId, flowStepId, string.Join(".", path), DataDescriptionType.Variable);

                List<ISilverNodeModel> list = new List<ISilverNodeModel>();

                foreach (var desc in dataDescriptions ?? new DecisionsFramework.Design.Flow.Mapping.DataDescription[0])
                    list.Add(new ForEachDefaultEditorModelNode(flowSessionId, flowStepId, (path ?? new string[0]).Concat(new string[] { desc.Name }).ToArray(), desc));

                nodes = list.ToArray();
                initialized = true;

                // Each event is raised only when a handler is attached, and is sent through
                // SilverDispatcher rather than raised on the loading thread.
                if (Initialized != null)
                    SilverDispatcher.Send(t => t.Initialized(t, EventArgs.Empty), this);
            }
            catch (Exception ex)
            {
                if (InitializeError != null)
                    SilverDispatcher.Send<ForEachDefaultEditorModelTree, Exception>((t, x) => t.InitializeError(t, new SilverTreeAsyncModelErrorArgs(x)), this, ex);
            }
        }
    }
}
