/*
 * Lets the user pick a merge field in one of two ways: typing into a search box fills a suggestion
 * list, and the drop-down button opens a MergeFieldSelectorDialog tree. Both work over the same
 * DataModelRoot. Both end in UpdateSelection, which stores the field name and title, writes the
 * title into the text box and raises SelectedElementChanged. That write is fenced by the
 * ignoreTextChanged counter so it is not taken as typing. DataModelRoot must be set before the
 * user types or opens the drop-down, since both paths read it.
 */
using C1.Silverlight;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText.Internal;
using NorbeTix.UI.Controls.Timber;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NorbeTix.UI.Tree;
using DecisionsFramework.SL;


namespace Welnotec.Editors.Controls
{
    public partial class MergeFieldSelector : SilverDropDown
    {
        MergeFieldSelectorDialog selectDialog;
        TextBox searchTextBox;
        RootMergeEditorNodeModel dataModelRoot = null;

        /// <summary>
        /// The dialog copies this reference in EnsureModel only while its own copy is null, so a
        /// later replacement does not reach an existing dialog.
        /// </summary>
        public RootMergeEditorNodeModel DataModelRoot { get { return dataModelRoot; } set { dataModelRoot = value; } }


        ToggleButton dropDownButton;
        public MergeFieldSelector()
        {
            InitializeComponent();
        }


        public event EventHandler<MergeFieldSelectedArgs> SelectedElementChanged;

        NorbeTix.UI.Controls.SilverSuggestionBox searchSuggestion;

        /// <summary>
        /// EnsureDialog clears this when the control is narrower than DialogWidth, so the dialog
        /// can use DialogWidth instead.
        /// </summary>
        public bool MakeSameWidth { get { return makeSameWidth; } set { makeSameWidth = value; } }
        double dialogWidth;
        public double DialogWidth { get { return dialogWidth; } set { dialogWidth = value; } }

        string selectedFieldName;
        public string SelectedFieldName { get { return selectedFieldName; } private set { selectedFieldName = value; } }
        string selectedFieldTitle;
        public string SelectedFieldTitle
        {
            get
            {
                // With no title given, the field name serves as the title and is cached, until the
                // next UpdateSelection resets it.
                return selectedFieldTitle ?? (selectedFieldTitle = selectedFieldName);
            }
            private set { selectedFieldTitle = value; }
        }

        NorbeTix.UI.Controls.SuggestionEntity selectedSuggestion = null;

        /// <summary>
        /// Shared commit point for the tree, the suggestion list and outside callers; the event is
        /// raised even when name and title are unchanged.
        /// </summary>
        public void UpdateSelection(string fieldName, string fieldTitle = null)
        {
            SelectedFieldName = fieldName;
            SelectedFieldTitle = fieldTitle;
            UpdateTextBox();
            RaiseSelectionChanged();
        }

        /// <summary>
        /// Placement settings for the base drop-down; MakeSameWidth starts true and may be switched
        /// off when the dialog is first built.
        /// </summary>
        protected override void InitializeContent()
        {
            base.InitializeContent();

            this.offsetLeft = offsetTop = Double.NaN;
            this.offsetRight = 0;
            this.offsetBottom = 1;

            this.verticalAlignment = System.Windows.VerticalAlignment.Top;
            this.horizontalAlignment = System.Windows.HorizontalAlignment.Right;
            this.makeSameWidth = true;
        }

        public bool IsDesignTime { get; set; } = false;

        protected override FrameworkElement ContentElement
        {
            get { return selectDialog; }
        }

        protected override FrameworkElement RootElement
        {
            get
            {
                return this;
            }
        }


        /// <summary>
        /// Count of upcoming TextChanged events to skip because code, not the user, set the text;
        /// UpdateTextBox leaves it at 1.
        /// </summary>
        int ignoreTextChanged = 0;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers come off the previous template's parts before new parts are fetched, so a
            // reapplied template leaves no old button or suggestion box calling in.
            if (this.dropDownButton != null)
                this.dropDownButton.Click -= OnDropDownButtonClick;
            this.dropDownButton = (ToggleButton)GetTemplateChild("PART_DropDownButton");
            if (this.dropDownButton != null)
                this.dropDownButton.Click += OnDropDownButtonClick;


            this.searchTextBox = (TextBox)GetTemplateChild("PART_SearchTextBox");
            if (this.searchTextBox != null)
            {
                UpdateTextBox();
            }

            if (this.searchSuggestion != null)
            {
                searchSuggestion.SelectionAction = null;
                searchSuggestion.Clicked = null;
            }

            this.searchSuggestion = (NorbeTix.UI.Controls.SilverSuggestionBox)GetTemplateChild("SearchSuggestionElement");
            if (this.searchSuggestion != null)
            {
                // Highlighting a suggestion only records it; a click or Enter in the text box
                // commits it.
                searchSuggestion.SelectionAction = (layer, entity) => SuggestionBoxSelectionHandler(entity);
                searchSuggestion.Clicked = SuggestionBoxClicked;
                this.searchSuggestion.AutoClose = true;
                this.searchSuggestion.FilterSuggestions = true;
            }

            EnsureSearchTextBoxEvents();
        }


        /// <summary>
        /// Removing before adding keeps one subscription per handler however often the template is
        /// applied.
        /// </summary>
        void EnsureSearchTextBoxEvents()
        {
            if (this.searchTextBox != null)
            {
                searchTextBox.TextChanged -= OnSearchTextBoxTextChanged;
                searchTextBox.KeyUp -= OnSearchTextBoxKeyUp;

                searchTextBox.TextChanged += OnSearchTextBoxTextChanged;
                searchTextBox.KeyUp += OnSearchTextBoxKeyUp;
            }
        }

        void OnDropDownButtonClick(object sender, RoutedEventArgs e)
        {
            if (!shown)
            {
                OnBeforeShowDialog();

                this.OpenDropDown();
            }
            else
            {
                this.CloseDropDown();
            }
        }

        void OnBeforeShowDialog()
        {

            // Hiding the suggestions keeps the list and the tree from showing together; the dialog
            // is built on first open and later only asked to reselect the current field.
            if (this.searchSuggestion != null)
                this.searchSuggestion.HideSuggestions();

            if (this.selectDialog == null)
            {
                EnsureDialog();
            }
            else
            {
                this.selectDialog.EnsureSelection();
            }
        }

        void EnsureDialog()
        {

            selectDialog = new MergeFieldSelectorDialog(this);
            selectDialog.Style = this.Resources["MergeFieldSelectorDialog"] as Style;

            // Example: control 150 wide and DialogWidth 300 clears MakeSameWidth and gives the
            // dialog width 300; with DialogWidth 0 neither test passes and no width is set.
            if (this.MakeSameWidth && this.ActualWidth < DialogWidth)
            {
                this.MakeSameWidth = false;
            }

            if (!MakeSameWidth && DialogWidth > 0)
                selectDialog.Width = dialogWidth;

            selectDialog.EnsureModel();
        }

        void UpdateTextBox()
        {
            // Setting Text can raise TextChanged; both counters are forced to 1 afterwards so one
            // following event is skipped rather than read as input.
            if (this.searchSuggestion != null)
                this.searchSuggestion.IgnoreTextChanged++;

            this.ignoreTextChanged++;
            if (this.searchTextBox != null)
            {
                this.searchTextBox.Text = SelectedFieldTitle ?? string.Empty;
            }

            if (this.searchSuggestion != null)
                this.searchSuggestion.IgnoreTextChanged = 1;
            this.ignoreTextChanged = 1;
        }

        internal void RaiseSelectionChanged()
        {
            SelectedElementChanged.RaiseEvent(this, new MergeFieldSelectedArgs() { FieldName = this.SelectedFieldName, FieldTitle = this.SelectedFieldTitle });
        }

        void OnSearchTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.ignoreTextChanged > 0)
            {
                ignoreTextChanged--;
                return;
            }

            // Typing closes an open tree and switches to the suggestion list; the dialog is still
            // created so it has its width settings and root model.
            if (this.shown)
                this.CloseDropDown();

            if (this.selectDialog == null)
                this.EnsureDialog();

            // When the root is not loaded yet, results appear only after one of the category
            // models started in OnRootNodeModelInitialized finishes, not when the root does.
            if (!this.DataModelRoot.Model.IsInitialized)
            {
                this.DataModelRoot.Model.Initialized += OnRootNodeModelInitialized;
                this.DataModelRoot.Model.Initialize();
            }
            else
            {
                DisplaySearchResults();
            }
        }

        void OnRootNodeModelInitialized(object sender, EventArgs e)
        {
            this.DataModelRoot.Model.Initialized -= OnRootNodeModelInitialized;
            // Only category children whose DataField is "Data" or "Calculated Fields" and that are
            // not yet initialized get loaded; each one that finishes refreshes the list, so two
            // loads give two refreshes.
            foreach (MergeEditorNodeModel child in this.DataModelRoot.Model.Nodes.OfType<MergeEditorNodeModel>())
            {
                if (child.NodeType == MergeEditorNodeType.Category)
                {
                    if ((child.DataField == "Data") || (child.DataField == "Calculated Fields"))
                    {
                        if (!child.Model.IsInitialized)
                        {
                            child.Model.Initialized += OnRootCategoryNodeModelInitialized;

                            child.Model.Initialize();
                        }
                    }
                }

            }
        }
        void OnRootCategoryNodeModelInitialized(object sender, EventArgs e)
        {
            MergeEditorNodeModel node = sender as MergeEditorNodeModel;
            // Nothing happens when the sender is not a MergeEditorNodeModel; otherwise the handler
            // removes itself so it refreshes at most once.
            if (node != null)
            {
                node.Model.Initialized -= OnRootCategoryNodeModelInitialized;
                DisplaySearchResults();
            }
        }

        void OnSearchTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            // Enter commits the recorded suggestion if there is one and is marked handled either
            // way; Escape is only marked handled.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                if (selectedSuggestion != null)
                {
                    this.UpdateSelection(selectedSuggestion.EntityId, selectedSuggestion.EntityName);
                    searchSuggestion.HideSuggestions();
                }
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
            }
        }

        void SuggestionBoxSelectionHandler(SuggestionEntity entity)
        {
            selectedSuggestion = entity;
        }

        void SuggestionBoxClicked()
        {
            // Relies on SelectionAction having recorded the clicked entity before Clicked fires.
            this.UpdateSelection(selectedSuggestion.EntityId, selectedSuggestion.EntityName);
            searchSuggestion.HideSuggestions();
        }

        void DisplaySearchResults()
        {
            UpdateSearchResults();
            if (!searchSuggestion.AreSuggestionsVisible)
                searchSuggestion.ShowSuggestions();
        }

        void UpdateSearchResults()
        {
            // The list is rebuilt from the whole model on each search: DataField becomes the id
            // later stored as SelectedFieldName and Label the title; FilterSuggestions makes the
            // suggestion box do the filtering.
            IEnumerable<MergeEditorNodeModel> dataFields = this.DataModelRoot.Model.Normalize();
            List<SuggestionEntity> entities = dataFields.Select(element => new NorbeTix.UI.Controls.SuggestionEntity()
            {
                EntityId = element.DataField,
                EntityName = element.Label
            })
            .ToList();
            searchSuggestion.DataItems = new ObservableCollection<SuggestionEntity>(entities);
        }
    }
}
