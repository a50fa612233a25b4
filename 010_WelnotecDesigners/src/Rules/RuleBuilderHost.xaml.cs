/*
 * Hosts the rule editor for one rule session. Initialize builds a model tree from the server's
 * display data and shows it either as a truth table or as text and diagram views. It keeps the "no
 * conditions" labels in step with the tree. The two root buttons send add-group requests to the
 * edit service on a background thread, using the session id saved by Initialize, so Initialize
 * must run before they are used.
 */
namespace Welnotec.Designers.Rules
{
    using DecisionsFramework.Design.Flow.Service;
    using DecisionsFramework.SL;
    using Welnotec.Designers.Rules.Models;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Welnotec.Designers.Common.Mapping;
    using NorbeTix.UI;
    using NorbeTix.UI.Contexts;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Core;
    using Welnotec.Designers.Rules.Containers;
    using Welnotec.Designers.Rules.TruthTable;
    
    public partial class RuleBuilderHost : System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// Set by Initialize; ExecuteServerAction refuses to call the service while this is null or
        /// blank.
        /// </summary>
        private string ruleSessionId;

        /// <summary>
        /// Model tree shared by whichever views Initialize sets up; its add, remove and load events
        /// drive the label updates.
        /// </summary>
        internal AllGroupModel Root { get; private set; }

        public RuleBuilderHost()
        {
            this.InitializeComponent();
        }

        internal void Initialize(ISilverContext context, string ruleSessionId, bool isTruthTable, RuleStepDisplayData[] displayData)
        {
            // Initialize touches controls, so a call from another thread is resent to the UI
            // thread with the same arguments, and this call returns at once.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(this.Initialize, context, ruleSessionId, isTruthTable, displayData);
                return;
            }

            this.ruleSessionId = ruleSessionId;

            this.Root = RuleModelHelper.ConvertToModel(displayData, ruleSessionId, false, context);
            this.Root.ItemAdded += OnRootItemAdded;
            this.Root.ItemRemoved += OnRootItemRemoved;
            this.Root.ItemsLoaded += OnRootItemsLoaded;

            // Called once here because the subscribed events only fire on later changes to the
            // tree.
            this.UpdateNoConditionsLabels();

            // In truth table mode only the truth table tab is shown, the text and graph panels are
            // disabled, and the text and graph views are never initialized.
            if (isTruthTable)
            {
                this.tabTruthTable.Visibility = Visibility.Visible;
                this.tabTruthTable.IsSelected = true;

                this.panelTruthTable.Visibility = Visibility.Visible;
                this.panelTruthTable.Content = new TruthTableContainer(this.Root);

                this.tabText.Visibility = Visibility.Collapsed;
                this.panelText.IsHitTestVisible = this.panelText.IsEnabled = false;
                this.tabDiagram.Visibility = Visibility.Collapsed;
                this.panelGraph.IsHitTestVisible = this.panelGraph.IsEnabled = false;
            }
            else
            {
                // The text and diagram views both get the same Root, so a change to the model
                // shows in both.
                this.textView.Initialize(this.Root);
                this.graphView.Initialize(this.Root);

                this.tabText.IsSelected = true;
            }
        }

        private void OnRootItemsLoaded(IContextMenuItemsLoader loader, ContextMenuItem[] items)
        {
            UpdateNoConditionsLabels();
        }

        private void OnRootItemRemoved(IRuleCollection group, IRuleItem item)
        {
            UpdateNoConditionsLabels();
        }

        private void OnRootItemAdded(IRuleCollection group, IRuleItem item)
        {
            UpdateNoConditionsLabels();
        }

        private void UpdateNoConditionsLabels()
        {            
            // Any descendant that is not an ActionsModel counts as a condition; a tree holding
            // only ActionsModel items gives null, so all three labels become visible.
            var result =  Root.Descendants().Where(a => !(a is ActionsModel)).FirstOrDefault();
            
            if (result != null)
            {
                this.lblDiagramNoConditions.Visibility = Visibility.Collapsed;
                this.lblTextNoConditions.Visibility = Visibility.Collapsed;
                this.lblTruthTableNoConditions.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.lblDiagramNoConditions.Visibility = Visibility.Visible;
                this.lblTextNoConditions.Visibility = Visibility.Visible;
                this.lblTruthTableNoConditions.Visibility = Visibility.Visible;
            }
        }

        private void OnCreateAnyRootButtonClick(object sender, RoutedEventArgs e)
        {
            this.ExecuteServerAction(client => client.AddAnyGroupStep(SilverServices.Context, this.ruleSessionId, null));
        }

        private void OnCreateAllRootButtonClick(object sender, RoutedEventArgs e)
        {
            this.ExecuteServerAction(client => client.AddAllGroupStep(SilverServices.Context, this.ruleSessionId, null));
        }

        private void ExecuteServerAction(Action<RuleEditServiceClient> action)
        {
            // The opposite of Initialize: a call made on the UI thread restarts itself on a new
            // thread so the service call does not block the UI, and the UI-thread call returns at
            // once.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(this.ExecuteServerAction, action);
                return;
            }

            try
            {
                // Thrown inside the try so a missing session is reported through the same error
                // popup as a failed service call.
                if (string.IsNullOrWhiteSpace(this.ruleSessionId))
                    throw new InvalidOperationException("No rule editing session found.");

                // A null action makes no service call and no refresh.
                if (action != null)
                {
                    var client = new RuleEditServiceClient();
                    action(client);

                    ClientEventsHandler.GetNow();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including creating the client, is shown in a popup rather than
                // escaping the background thread.
                SilverErrorPopup.ShowExeption(ex);
            }
        }

        private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }
      
        /// <summary>
        /// Returns the truth table's grid when a container exists and its grid is set, otherwise
        /// the container, and when no container exists (text and diagram mode) the empty panel
        /// itself.
        /// </summary>
        public FrameworkElement TruthTableView
        {
            get
            {
                TruthTableContainer container = this.panelTruthTable.Content as TruthTableContainer;
                if (container != null)
                    return (FrameworkElement)container.grid ?? container;
                else
                    return this.panelTruthTable;
            }
        }

        /// <summary>
        /// Null unless Initialize ran in truth table mode.
        /// </summary>
        public TruthTableContainer TruthTableContainer
        {
            get
            {
                return this.panelTruthTable.Content as TruthTableContainer;
            }
        }
      
        
    }
}
