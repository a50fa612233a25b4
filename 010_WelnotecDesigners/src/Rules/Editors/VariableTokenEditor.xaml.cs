/*
 * Lets the user pick a data path in a rule session. The user can browse a tree rooted at a
 * RuleDataNodeModel, or search, which swaps the tree for a list of VariableSearchResult items. A
 * second tab holds a property grid for converter mode; its context is built once by a
 * RuleStepAnchorContextBuilder, and radio buttons mirror the selected tab. SelectedDataPath reads
 * from whichever of tree or list is visible. SelectedPathChanged is raised with that path whenever
 * a selection yields a non-empty one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Editors
{
    public partial class VariableTokenEditor : ContentControl
    {
        private string ruleSessionId;
        private string ruleStepId = null;
        /// <summary>
        /// Backing delegate for SelectedPathChanged; it stays null while nobody listens.
        /// </summary>
        private Action<VariableTokenEditor, string> selectedPathChange = null;

        public VariableTokenEditor(string ruleSessionId, string ruleStepId, bool isConverter, bool isInTruthTable = false)
        {
            if (string.IsNullOrWhiteSpace(ruleSessionId)) throw new ArgumentNullException("ruleSessionId");
            this.InitializeComponent();
            this.ruleSessionId = ruleSessionId;
            this.ruleStepId = ruleStepId;
            this.tree.RootModelNode = new RuleDataNodeModel(this.ruleSessionId, ruleStepId);
            // Converter mode starts on the property grid tab instead of the selection tab.
            if (isConverter) this.pgridTab.IsSelected = true;
            
            if(isInTruthTable) this.toolbar.Visibility = Visibility.Collapsed;
        }

        public VariableTokenEditor(string ruleSessionId, bool isInTruthTable = false) : this(ruleSessionId, null, false, isInTruthTable)
        {
            // Without a step id there is no anchor context to build, so the property grid tab is
            // disabled.
            this.pgridTab.IsEnabled = false;
        }

        public string SelectedDataPath
        {
            get
            {
                // The tree is visible unless a search is showing its results in the list.
                if (this.tree.Visibility == Visibility.Visible)
                {
                    var rdnm = this.tree.SelectedNode == null ? null : this.tree.SelectedNode.NodeData as RuleDataNodeModel;
                    if (rdnm == null) return string.Empty;
                    return rdnm.DataPath;
                }
                else
                {
                    var vsr = this.list.SelectedItem as VariableSearchResult;
                    if (vsr == null) return string.Empty;
                    return vsr.Path;
                }
            }
        }

        private void OnSearchButtonClick(object sender, SilverSearchBox.SearchEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.SearchText))
            {
                this.tree.Visibility = Visibility.Visible;
                this.list.Visibility = Visibility.Collapsed;
                this.list.ItemsSource = null;
            }
            else
            {
                // Old results are cleared before the search starts, because the new ones arrive
                // later from a background thread.
                this.list.ItemsSource = null;
                this.list.Visibility = Visibility.Visible;
                this.tree.Visibility = Visibility.Collapsed;
                PerformSearch(e.SearchText);
            }
        }

        private void PerformSearch(string criteria)
        {
            // The service call below returns only when it is done, so on the UI thread the method
            // restarts itself on another thread with the same criteria.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(PerformSearch, criteria);
                return;
            }

            RuleEditServiceClient cli = new RuleEditServiceClient();
            var found = cli.SearchDataDescriptions(SilverServices.Context, ruleSessionId, criteria);
            // Each pair's Name is used as the parent path and its DataDescription as the candidate
            // variable. Pairs whose variable name doesn't match give null and are dropped, and a
            // null reply gives an empty array.
            var ret = ((found ?? new DataPair[0]).Where(d => d.OutputValue is DataDescription)
                        .Select(d => VariableSearchResult.Build(d.Name, d.OutputValue as DataDescription, criteria))
                        .Where(r => r != null)
                        .OrderBy(r => r.ToString()))
                        .ToArray();

            // The results are handed back to the UI thread to fill the list.
            SilverDispatcher.Send(x =>
            {
                this.list.ItemsSource = x;
            }, ret);
        }

        private void OnSelectedTabChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.selectTab != null && this.rbSelect != null && this.pgridTab != null && this.rbConvert != null && this.pgrid != null)
            {
                // Checks the radio button that matches the selected tab when it isn't already
                // checked.
                if (this.selectTab.IsSelected && (!this.rbSelect.IsChecked.GetValueOrDefault() || !this.rbSelect.IsChecked.HasValue))
                {
                    this.rbSelect.IsChecked = true;
                }
                else if (this.pgridTab.IsSelected && (!this.rbConvert.IsChecked.GetValueOrDefault() || !this.rbConvert.IsChecked.HasValue))
                {
                    this.rbConvert.IsChecked = true;
                }

                if (this.pgridTab.IsSelected && this.pgridTab.Tag == null) // only load the context once
                {
                    // The marker value itself is never read; any non-null Tag is enough to stop a
                    // second builder from being set.
                    this.pgridTab.Tag = "SELECTED";
                    this.pgrid.SetContextBuilder(new RuleStepAnchorContextBuilder(this.ruleSessionId, ruleStepId));
                }
            }
        }

        public bool IsInConverterMode { get { return pgridTab != null && pgridTab.IsSelected; } }
        public bool IsInSelectPathMode { get { return IsInConverterMode == false; } }
        /// <summary>
        /// Custom accessors forward subscriptions to the private delegate.
        /// </summary>
        public event Action<VariableTokenEditor, string> SelectedPathChanged
        {
            add { selectedPathChange += value; }
            remove { selectedPathChange -= value; }
        }

        private void OnSelectedTreeNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            if (this.selectedPathChange != null)
            {
                string call = SelectedDataPath;
                // Selections that give an empty path, such as a tree node without a
                // RuleDataNodeModel or a cleared list, raise nothing.
                if (!string.IsNullOrWhiteSpace(call)) this.selectedPathChange(this, SelectedDataPath);
            }
        }

        private void OnSelectedListItemChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.selectedPathChange != null)
            {
                string call = SelectedDataPath;
                if (!string.IsNullOrWhiteSpace(call)) this.selectedPathChange(this, SelectedDataPath);
            }
        }

        private void OnRadioButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.selectTab == null || this.rbSelect == null || 
                this.pgridTab == null || this.rbConvert == null || 
                this.pgrid == null) return;

            // A checked radio button selects its matching tab, but only when that tab isn't
            // already the selected one.
            if (!this.selectTab.IsSelected && this.rbSelect.IsChecked.GetValueOrDefault() && this.rbSelect.IsChecked.HasValue)
                this.LayoutRoot.SelectedItem = this.selectTab;
            else if (!this.pgridTab.IsSelected && this.rbConvert.IsChecked.GetValueOrDefault() && this.rbConvert.IsChecked.HasValue)
                this.LayoutRoot.SelectedItem = this.pgridTab;
        }
    }
}
