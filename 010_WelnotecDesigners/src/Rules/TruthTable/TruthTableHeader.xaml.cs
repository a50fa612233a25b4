/*
 * Header cell for one truth-table column, or the fixed "Result" header when built with a null
 * rule. Clicking the left label opens a VariableTokenEditor popup to choose an anchor data path.
 * Clicking the right label opens a tree of rule verbs to choose a step. Both popups are shown
 * through a TruthTableContainer found by GetProvidedStuff. When a popup closes with a choice, the
 * change is sent to RuleEditServiceClient for this column's step in every row, and
 * ClientEventsHandler.GetNow is called after the service call. The labels are rebuilt whenever the
 * rule raises PropertyChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;

using NorbeTix.UI;
using Welnotec.Designers.Rules.Models;
using Welnotec.Designers.Rules.Containers;
using DecisionsFramework.Design.Flow.Service;
using Welnotec.Designers.Rules.Editors;
using DecisionsFramework.SL;
using NorbeTix.UI.Providers;

namespace Welnotec.Designers.Rules.TruthTable
{
    public partial class TruthTableHeader : ContentControl, IEditableRuleStep, INotifyPropertyChanged
    {

        public TruthTableRule Rule { get; private set; }

        public TruthTableHeader(TruthTableRule rule)
        {

            Rule = rule;


            InitializeComponent();

            // With no rule, the header is the result column; it has no separator, no click
            // handlers and no delete button.
            if (Rule == null)
                separator.Visibility = Visibility.Collapsed;

            if (Rule != null)
            {
                // Every property change on the rule refreshes both labels, whatever property
                // changed.
                Rule.PropertyChanged += (s, a) => UpdateLabels();
                lblLeft.Click += OnLeftLabelClick;
                lblRight.Click += OnRightLabelClick;
            }

            UpdateLabels();
        }


        private void OnRightLabelClick(RuleBuilderItemText source)
        {
            // Handlers act only for their own label and only when a rule exists.
            if (lblRight != source || Rule == null) return;

            var provider = this.GetProvidedStuff<TruthTableContainer>();
            if (provider != null)
            {
                var tree = new NorbeTix.UI.Controls.Timber.SilverTree();
                // The tree's root model is built from the rule's session id and the id of the
                // rule's first step.
                tree.RootModelNode = new RuleVerbNodeModel(Rule.Model.RuleSessionId,
                    Rule.FirstStep.Id);

                provider.ShowPopup(tree, source, OnRightLabelPopupClosed, false);
            }
        }

        private void OnRightLabelPopupClosed(UIElement view, bool ignoreClicked)
        {
            var tree = view as NorbeTix.UI.Controls.Timber.SilverTree;
            if (tree == null) return;
            // Only a selected leaf node carries toolbox info, so closing without a selection or on
            // a non-leaf node changes nothing.
            var node = tree.SelectedNode == null ? null : 
                tree.SelectedNode.NodeData as RuleVerbLeafNodeModel;

            if (node != null)
            {
                UpdateStep(node.ToolboxInfo.StepNode, node.ToolboxInfo.StepId);
            }
        }

        private void OnLeftLabelClick(RuleBuilderItemText source)
        {
            if (lblLeft != source || Rule == null) return;
            
            var provider = this.GetProvidedStuff<TruthTableContainer>();
            if (provider != null)
            {
                var editor = new VariableTokenEditor(Rule.Model.RuleSessionId, true);
                provider.ShowPopup(editor, source, OnLeftLabelPopupClosed, false);
            }
        }

        private void OnLeftLabelPopupClosed(UIElement view, bool ignoreClicked)
        {
            var editor = view as VariableTokenEditor;
            if (editor == null) return;

            // A blank or whitespace path counts as no choice, so nothing is sent.
            if (string.IsNullOrWhiteSpace(editor.SelectedDataPath)) return;
            UpdateDataPath(editor.SelectedDataPath);
        }

        private void UpdateDataPath(string path)
        {
            // When called on the UI thread, the method restarts itself with the same argument
            // through SilverDispatcher.StartSafeThread. The service call runs only in the else
            // branch, off the UI thread.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
                SilverDispatcher.StartSafeThread<string>(UpdateDataPath, path);
            else
            {
                var client = new RuleEditServiceClient();
                // Collects the id of the step at Rule.ColumnIndex in each row, in row order. Each
                // row must have more RuleStepModel children than ColumnIndex, or the indexing
                // throws.
                var rows = Rule.Model.Rows.Select(r =>
                {
                    var cols = r.Children.OfType<RuleStepModel>().ToArray();
                    var step = cols[Rule.ColumnIndex];
                    return step.Id;
                }).ToArray();

                // Sets the same anchor data path on this column's step in all collected rows with
                // a single call.
                client.SetTruthTableAnchorData(NorbeTix.UI.SilverServices.Context,
                    Rule.Model.RuleSessionId, rows, path);
                    
                NorbeTix.UI.Core.ClientEventsHandler.GetNow();
            }
        }

        private void UpdateStep(string[] nodePath, string stepId)
        {
            // Uses the same UI-thread hand-off as UpdateDataPath, passing both arguments through.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
                SilverDispatcher.StartSafeThread<string[], string>(UpdateStep, nodePath, stepId);
            else
            {
                var client = new RuleEditServiceClient();
                var rows = Rule.Model.Rows.Select(r =>
                {
                    var cols = r.Children.OfType<RuleStepModel>().ToArray();
                    var step = cols[Rule.ColumnIndex];
                    return step.Id;
                }).ToArray();

                client.SetTruthTableStep(NorbeTix.UI.SilverServices.Context,
                    Rule.Model.RuleSessionId, rows, nodePath, stepId);

                NorbeTix.UI.Core.ClientEventsHandler.GetNow();
            }
        }

        private void UpdateLabels()
        {
            if (Rule != null)
            {
                string left = Rule.LeftLabel;
                string right = Rule.RightLabel;

                // Empty labels show a prompt so the clickable area stays visible before anything
                // is chosen.
                lblLeft.Text = string.IsNullOrWhiteSpace(left) ? "[select anchor]" : left;
                lblRight.Text = string.IsNullOrWhiteSpace(right) ? "[select verb]" : right;
            }
            else
            {
                lblLeft.Text = "Result";
                lblRight.Visibility = Visibility.Collapsed;
                // In result mode the left label stops taking hits and gets a fixed margin, because
                // it has no popup to open.
                lblLeft.Margin = new Thickness(7, 4, 7, 4);
                lblLeft.IsHitTestVisible = false;
            }
        }

        private void OnLayoutRootMouseEnter(object sender, MouseEventArgs e)
        {
            // The delete button appears only for a real rule column, so a null Rule is never
            // reached through it.
            if (Rule != null)
                btnDelete.Visibility = Visibility.Visible;
        }

        private void OnLayoutRootMouseLeave(object sender, MouseEventArgs e)
        {
            btnDelete.Visibility = Visibility.Collapsed;
        }

        private void OnDeleteButtonClick(object sender, RoutedEventArgs e)
        {
            this.Rule.Delete();
        }


        /// <summary>
        /// The IEditableRuleStep header and editable-item members throw NotSupportedException
        /// instead of returning a value; Commands returns an empty array.
        /// </summary>
        public UIElement CreateHeaderView()
        {
            throw new NotSupportedException();
        }

        public void DisposeHeaderView(UIElement view)
        {
            throw new NotSupportedException();
        }

        public IEditableRuleItem EditableItem
        {
            get { throw new NotSupportedException(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public EditableRuleItemCommand[] Commands
        {
            get { return new EditableRuleItemCommand[] { }; }
        }
    }


    /// <summary>
    /// The left and right header items return null for their target and editor, and DisposeEditor
    /// does nothing.
    /// </summary>
    public sealed class TruthTableHeaderLeftItem : IEditableRuleItem
    {
        public System.Windows.UIElement StickToTarget
        {
            get { return null; }
        }

        public System.Windows.UIElement CreateEditor()
        {
            return null;
        }

        public void DisposeEditor(System.Windows.UIElement editor)
        {

        }
    }

    public sealed class TruthTableHeadeRightItem : IEditableRuleItem
    {

        public System.Windows.UIElement StickToTarget
        {
            get { return null; }
        }

        public System.Windows.UIElement CreateEditor()
        {
            return null;
        }

        public void DisposeEditor(System.Windows.UIElement editor)
        {

        }
    }

}
