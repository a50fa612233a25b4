/*
 * Builds a lazily loaded tree of a rule's data for the designer. Each RuleDataNodeModel owns a
 * RuleDataTreeModel for its children, built from the same session id, data path and step id, so
 * opening a node loads only that node's level. The tree model fetches data descriptions from the
 * rule edit service on a background thread and turns each one into a child node with a longer
 * dotted path. When a step id is given, it also marks the step's anchor as selected and the
 * anchor's ancestors as expanded, then raises Initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;

namespace Welnotec.Designers.Rules.Models
{
    public sealed class RuleDataNodeModel : SilverNodeModelBase<RuleDataTreeModel>, ISilverNodeSelectedModel, ISilverNodeExpandedModel
    {
        /// <summary>
        /// Gets the Data Description that this node represents
        /// </summary>
        public DataDescription Data { get; private set; }
        /// <summary>
        /// Gets the Data Path that this node represents
        /// </summary>
        public string DataPath { get; private set; }

        /// <summary>
        /// Root node for the whole rule: it has no data and an empty path, so its child tree asks
        /// the service for the top-level data descriptions.
        /// </summary>
        public RuleDataNodeModel(string ruleSessionId)
            : this(ruleSessionId, null, string.Empty)
        {
        }
        /// <summary>
        /// Root node tied to a step, so its children also get the step's anchor selection and
        /// expansion.
        /// </summary>
        public RuleDataNodeModel(string ruleSessionId, string ruleStepId)
            : this(ruleSessionId, null, string.Empty, ruleStepId)
        {

        }
        public RuleDataNodeModel(string ruleSessionId, DataDescription data, string path)
            : this(ruleSessionId, data, path, null)
        {
        }
        public RuleDataNodeModel(string ruleSessionId, DataDescription data, string path, string ruleStepId)
            : base(new RuleDataTreeModel(ruleSessionId, data, path, ruleStepId))
        {
            this.Data = data;
            this.DataPath = path;
            // The Label stays unset when data is null, as it is for the root nodes built by the
            // two shorter constructors.
            if (data != null)
            {
                // With types shown, a list named Orders of type Order reads "Orders [List of
                // Order]". DisplayName is used instead of Name whenever it is not null.
                if (LocalServicesHelper.DesignerSettingsService.DesignerSettings.ShowTypesInRuleTree)
                    Label = string.Format("{0} [{1}]", data.DisplayName == null ? data.Name : data.DisplayName, data.IsList ? string.Format("List of {0}", data.Type.Name) : data.Type.Name);
                else
                    Label = data.DisplayName == null ? data.Name : data.DisplayName;
            }
        }
        public override bool IsSelectable
        {
            get
            {
                // Data nodes follow the description's DesignerSelectable flag, and only the
                // data-less root falls back to the base rule.
                if (Data != null)
                    return Data.DesignerSelectable;
                else
                    return base.IsSelectable;
            }
        }

        /// <summary>
        /// Gets or sets if this node is the selected node.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets if this node is expanded in the tree.
        /// </summary>
        public bool IsExpanded { get; set; }
    }

    public sealed class RuleDataTreeModel : ISilverTreeAsyncModel
    {
        private string ruleSessionId;
        private string dataPath;
        private string ruleStepId;

        public RuleDataTreeModel(string ruleSessionId, DataDescription data, string path)
            : this(ruleSessionId, data, path, null)
        {
        }

        /// <summary>
        /// Three states: null means loading has not started, false means a load is running or has
        /// failed, and true means Nodes is final.
        /// </summary>
        private bool? initialized = null;
        /// <summary>
        /// Creates a new RuleDataTreeModel given the data sources in the specified rule and starting at the specified data description.
        /// </summary>
        /// <param name="ruleSessionId">The session id of the rule we're working with.</param>
        /// <param name="data">The Data Description to start the tree with.</param>
        /// <param name="path">The full data path leading to the node for the given Data Description, including the initial data object name.</param>
        public RuleDataTreeModel(string ruleSessionId, DataDescription data, string path, string ruleStepId)
        {
            // A blank session id is rejected because every service call in InitializeAsync passes
            // it.
            if (string.IsNullOrWhiteSpace(ruleSessionId))
                throw new ArgumentNullException("ruleSessionId");

            this.Nodes = new ISilverNodeModel[0];
            // A description with no readable sub-elements is a leaf. Marking it initialized makes
            // Initialize a no-op and leaves Nodes empty.
            if (data != null && !data.HasReadableSubElements)
                this.initialized = true;

            this.ruleSessionId = ruleSessionId;
            this.ruleStepId = ruleStepId;
            this.dataPath = path;
        }

        /// <summary>
        /// Gets the child nodes of this tree.
        /// </summary>
        public ISilverNodeModel[] Nodes { get; private set; }

        public void Initialize()
        {
            // Only the first call starts a load. Later calls return at once, including after a
            // failure that left the flag false.
            if (this.initialized.HasValue)
                return;

            this.initialized = false;
            // The service is called off the UI thread, and the results come back through the
            // Initialized or InitializeError event.
            DecisionsFramework.SL.SilverDispatcher.StartThread(InitializeAsync);
        }

        private void InitializeAsync()
        {
            try
            {
                DecisionsFramework.Design.Flow.Service.RuleEditServiceClient service = new DecisionsFramework.Design.Flow.Service.RuleEditServiceClient();
                string anchorPath = string.Empty;
                string anchorName = string.Empty;
                DataDescription[] allData;

                // There are four service calls: top-level or sub-level data, each with or without
                // a step. Only the step variants return an anchor.
                if (ruleStepId == null)
                {
                    if (string.IsNullOrWhiteSpace(this.dataPath))
                        allData = service.GetDataDescriptions(NorbeTix.UI.SilverServices.Context, this.ruleSessionId);
                    else
                        allData = service.GetSubDataDescriptions(NorbeTix.UI.SilverServices.Context, this.ruleSessionId, this.dataPath);
                }
                else
                {
                    DecisionsFramework.Design.Flow.Service.Edit.DataDescriptionsAndAnchor dataAndAnchor;
                    if (string.IsNullOrWhiteSpace(this.dataPath))
                        dataAndAnchor = service.GetDataDescriptionsAndAnchor(NorbeTix.UI.SilverServices.Context, this.ruleSessionId, ruleStepId);
                    else
                        dataAndAnchor = service.GetSubDataDescriptionsAndAnchor(NorbeTix.UI.SilverServices.Context, this.ruleSessionId, this.dataPath, ruleStepId);
                    allData = dataAndAnchor.Variables;
                    // The anchor path is split at its last dot. "Order.Customer.Name" gives
                    // anchorPath "Order.Customer" and anchorName "Name", while "Order" gives only
                    // anchorName "Order".
                    if (!string.IsNullOrEmpty(dataAndAnchor.AnchorDataPath))
                    {
                        int indexOfLastSeparator = dataAndAnchor.AnchorDataPath.LastIndexOf('.');
                        if (indexOfLastSeparator == -1)
                            anchorName = dataAndAnchor.AnchorDataPath;
                        else
                        {
                            if (indexOfLastSeparator > 0)
                                anchorPath = dataAndAnchor.AnchorDataPath.Substring(0, indexOfLastSeparator);
                            if (indexOfLastSeparator + 1 < dataAndAnchor.AnchorDataPath.Length)
                                anchorName = dataAndAnchor.AnchorDataPath.Substring(indexOfLastSeparator + 1);
                        }
                    }
                }

                // Sub-levels are ordered by SortIndex and then by Name. The top level keeps the
                // order the service returned.
                if (!string.IsNullOrEmpty(dataPath))
                {
                    Array.Sort(allData, (x, y) => (x.SortIndex == y.SortIndex) ? string.Compare(x.Name, y.Name) : x.SortIndex.CompareTo(y.SortIndex));
                }

                List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();

                foreach (DataDescription d in allData)
                {
                    if (d == null)
                        continue;

                    // The child's path extends this level's path, so "Order" plus "Customer" gives
                    // "Order.Customer", and that child later loads its own level with that path.
                    RuleDataNodeModel node = new RuleDataNodeModel(this.ruleSessionId, d, string.IsNullOrWhiteSpace(this.dataPath) ? d.Name : string.Format("{0}.{1}", this.dataPath, d.Name), ruleStepId);
                    nodes.Add(node);

                    // Take the anchor "Order.Customer.Name". At the root, "Order" is expanded
                    // because anchorPath starts with "Order.". Under "Order", "Customer" is
                    // expanded because its full path equals anchorPath. Under "Order.Customer",
                    // "Name" is selected. Without a step, both anchor strings stay empty, so
                    // nothing is selected or expanded.
                    if (anchorPath == dataPath && anchorName == d.Name)
                    {
                        node.IsSelected = true;
                    }
                    else
                    {
                        string fullPath = string.IsNullOrEmpty(dataPath) ? d.Name : dataPath + "." + d.Name;
                        if (anchorPath == fullPath || anchorPath.StartsWith(fullPath + "."))
                            node.IsExpanded = true;
                    }
                }

                // Nodes is set before the flag and the event so that handlers see the finished
                // list.
                this.Nodes = nodes.ToArray();
                this.initialized = true;

                if (this.Initialized != null)
                    this.Initialized(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // A failure leaves initialized false and Nodes empty, and it is reported only
                // through this event.
                if (this.InitializeError != null)
                    this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));
            }
        }

        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        /// <summary>
        /// Both not started (null) and loading or failed (false) report false.
        /// </summary>
        public bool IsInitialized { get { return this.initialized ?? false; } }
    }
}
