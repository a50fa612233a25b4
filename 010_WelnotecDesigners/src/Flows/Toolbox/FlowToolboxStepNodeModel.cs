/*
 * Represents one flow-step toolbox entry as a tree node: it carries the step's
 * FlowStepToolboxInformation, reports and updates its favorite state, and fetches favorite actions
 * from the folder service. When its SilverNode provides a FlowQuickAddFirstPage, it switches into
 * quick-add mode, either at once in SetView or on the node's first Loaded event. In quick-add mode
 * it changes its leaf theme and collects the template's name box and link button in
 * ProcessTemplate. Enter in the name box submits through the quick-add page, a button click sets
 * up the step, and OverrideName reads the typed name back.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Service.StepFactories;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Designers.Flows.QuickAdd;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Designers.Flows.Toolbox
{
    public sealed class FlowToolboxStepNodeModel : SilverNodeModelBase<DummyTreeModel>, ISilverNodeFavoriteModel, IFlowStepInformationNode, ISilverUINodeModel, ISilverNodeModelWithProcessOfTemplate, IFlowStepNameOverrideNode
    {
        public FlowStepToolboxInformation Information { get; private set; }

        /// <summary>
        /// The label is copied unchanged from the information object, which must not be null.
        /// </summary>
        public FlowToolboxStepNodeModel(FlowStepToolboxInformation information) : base(new DummyTreeModel())
        {
            this.Label = information.Label;
            Information = information;
        }

        /// <summary>
        /// In search mode the step path is appended in brackets; for example, label "Concat" with
        /// StepNode {"Data","Text"} gives "Concat [Data.Text]". Outside search mode, or with an
        /// empty path, the label still ends with a trailing space, as in "Concat ".
        /// </summary>
        public FlowToolboxStepNodeModel(FlowStepToolboxInformation information, bool flowSearchMode) : base(new DummyTreeModel())
        {
            string path = (information.StepNode != null && information.StepNode.Length > 0) ? "[" + string.Join(".", information.StepNode) + "]" : string.Empty;
            this.Label = information.Label + " " + (flowSearchMode ? path : string.Empty);
            Information = information;
        }

        #region ISilverNodeModelWithProcessOfTemplate (for FlowQuickAdd)
        /// <summary>
        /// Set only after a SilverNode is found that provides a FlowQuickAddFirstPage, and node
        /// then holds that SilverNode.
        /// </summary>
        private bool isQuickAdd = false;

        /// <summary>
        /// These are lists because ProcessTemplate appends on every call, and nothing here ever
        /// removes an entry.
        /// </summary>
        private List<TextBox> txtStepName = new List<TextBox>();
        private List<ButtonBase> btnAction = new List<ButtonBase>();
        private SilverNode node = null;

        public bool CanBeFavorite
        {
            get { return this.Information.CanBeFavorite; }
        }
        public bool IsFavorite
        {
            get { return this.Information.IsFavorite; }
        }

        public BaseActionType[] GetFavoriteActions()
        {
            // Items with the default item type take their actions from the flow toolbox header,
            // and every other type uses the entity picker header; both calls pass a one-element
            // array holding a default EntityActionType.
            if (this.Information.ItemType == default(FlowStepToolboxItemType))
                return SilverServices.FolderService.GetActionsForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof(ActionsForFlowToolboxHeader).FullName, this.Information.StepId);
            else
                return SilverServices.FolderService.GetActionsForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof(ActionsForEntityPickerHeader).FullName, this.Information.StepId);
        }

        public void UpdateFavoriteStatus(bool isPinned)
        {
            // The shared Information object is changed in place, and the change notification lets
            // bound views redraw the pin state.
            this.Information.IsFavorite = isPinned;
            OnPropertyChanged("IsFavorite");
        }

        public void SetView(UIElement element)
        {
            SilverNode silverNode = element as SilverNode;
            if (silverNode == null)
                return;

            // If the quick-add page is already reachable, the mode switches now; otherwise the
            // check is repeated once, when the node loads.
            FlowQuickAddFirstPage existingQuickAdd = silverNode.GetProvidedStuff<FlowQuickAddFirstPage>();
            if (existingQuickAdd != null)
            {
                node = silverNode;
                isQuickAdd = true;
                // Raising this makes the view read the quick-add theme from LeafStyleThemeKey
                // again.
                this.OnPropertyChanged("LeafStyleThemeKey");
            }
            else
            {
                silverNode.Loaded += OnSilverNodeLoaded;
            }
        }

        private void OnSilverNodeLoaded(object sender, RoutedEventArgs e)
        {
            var silverNode = sender as SilverNode;
            if (silverNode == null) return;

            // Unsubscribing first makes this handler run at most once for each node.
            silverNode.Loaded -= OnSilverNodeLoaded;
            FlowQuickAddFirstPage existingQuickAdd = silverNode.GetProvidedStuff<FlowQuickAddFirstPage>();
            if (existingQuickAdd != null)
            {
                node = silverNode;
                isQuickAdd = true;
                this.OnPropertyChanged("LeafStyleThemeKey");
                // Only this Loaded path listens for selection, so text prefill on select does not
                // happen when SetView found the page at once.
                silverNode.PropertyChanged += OnNodePropertyChanged;
            }
        }

        private void OnNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Selected" && this.txtStepName != null)
            {
                var sn = sender as SilverNode;
                if (sn != null && sn.Selected)
                {
                    foreach (var item in this.txtStepName)
                    {
                        // Selecting the node replaces any typed text with the label and selects
                        // it, so that typing overwrites it.
                        item.Text = this.Label; // Default value
                        item.SelectAll();
                        item.Focus();
                    }
                }
            }
        }

        public override string LeafStyleThemeKey
        {
            get
            {
                return this.isQuickAdd ? "FlatFlowQuickAddTreeLeafNode" : base.LeafStyleThemeKey;
            }
        }

        string[] ISilverNodeModelWithProcessOfTemplate.TemplateChildren
        {
            get
            {
                // ProcessTemplate reads both names straight from the dictionary indexer, so the
                // dictionary must contain each key.
                return new string[] { "QuickAddNodeName", "QuickAddLink" };
            }
        }

        void ISilverNodeModelWithProcessOfTemplate.ProcessTemplate(IDictionary<string, DependencyObject> templateChildren)
        {
            var txt = templateChildren["QuickAddNodeName"] as TextBox;
            if (txt != null)
            {
                this.txtStepName.Add(txt);
                txt.KeyUp += OnStepNameKeyUp;
            }

            var btn = templateChildren["QuickAddLink"] as ButtonBase;
            if (btn != null)
            {
                this.btnAction.Add(btn);
                // With Release mode, Click fires when the button is released, not when it is
                // pressed.
                btn.ClickMode = ClickMode.Release;
                btn.Click += OnActionButtonClick;
            }
        }

        private void OnStepNameKeyUp(object sender, KeyEventArgs e)
        {
            // Keys are ignored until quick-add mode and its node are set, and only Enter goes on
            // to submit.
            if (this.node == null || !this.isQuickAdd) return;
            if (e.Key != Key.Enter) return;

            var qadd = this.node.GetProvidedStuff<FlowQuickAddFirstPage>();
            if (qadd != null)
            {
                qadd.Submit("Add Default", sender as UIElement);
            }
        }

        private void OnActionButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.node == null || !this.isQuickAdd) return;

            var qadd = this.node.GetProvidedStuff<FlowQuickAddFirstPage>();
            if (qadd != null)
            {
                qadd.SetupStep(sender as UIElement);
            }
        }

        /// <summary>
        /// Returns the text of the first collected box whose provided SilverNode is this model's
        /// node, or an empty string when no box matches.
        /// </summary>
        public string OverrideName
        {
            get
            {
                TextBox modified = null;
                foreach (var txt in this.txtStepName)
                {
                    if (txt.GetProvidedStuff<SilverNode>() == this.node)
                    {
                        modified = txt;
                        break;
                    }
                }

                return modified != null ? modified.Text : string.Empty;
            }
        }
        #endregion
    }
}
