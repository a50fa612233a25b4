/*
 * Lets the user pick a rule step either by browsing a tree or by typing a search, then raises
 * ToolboxItemSelected with that step's toolbox information. The tree is rooted on a model built
 * from the session and step ids. The search box switches between the tree and a result list. A
 * non-empty search runs on a worker thread against the rule edit service and posts its results
 * back to the list on the UI thread. The tree's and the list's selection handlers both end in the
 * same event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using DecisionsFramework.Design.Flow;

using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Timber;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.SL;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Rules.Editors
{
    #region class VerbTokenEditor ////////////////////////////////////////////////////
    
    public partial class VerbTokenEditor : ContentControl
    {
        #region class data

        private string ruleSessionId;

        private string ruleStepId;

        #endregion

        #region ctor

        public VerbTokenEditor(string ruleSessionId, string ruleStepId)
        {
            // Both ids are checked before InitializeComponent, so the tree model and every later
            // search always receive them. Null, empty or whitespace-only values throw.
            if(string.IsNullOrWhiteSpace(ruleSessionId))
                throw new ArgumentNullException("ruleSessionId");
            this.ruleSessionId = ruleSessionId;

            if(string.IsNullOrWhiteSpace(ruleStepId))
                throw new ArgumentNullException("ruleStepId");
            this.ruleStepId = ruleStepId;

            this.InitializeComponent();

            // The tree and the list are created by InitializeComponent, so they can only be wired
            // after that call.
            tree.RootModelNode = new Models.RuleVerbNodeModel(this.ruleSessionId, this.ruleStepId);
            tree.SelectedNodeChanged += OnTreeSelectedNodeChanged;

            this.list.SelectionChanged += OnListSelectionChanged;
        }

        #endregion

        #region event handlers

        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only newly added items are examined. The first search result that carries toolbox
            // info wins, and results without it are skipped.
            var firstResult = e
                .AddedItems
                .OfType<VerbSearchResult>()
                .FirstOrDefault(r => r.ToolboxInfo != null);
            if(firstResult != null)
                this.OnToolboxItemSelected(firstResult.ToolboxInfo);
        }

        private void OnTreeSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            // Only leaf nodes carry a step. Selecting any other node, or a leaf whose ToolboxInfo
            // is null, raises nothing.
            if(args.NodeModel is Models.RuleVerbLeafNodeModel)
            {
                var node = (Models.RuleVerbLeafNodeModel)args.NodeModel;
                var toolboxInfo = node.ToolboxInfo;
                if(toolboxInfo != null)
                    this.OnToolboxItemSelected(toolboxInfo);
            }
        }

        public event Action<FlowStepToolboxInformation> ToolboxItemSelected;
        private void OnToolboxItemSelected(FlowStepToolboxInformation item)
        {
            // The delegate is copied to a local first, so a handler that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            var toolboxEvent = this.ToolboxItemSelected;
            if(toolboxEvent != null)
                toolboxEvent(item);
        }

        private void OnSearchButtonClick(object sender, SilverSearchBox.SearchEventArgs e)
        {
            // Empty or whitespace text brings the tree back and drops the previous results.
            if(string.IsNullOrWhiteSpace(e.SearchText) == true)
            {
                // search criteria is empty - display tree
                tree.Visibility = Visibility.Visible;
                list.Visibility = Visibility.Collapsed;
                list.ItemsSource = null;
            }
            else
            {
                // search criteria is not empty - display list
                list.ItemsSource = null;
                list.Visibility = Visibility.Visible;
                tree.Visibility = Visibility.Collapsed;
                // The old results were cleared just above, so nothing stale is shown while the new
                // search is running.
                this.PerformSearch(e.SearchText);
            }
        }

        private void PerformSearch(string criteria)
        {
            // When called on the UI thread, the method starts itself again on a worker thread so
            // the service call does not block the UI. Only the worker pass performs the search.
            if(SilverDispatcher.IsOnUIThread)
                SilverDispatcher.StartThread(this.PerformSearch, criteria);
            else
            {
                var client = new RuleEditServiceClient();
                // The request asks for at most 100 steps. A null reply becomes an empty array.
                // Each hit is wrapped together with the criteria by VerbSearchResult.Build.
                var items = (client
                    .SearchToolboxStepsInformation(SilverServices.Context, this.ruleSessionId, this.ruleStepId, criteria, 100)
                    ?? new FlowStepToolboxInformation[0])
                    .Select(i => VerbSearchResult.Build(i, criteria))
                    .ToArray();
                // ItemsSource may only be set on the UI thread, so the finished array is handed
                // back through Send.
                SilverDispatcher.Send(x => list.ItemsSource = x, items);
            }
        }

        #endregion
    }

    #endregion /////////////////////////////////////////////////////////////////////
}
