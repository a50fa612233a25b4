/*
 * Provides a drop-down lookup for picking a chart data source, either by browsing a tree in
 * ChartSourceSelectionDialog or by typing into a search box that offers matching subtotals as
 * suggestions. Both paths end in UpdateSelection, which stores the report id and name and raises
 * ChartSourceSelected only when the id, name or series array differs from the last accepted
 * choice. The search text box and the SelectedReportName setter share a skip counter, so text
 * written by code is not treated as a new search. The dialog and its root tree model are built on
 * demand and reused until Reset drops them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;

namespace Welnotec.Components.Page.Charts
{
    public class ChartSourceLookup :
        SilverDropDown
    {
        public static readonly DependencyProperty DialogStyleProperty = DependencyProperty.Register("DialogStyle", typeof (Style), 
            typeof (ChartSourceLookup),new PropertyMetadata((PropertyChangedCallback)null));

        public Style DialogStyle
        {
            get { return (Style) GetValue(DialogStyleProperty); }
            set { SetValue(DialogStyleProperty, value); }
        }

        /// <summary>
        /// Sets the drop-down placement defaults. MakeSameWidth starts true, so DialogWidth has no
        /// effect in EnsureSelectionDialog until MakeSameWidth is set to false.
        /// </summary>
        protected override void InitializeContent()
        {
            base.InitializeContent();
            this.offsetLeft = this.offsetTop = double.NaN;
            this.offsetRight = 0;
            this.offsetBottom = 1;
            this.verticalAlignment = VerticalAlignment.Top;
            this.horizontalAlignment = HorizontalAlignment.Right;
            this.makeSameWidth = true;
        }

        protected override FrameworkElement ContentElement
        {
            get { return this.selectDialog; }
        }

        protected override FrameworkElement RootElement
        {
            get { return this; }
        }

        public event EventHandler<ChartSourceSelectedEventArgs> ChartSourceSelected;

        ChartDataSourceMode mode;
        public ChartDataSourceMode Mode
        {
            get { return this.mode; }
            set { this.mode = value; }
        }

        bool showFavorites;
        public bool ShowFavorites
        {
            get { return this.showFavorites; }
            set { this.showFavorites = value; }
        }

        public string SelectedReportName
        {
            get { return this.selectedReportName; }
            // Writing the text box raises TextChanged, so both skip counters are raised first and
            // OnSearchTextBoxTextChanged consumes that event without starting a search.
            set
            {
                this.selectedReportName = value;

                if (this.searchSuggestion != null)
                    this.searchSuggestion.IgnoreTextChanged++;
                this.ignoreTextChanged++;
                
                if (this.searchTextBox != null)
                {
                    this.searchTextBox.Text = value ?? string.Empty;
                }

                // After the write, both counters are set to exactly 1 instead of being
                // decremented, whatever value they held before.
                if (this.searchSuggestion != null)
                    this.searchSuggestion.IgnoreTextChanged = 1;
                this.ignoreTextChanged = 1;
            }
        }

        public string SelectedReportId
        {
            get { return this.selectedReportId; }
            set { this.selectedReportId = value; }
        }

        public string FolderId
        {
            // Prefers the folder of a PageContext provided to the control. Otherwise it falls back
            // to the designer information of an ISilverContext, and returns null when neither is
            // available or the designer information is missing.
            get
            {
                PageContext context = this.GetProvidedStuff<PageContext>();
                if (context != null)
                    return context.FolderId;

                ISilverContext silverContext = this.GetProvidedStuff<ISilverContext>();
                if (silverContext != null)
                    return silverContext.DesignerInformation != null ? silverContext.DesignerInformation.FolderId : null;

                return null;
            }
        }

        SubCalcFieldDefinition[] series;
        public SubCalcFieldDefinition[] Series
        {
            get { return this.series; }
            set { this.series = value; }
        }

        string defaultFolderId;
        public string DefaultFolderId
        {
            get { return this.defaultFolderId; }
            set { this.defaultFolderId = value; }
        }

        public bool MakeSameWidth
        {
            get { return this.makeSameWidth; }
            set { this.makeSameWidth = value; }
        }

        public double DialogWidth
        {
            get { return this.dialogWidth; }
            set { this.dialogWidth = value; }
        }

        double dialogWidth;
        TextBox searchTextBox;
        ToggleButton dropDownButton;
        SilverSuggestionBox searchSuggestion;
        ChartSourceSelectionDialog selectDialog;

        string selectedReportId;
        string selectedReportName;
        Tuple<string, string, SubCalcFieldDefinition[]> oldSelection;
        SuggestionEntity selectedSuggestion;
        int ignoreTextChanged;

        /// <summary>
        /// Resolves a display name for a SelectedReportId that was set without one. It shows
        /// "Loading..." at once, then looks up the registration on the reporting thread pool and
        /// writes the entity name back through the dispatcher. Any error, cancellation or null
        /// result shows "Unknown" instead. Nothing happens when the id is null or empty.
        /// </summary>
        public void Initialize()
        {
            if ((string.IsNullOrEmpty(this.SelectedReportId)))
                return;

            SilverDispatcher.Send(()=>SelectedReportName = "Loading...");

            ElementRegistration elementRegistration = null;

            NorbeTix.UI.LocalServices.LocalServicesHelper.ReportingThreadPool.RunAsync(
                () => elementRegistration = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, this.SelectedReportId),
                (args) =>
                {
                    String reportName = "Unknown";

                    if (args.Error == null && !args.Cancelled)
                    {
                        if (elementRegistration != null)
                        {
                            reportName = elementRegistration.EntityName;
                        }
                    }

                    SilverDispatcher.Send(() => SelectedReportName = reportName);
                });
        }

        /// <summary>
        /// Each template part is unhooked from the previous template before the new one is fetched,
        /// so re-templating never leaves handlers attached twice. The text box is filled from
        /// SelectedReportName directly, not through the setter.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (this.dropDownButton != null)
                this.dropDownButton.Click -= OnDropDownButtonClick;

            this.dropDownButton = (ToggleButton)this.GetTemplateChild("PART_DropDownButton");

            if (this.dropDownButton != null)
                this.dropDownButton.Click += OnDropDownButtonClick;

            if (this.searchTextBox != null)
            {
                this.searchTextBox.TextChanged -= OnSearchTextBoxTextChanged;
                this.searchTextBox.KeyUp -= OnSearchTextBoxKeyUp;
            } 
            
            this.searchTextBox = (TextBox) this.GetTemplateChild("PART_SearchTextBox");

            if (this.searchTextBox != null)
            {
                this.searchTextBox.Text = this.SelectedReportName ?? string.Empty;

                this.searchTextBox.TextChanged += OnSearchTextBoxTextChanged;
                this.searchTextBox.KeyUp += OnSearchTextBoxKeyUp;
            }

            if (this.searchSuggestion != null)
            {
                this.searchSuggestion.SelectionAction = null;
                this.searchSuggestion.Clicked = null;
            }

            this.searchSuggestion = (SilverSuggestionBox) this.GetTemplateChild("SearchSuggestionElement");

            if (this.searchSuggestion != null)
            {
                this.searchSuggestion.SelectionAction = (layer, entity) => SuggestionBoxSelectionHandler(entity);
                this.searchSuggestion.Clicked = SuggestionBoxClicked;
                this.searchSuggestion.AutoClose = true;
            }

            // The dialog is created eagerly so the text box handler finds it; after Reset the
            // handler creates it again.
            EnsureSelectionDialog();
        }

        /// <summary>
        /// Dropping the dialog means the next open or search builds a new dialog and root model,
        /// reading the owner's folder, mode and favorites settings again. Clearing the name goes
        /// through the setter, so the text box is emptied without starting a search.
        /// </summary>
        public void Reset()
        {
            this.selectDialog = null;
            this.SelectedReportId = this.SelectedReportName = null;
        }

        /// <summary>
        /// Toggles the drop-down. The suggestion list is hidden and the dialog is prepared before
        /// opening, so both are never visible together.
        /// </summary>
        void OnDropDownButtonClick(object sender, RoutedEventArgs e)
        {
            if (!this.shown)
            {
                OnBeforeShowDialog();
                OpenDropDown();
            }
            else
            {
                CloseDropDown();
            }
        }

        void OnBeforeShowDialog()
        {
            if (this.searchSuggestion != null)
                this.searchSuggestion.HideSuggestions();

            EnsureSelectionDialog();
        }

        /// <summary>
        /// On first use, creates the dialog with this control as owner and applies DialogStyle and
        /// an explicit width. On later calls it only re-selects the tree node for the current
        /// report.
        /// </summary>
        void EnsureSelectionDialog()
        {
            if (this.selectDialog == null)
            {
                this.selectDialog = new ChartSourceSelectionDialog()
                {
                    Owner = this
                };
                this.selectDialog.Style = this.DialogStyle;

                if (!this.MakeSameWidth && this.DialogWidth > 0)
                    this.selectDialog.Width = this.dialogWidth;
            }
            else
            {
                this.selectDialog.EnsureSelection();
            }
        }

        /// <summary>
        /// Copies the dialog's last valid tree selection into this control when the drop-down
        /// closes. UpdateSelection ignores the call while the dialog has no complete id, name and
        /// series.
        /// </summary>
        protected override void OnDropDownClosed()
        {
            UpdateSelection(this.selectDialog.SelectedReportId, this.selectDialog.SelectedReportName, this.selectDialog.Series);
            base.OnDropDownClosed();
        }

        /// <summary>
        /// Any null argument leaves the selection unchanged. Series arrays are compared with ==,
        /// which for arrays means the same instance. For example, choosing the same subtotal again
        /// from the same tree passes the same array, so only the text box is restored and no event
        /// is raised. An equal but rebuilt array counts as a new choice.
        /// </summary>
        void UpdateSelection(string id, string name, SubCalcFieldDefinition[] series)
        {
            if (id == null || name == null || series == null)
                return;

            Tuple<string, string, SubCalcFieldDefinition[]> newSelection = new Tuple<string, string, SubCalcFieldDefinition[]>(id, name, series);

            if (this.oldSelection != null)
            {
                if (this.oldSelection.Item1 == newSelection.Item1 &&
                    this.oldSelection.Item2 == newSelection.Item2 &&
                    this.oldSelection.Item3 == newSelection.Item3)
                {
                    this.SelectedReportName = this.oldSelection.Item2;
                    return;
                }
            }

            this.oldSelection = newSelection;

            this.SelectedReportId = id;
            this.SelectedReportName = name;

            if (this.ChartSourceSelected != null)
                this.ChartSourceSelected(this, new ChartSourceSelectedEventArgs()
                {
                    ChartSource = new ChartDataSource
                    {
                        ReportId = id,
                        Series = series
                    }
                });
        }

        /// <summary>
        /// Typed text closes an open drop-down and searches instead. The root tree model is loaded
        /// first when needed, and results are shown from its Initialized event, or at once when it
        /// is already loaded.
        /// </summary>
        void OnSearchTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (ignoreTextChanged > 0)
            {
                this.ignoreTextChanged--;
            }
            else
            {
                if (this.shown)
                    CloseDropDown();

                // Reset drops the dialog, so typing before the drop-down is reopened builds it again.
                if (this.selectDialog == null)
                    EnsureSelectionDialog();
                this.selectDialog.EnsureModel();
                ChartSourceRootNodeModel rootModel =  selectDialog.RootNodeModel;

                if (!rootModel.Model.IsInitialized)
                {
                    rootModel.Model.Initialized += OnRootNodeModelInitialized;
                    rootModel.Model.Initialize();
                }
                else
                {
                    DisplaySearchResults();
                }
            }
        }

        /// <summary>
        /// Unsubscribes before showing results, because the model raises Initialized on every
        /// assignment of IsInitialized.
        /// </summary>
        void OnRootNodeModelInitialized(object sender, EventArgs e)
        {
            this.selectDialog.RootNodeModel.Model.Initialized -= OnRootNodeModelInitialized;
            DisplaySearchResults();
        }

        /// <summary>
        /// Enter accepts the suggestion last highlighted in the suggestion box. Its Tag holds the
        /// series array stored by UpdateSearchResults. Enter with nothing highlighted does nothing.
        /// </summary>
        void OnSearchTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;

                if (this.selectedSuggestion != null)
                {
                    UpdateSelection(this.selectedSuggestion.EntityId, this.selectedSuggestion.EntityName, (SubCalcFieldDefinition[])this.selectedSuggestion.Tag);
                    this.searchSuggestion.HideSuggestions();
                }
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                // The setter writes the stored name back into the text box, which discards the
                // typed text.
                this.SelectedReportName = this.SelectedReportName; // Reset to previous selection
            }
        }

        void SuggestionBoxSelectionHandler(SuggestionEntity entity)
        {
            this.selectedSuggestion = entity;
        }

        /// <summary>
        /// A click accepts the suggestion recorded by SuggestionBoxSelectionHandler, just like
        /// pressing Enter does.
        /// </summary>
        void SuggestionBoxClicked()
        {
            UpdateSelection(this.selectedSuggestion.EntityId, this.selectedSuggestion.EntityName, (SubCalcFieldDefinition[])this.selectedSuggestion.Tag);
            this.searchSuggestion.HideSuggestions();
        }

        void DisplaySearchResults()
        {
            UpdateSearchResults();

            if (!this.searchSuggestion.AreSuggestionsVisible)
                this.searchSuggestion.ShowSuggestions();
        }

        /// <summary>
        /// Flattens every loaded node that has a series into one suggestion per subtotal, labelled
        /// with its parent's name and sorted by that name. If the same id and label appear twice in
        /// the tree, only the first copy produced by Normalize is kept.
        /// </summary>
        void UpdateSearchResults() 
        {
            // Duplicates are removed by id and label, so same-named subtotals of different reports
            // all stay.
            List<SuggestionEntity> results = selectDialog.RootNodeModel.Model.Normalize()
                .Distinct(new ChartSourceNodeModelComparer())
                .Select(element => new SuggestionEntity
                {
                    EntityId = element.ReportId,
                    EntityName = element.ParentNode.Label,
                    EntityType = "SubTotal",
                    Description = element.Label,
                    Tag = element.Data.Series // Not part of actual design, but it is required to store it so that we don't need to repopulate the tree.
                })
                .OrderBy(item=>item.EntityName)
                .ToList();

            this.searchSuggestion.DataItems = new System.Collections.ObjectModel.ObservableCollection<SuggestionEntity>(results);
        }
    }
}
