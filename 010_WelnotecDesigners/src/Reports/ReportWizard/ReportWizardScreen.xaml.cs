/*
 * Loads a report's design context and preview data from the reporting service, then builds a
 * report wizard window of thirteen steps around them and relays report-editing messages from a
 * notification bus as .NET events. The constructor starts ProcessingData. That method makes the
 * service calls off the UI thread and then, on the UI thread, derives the output-type flags, fills
 * the selection collections, builds the steps and subscribes to the bus, in that order.
 * CurrentStep is a dependency property whose change callback swaps the visible step UI and keeps
 * the step list selection in line, and clicking a completed step in the list navigates to it.
 * Closing asks for confirmation unless WindowCloseState is already true or Dismiss is used.
 * Dispose removes the bus listeners added during loading.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Report;
using NorbeTix.UI;
using Welnotec.Designers.Reports.Components;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Designers.Reports.ReportWizard.Controls;
using System.Collections.ObjectModel;
using DecisionsFramework.SL;
using DecisionsFramework.Data.ORMapper;
using System.Collections.Generic;
using DecisionsFramework.Utilities;
using Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Designers.Reports.ReportWizard
{
    /// <summary>
    /// dn: designer
    /// fl: Reports/ReportWizard
    /// </summary>
    public partial class ReportWizardScreen : NorbeTix.UI.Controls.SilverChildWindow, IPersistPopupSize, IDisposable
    {
        #region Member Variables
        /// <summary>
        /// Report context loaded in ProcessingData and read by the setting methods; stays null
        /// until loading succeeds, which RefreshPreviewData checks through Context.
        /// </summary>
        private DesignReportContext context = null;
        /// <summary>
        /// Preview result for the report context; at load it drives the grid, chart and matrix
        /// flags and the column, group-by and sort values, and RefreshPreviewData replaces it
        /// later.
        /// </summary>
        DesignReportResultData designReportResultData = null;

        /// <summary>
        /// Data-type elements taken from context.Filters by SettingDataSource, or an empty
        /// collection; after a successful load this and the other selection collections below are
        /// never null.
        /// </summary>
        public ObservableCollection<SilverReportElement> SelectedDataSources { get; set; }
        /// <summary>
        /// Filter-type elements taken from context.Filters by SettingDataFilter, or an empty
        /// collection when the context has no filters.
        /// </summary>
        public ObservableCollection<SilverReportElement> SelectedFilters { get; set; }
        /// <summary>
        /// One element per column of the preview result, in the result's order.
        /// </summary>
        public ObservableCollection<SilverReportColumnElement> SelectedColumns { get; set; }
        /// <summary>
        /// Column names copied from the preview result's ClientGroupBy.
        /// </summary>
        public ObservableCollection<string> GroupedColumns { get; set; }
        /// <summary>
        /// One element per chart in the preview result, or an empty collection when there are none.
        /// </summary>
        public ObservableCollection<SilverReportChartElement> SelectedCharts { get; set; }
        /// <summary>
        /// Maps the RemoteContextID of each loaded data source and filter to its
        /// ElementRegistrationID, with a null on either side stored as the empty string; created in
        /// the constructor before loading starts.
        /// </summary>
        public Dictionary<string, string> AddedFiltersContextStorage { get; set; }
        /// <summary>
        /// Both SubscribeToNotificationBusEvents and UnsubscribeFromNotificationBusEvents look the
        /// bus up by this name, so the removal finds the listeners the subscription added.
        /// </summary>
        private const string RW_NOTIFICATION_BUS = "ReportWizard Notification Bus";
        private string elementId;
        /// <summary>
        /// Listener ids returned by AddListener, kept so each one can be removed later; null until
        /// subscription runs.
        /// </summary>
        private string[] listenerIds;

        //RW Report Data for the screen elements and mainly what to save to the Report Element
        //User Generated Fields
        public string ReportContextID { get; set; }

        /// <summary>
        /// Created from ReportContextID on the UI thread at the end of loading, so ToolboxLoader
        /// returns null before that.
        /// </summary>
        private IToolboxLoader toolboxLoader;
        #endregion Member Variables
        #region Properties
        /// <summary>
        /// Gets the toolbox loader.
        /// </summary>
        /// <value>The toolbox loader.</value>
        public IToolboxLoader ToolboxLoader
        {
            get { return this.toolboxLoader; }
        }
        /// <summary>
        /// Becomes true once the user confirms exit, which lets the next Close pass the Closing
        /// handler without a prompt.
        /// </summary>
        public bool WindowCloseState
        {
            get;
            set;
        }
        /// <summary>
        /// The setter rejects null with ArgumentNullException; ProcessingData writes the field
        /// directly and so does not go through this check.
        /// </summary>
        public DesignReportContext Context
        {
            get
            {
                return context;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                context = value;
            }
        }
        /// <summary>
        /// Output-type flags derived in ProcessingData from the loaded data; InitializeWizardSteps
        /// passes each one as the last argument of its matching step, so they must be set before
        /// the steps are built.
        /// </summary>
        public bool IsGrid { get; set; }
        public bool IsMatrix { get; set; }
        public bool IsChart { get; set; }
        /// <summary>
        /// True when any of the text, preview or list summaries exists; passed to the text output
        /// mode step.
        /// </summary>
        public bool IsTextType { get; set; }
        public bool IsText { get; set; }
        public bool IsList { get; set; }
        public bool IsPreview { get; set; }
        /// <summary>
        /// Report element id given to the constructor; ProcessingData passes it to
        /// GetReportContext.
        /// </summary>
        public string RegistrationId
        {
            get
            {
                return this.elementId;
            }
            set
            {
                this.elementId = value;
            }
        }
        /// <summary>
        /// Folder id from the constructor; the private setter means only this class changes it.
        /// </summary>
        public string FolderId { get; private set; }
        /// <summary>
        /// Copied from the context at load: PreviewMergeData from Summary, PreviewMergeTextData
        /// from TextSummary and PreviewMergeListData from BlurbSummary.
        /// </summary>
        public string PreviewMergeData { get; set; }
        public string PreviewMergeTextData { get; set; }
        public string PreviewMergeListData { get; set; }
        /// <summary>
        /// Taken from the preview result at load, together with SortOrder; both keep their default
        /// values when there is no preview result.
        /// </summary>
        public string OrderByField { get; set; }
        public DecisionsFramework.Data.ORMapper.ORMResultOrder SortOrder { get; set; }


        #region ReportWizard  Property
        /// <summary>
        /// Navigation object that holds the step list; created on the UI thread during loading and
        /// null before then.
        /// </summary>
        public ReportWizardNavigation ReportWizard
        {
            get { return (ReportWizardNavigation)GetValue(ReportWizardProperty); }
            set { SetValue(ReportWizardProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so setting ReportWizard runs no callback.
        /// </summary>
        public static readonly DependencyProperty ReportWizardProperty =
            DependencyProperty.Register("ReportWizard", typeof(ReportWizardNavigation), typeof(ReportWizardScreen), null);
        #endregion

        #region CurrentStep Property
        public ReportWizardStep CurrentStep
        {
            get { return (ReportWizardStep)GetValue(CurrentStepProperty); }
            set { SetValue(CurrentStepProperty, value); }
        }
        /// <summary>
        /// Changes run OnCurrentStepChanged, which shows the new step's UI; setting the step that
        /// is already current does not call it.
        /// </summary>
        public static readonly DependencyProperty CurrentStepProperty =
            DependencyProperty.Register("CurrentStep", typeof(ReportWizardStep), typeof(ReportWizardScreen), new PropertyMetadata(new PropertyChangedCallback(OnCurrentStepChanged)));
        #endregion
        #endregion Properties
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportWizardScreen"/> class.
        /// </summary>
        /// <param name="folderId">The folder id.</param>
        /// <param name="elementId">The element id.</param>
        public ReportWizardScreen(string folderId, string elementId)
        {
            //sets global variable for storing folderId 
            FolderId = folderId;
            ChartInfo cinfo = new ChartInfo();
            // The default size of 1000 by 635 is set before the XAML is loaded.
            DefaultWindowSize = new Size(1000, 635);
            
            InitializeComponent();

            // Must be set before ProcessingData, which reads it for the context request.
            RegistrationId = elementId;
            // Created before loading because SettingDataSource and SettingDataFilter write into
            // it.
            AddedFiltersContextStorage = new Dictionary<string, string>();
            Closing += ReportWizardScreen_Closing;
            // Called on the UI thread, this returns at once after starting a background thread, so
            // the constructor finishes before the data, steps and subscriptions exist.
            ProcessingData();            
        }
        #endregion Constructor
        #region Private Methods
        /// <summary>
        /// Loads the report and sets up the wizard: the service calls run on a background thread,
        /// and everything that touches controls and bindings runs inside the SilverDispatcher.Send
        /// callback.
        /// </summary>
        private void ProcessingData()
        {
            // Re-enters itself on a background thread so the blocking service calls do not hold
            // the UI thread; the second call is off the UI thread and goes on to the try block.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(() => ProcessingData());
                return;
            }
            try
            {  
                // get the context
                context =
                    SilverServices.ReportingService.GetReportContext(SilverServices.Context, null, RegistrationId, 50);
                // The preview request uses context.ReportContextID, so it must follow
                // GetReportContext.
                designReportResultData = SilverServices.ReportingService.GetDesignPreview(SilverServices.Context, null,
                                                                        context.ReportContextID, 50);
                // These copies are made on the background thread, before the UI callback reads the
                // same summaries to set the flags.
                PreviewMergeTextData = context.TextSummary;
                PreviewMergeListData = context.BlurbSummary;
                PreviewMergeData = context.Summary;
                SilverDispatcher.Send(() =>
                {
                    // ReportContextID is set again to the same value just before the toolbox
                    // loader is built.
                    this.ReportContextID = context != null ?  context.ReportContextID :string.Empty ;
                    // Each summary sets its own flag plus IsTextType. For example, a context with
                    // Summary and BlurbSummary but no TextSummary gives IsPreview, IsList and
                    // IsTextType true and IsText false.
                    if (context.TextSummary != null)
                    {
                        IsText = true;
                        IsTextType = true;
                    }
                    if (context.Summary != null)
                    {
                        IsPreview = true;
                        IsTextType = true;
                    }
                    if (context.BlurbSummary != null)
                    {
                        IsList = true;
                        IsTextType = true;
                    }
                    // Charts need at least one entry; an empty array leaves IsChart false and
                    // gives an empty SelectedCharts.
                    if (designReportResultData != null && designReportResultData.Charts != null && designReportResultData.Charts.Length > 0)
                    {
                        IsChart = true;
                        SettingSelectedCharts();
                    }
                    else
                    {
                        SelectedCharts = new ObservableCollection<SilverReportChartElement>();
                    }

                    // Unlike charts, a non-null but empty Columns array still sets IsGrid.
                    if (designReportResultData != null && designReportResultData.Columns != null)
                    {
                        IsGrid = true;
                    }

                    if (designReportResultData != null)
                    {
                        // The matrix counts when either column or row definitions exist; a
                        // definition with both null leaves IsMatrix false.
                        if (designReportResultData.MatrixDefinition != null && ((designReportResultData.MatrixDefinition.ColDefinitions != null) || (designReportResultData.MatrixDefinition.RowDefinitions != null)))
                        {
                            IsMatrix = true;
                        }
                    }

                    // Data sources and filters both come from context.Filters, split by
                    // ElementType.
                    if (context.Filters != null && context.Filters.Length > 0)
                    {
                        // Both calls add to AddedFiltersContextStorage, which is keyed by
                        // RemoteContextID. Two elements with the same RemoteContextID, or two with
                        // none (both keyed by the empty string), share one entry and the later one is kept.
                        SettingDataSource();
                        SettingDataFilter();
                    }
                    else
                    {
                        // With no filters both collections start empty and nothing is added to
                        // AddedFiltersContextStorage.
                        SelectedDataSources = new ObservableCollection<SilverReportElement>();
                        SelectedFilters = new ObservableCollection<SilverReportElement>();
                    }

                    if (designReportResultData != null)
                    {
                        // Each column info is wrapped in a SilverReportColumnElement, keeping the
                        // result's order.
                        if (designReportResultData.Columns != null && designReportResultData.Columns.Length > 0)
                        {
                            SelectedColumns = new ObservableCollection<SilverReportColumnElement>(designReportResultData.Columns.Select(rptInfo => new SilverReportColumnElement(rptInfo)));
                        }
                        else
                        {
                            SelectedColumns = new ObservableCollection<SilverReportColumnElement>();
                        }

                        if (designReportResultData.ClientGroupBy != null)
                        {
                            // The group-by names are copied into a new collection, so later edits
                            // to GroupedColumns leave the result data as it was.
                            GroupedColumns = new ObservableCollection<string>(designReportResultData.ClientGroupBy);
                        }
                        else
                        {
                            GroupedColumns = new ObservableCollection<string>();
                        }
                        OrderByField = designReportResultData.OrderByField;
                        SortOrder = designReportResultData.Order;
                    }
                    else
                    {
                        // Without a preview result the columns and groups start empty, and
                        // OrderByField and SortOrder keep their previous values.
                        SelectedColumns = new ObservableCollection<SilverReportColumnElement>();
                        GroupedColumns = new ObservableCollection<string>();
                    }

                    this.ReportContextID = context != null ? context.ReportContextID : string.Empty;
                    // The loader needs the final ReportContextID, so it is created after that
                    // value is set.
                    this.toolboxLoader = new ReportToolboxLoader(ReportContextID);

                    // Navigation is created and filled only after all flags above are set, because
                    // each step receives its flag when it is added.
                    this.ReportWizard = new ReportWizardNavigation();
                    this.InitializeWizardSteps();

                    // The list shows the same Steps collection the navigation uses, so list
                    // indices match the step indices checked in OnCurrentStepChanged.
                    listSteps.ItemsSource = this.ReportWizard.Steps;
                    // Setting CurrentStep runs OnCurrentStepChanged, which puts the chosen step's
                    // UI into LayoutRoot.
                    CurrentStep = this.ReportWizard.NavigateNext(true);

                    // DataContext is set after the collections and flags are filled, so bindings
                    // read the loaded values.
                    this.DataContext = this;
                    // Subscribes last, once ReportContextID is known, because the client events
                    // registration uses it.
                    this.SubscribeToNotificationBusEvents();
                });
            }
            catch (Exception ex)
            {
                // An exception from the service calls ends loading here: the error is shown, and
                // no steps, DataContext or bus listeners are set up.
                SilverErrorPopup.ShowExeption(ex);
            }
        }
        /// <summary>
        /// Rebuilds SelectedFilters from the context's Filter-type elements and records each one in
        /// AddedFiltersContextStorage. Returns without changing anything when context.Filters is
        /// null. Keys from earlier calls stay in the dictionary; only matching keys are
        /// overwritten.
        /// </summary>
        internal void SettingDataFilter()
        {
            if (context.Filters == null)
                return;
            // Wraps each Filter-type element and copies its ElementRegistrationID onto the
            // wrapper, which the dictionary step below reads.
            SelectedFilters = new ObservableCollection<SilverReportElement>(context.Filters.Where(r => r.ElementType == ReportElementType.Filter).Select(rptInfo => new SilverReportElement(rptInfo) { ElementRegistrationID = rptInfo.ElementRegistrationID }));
            //Populating Necessary Related Elements in Dictionary
            SelectedFilters.ToList().ForEach((P => AddedFiltersContextStorage[P.RemoteContextID ?? string.Empty] = P.ElementRegistrationID ?? string.Empty));
        }
        /// <summary>
        /// 07/18/2018 adding Context Data for filters on load
        /// Setting Elements DataSource and Data Filters
        /// </summary>
        internal void SettingDataSource()
        {
            // Returns early with SelectedDataSources unchanged when context.Filters is null;
            // otherwise works like SettingDataFilter for Data-type elements.
            if (context.Filters == null)
                return;
            // Keeps only Data-type elements, in the order they appear in context.Filters.
            SelectedDataSources = new ObservableCollection<SilverReportElement>(context.Filters.Where(r => r.ElementType == ReportElementType.Data).Select(rptInfo => new SilverReportElement(rptInfo) { ElementRegistrationID = rptInfo.ElementRegistrationID }));
            //Populating Necessary Related Elements in Dictionary
            SelectedDataSources.ToList().ForEach((P => AddedFiltersContextStorage[P.RemoteContextID ?? string.Empty] = P.ElementRegistrationID ?? string.Empty));
        }

        /// <summary>
        /// Replaces SelectedCharts with one SilverReportChartElement per chart in the current
        /// preview result, and leaves it unchanged when Charts is null.
        /// </summary>
        internal void SettingSelectedCharts()
        {
            if (this.designReportResultData.Charts == null)
                return;
            SelectedCharts = new ObservableCollection<SilverReportChartElement>(this.designReportResultData.Charts.Select(chartInfo => new SilverReportChartElement(chartInfo)));
        }
        /// <summary>
        /// Reports the wizard screen_ closing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        private void ReportWizardScreen_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The first close attempt is cancelled and a confirmation dialog is shown. On OK the
            // flag is set and Close is called again, which re-enters this handler and now lets the
            // close go ahead. Cancel leaves the window open and the flag false.
            if (WindowCloseState == false)
            {
                e.Cancel = true;
                MessageDialog.Show("ReportWizard", "Are you sure to exit", MessageDialogButton.OKCancel, MessageDialogIcon.Info,
                                   new MessageDialogClosedEvent((s, a) =>
                                   {
                                       if (a.MessageDialogResult == MessageDialogButton.OK)
                                       {
                                           WindowCloseState = true;
                                           this.Close();
                                       }
                                   }));
            }
        }

        /// <summary>
        /// Adds one listener per message type to the wizard bus, fourteen in all. The compiler
        /// picks the ServerMessageListener overload matching each type argument, while matrix
        /// definition changes go to HandleMatrixDefinitionChanged. Running this twice replaces
        /// listenerIds, so only the second set of ids could be removed.
        /// </summary>
        private void SubscribeToNotificationBusEvents()
        {
            this.listenerIds = new string[]
                {
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<string>
                        (ServerMessageListener, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<DesignReportContext>
                        (ServerMessageListener, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<FilterNameChanged>
                        (ServerMessageListener, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<ReportFilterAdded>
                        (ServerMessageListener, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<ReportPreviewDataChanged>
                        (ServerMessageListener, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<ReportFiltersDeleted>
                        (ServerMessageListener, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<ColumnPropertyChanged>
                        (ServerMessageListener, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<ReportPropertyChanged>
                        (ServerMessageListener, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<GroupedColumnChanged>
                        (ServerMessageListener, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<CalculatedColumnPropertyChanged>
                        (ServerMessageListener, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<ReportMatrixDefinitionChanged>
                        (HandleMatrixDefinitionChanged, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<FilterPropertyChanged>
                        (ServerMessageListener, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<ChartPropertyChanged>
                        (ServerMessageListener, MessageThreadOption.Default),
                    NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).AddListener<ReportElementAdded>
                        (ServerMessageListener, MessageThreadOption.Default)
                };
            // Registers the report context id with this bus name;
            // UnsubscribeFromNotificationBusEvents undoes this with the same id.
            ClientEventsHandler.Register(this.ReportContextID, RW_NOTIFICATION_BUS);
        }
                
        /// <summary>
        /// Undoes SubscribeToNotificationBusEvents. A null listenerIds, as when loading never
        /// reached the subscription, is treated as empty, so no listener removal is tried.
        /// </summary>
        private void UnsubscribeFromNotificationBusEvents()
        {
            ClientEventsHandler.UnRegister(this.ReportContextID);
            foreach (string id in this.listenerIds ?? new string[0])
            {
                NotificationBusRepository.GetBus(RW_NOTIFICATION_BUS).RemoveListener(id);
            }
        }

        #region events

        #region ReportWizard
        /// <summary>
        /// Each event is raised when its bus message arrives, with the message object as sender and
        /// null EventArgs. Several events share their names with message types: in type positions
        /// such as AddListener&lt;ChartPropertyChanged&gt; the name means the type, and in the
        /// raise methods it means the event.
        /// </summary>
        public event EventHandler ChartPropertyChanged;
        public event EventHandler MatrixDefinitionChanged;
        public event EventHandler ReportFilterAdded;
        public event EventHandler ReportFiltersDeleted;
        public event EventHandler FilterNameChanged;
        public event EventHandler FilterPropertyChanged;
        public event EventHandler ReportPreviewDataChanged;
        public event EventHandler ColumnPropertyChanged;
        public event EventHandler CalculatedColumnPropertyChanged;
        public event EventHandler ReportPropertyChanged;
        public event EventHandler GroupedColumnChanged;
        public event EventHandler ReportElementAdded;
        /// <summary>
        /// ReportSaved is raised for string messages and OnColumnReorder for DesignReportContext
        /// messages.
        /// </summary>
        public event EventHandler ReportSaved;
        public event EventHandler OnColumnReorder;
        #endregion

        void InvokeOnColumnReorder(DesignReportContext messsage, EventArgs e)
        {
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot cause a null reference; every raise method
            // below uses this pattern.
            EventHandler handler = OnColumnReorder;
            if (handler != null)
                handler(messsage, e);
        }
        private void InvokeOnReportSaved(string messsage, EventArgs e)
        {
            EventHandler handler = ReportSaved;
            if (handler != null)
                handler(messsage, e);
        }
        private void InvokeOnReportElementAdded(ReportElementAdded info, EventArgs e)
        {
            EventHandler handler = ReportElementAdded;
            if (handler != null)
                handler(info, e);
        }
        private void InvokeOnChartPropertyChanged(ChartPropertyChanged info, EventArgs e)
        {
            EventHandler handler = ChartPropertyChanged;
            if (handler != null)
                handler(info, e);
        }
        private void InvokeOnMatrixDefinitionChanged(ReportMatrixDefinitionChanged info, EventArgs e)
        {
            EventHandler handler = MatrixDefinitionChanged;
            if (handler != null)
                handler(info, e);
        }
        private void InvokeOnGroupedColumnChanged(GroupedColumnChanged info, EventArgs e)
        {
            EventHandler handler = GroupedColumnChanged;
            if (handler != null)
                handler(info, e);
        }
        private void InvokeOnReportPropertyChanged(ReportPropertyChanged info, EventArgs e)
        {
            EventHandler handler = ReportPropertyChanged;
            if (handler != null)
                handler(info, e);
        }
        /// <summary>
        /// Invoke for ReportFilter Added 
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void InvokeOnReportFilterAdded(ReportFilterAdded info, EventArgs e)
        {
            EventHandler handler = ReportFilterAdded;
            if (handler != null)
                handler(info, e);
        }
        private void InvokeOnReportFiltersDeleted(ReportFiltersDeleted info, EventArgs e)
        {
            EventHandler handler = ReportFiltersDeleted;
            if (handler != null)
                handler(info, e);
        }
        private void InvokeOnFilterNameChanged(FilterNameChanged info, EventArgs e)
        {
            EventHandler handler = FilterNameChanged;
            if (handler != null)
                handler(info, e);
        }
        private void InvokeOnFilterPropertyChanged(FilterPropertyChanged info, EventArgs e)
        {
            EventHandler handler = FilterPropertyChanged;
            if (handler != null)
                handler(info, e);
        }
        private void InvokeOnReportPreviewDataChanged(ReportPreviewDataChanged info, EventArgs e)
        {
            EventHandler handler = ReportPreviewDataChanged;
            if (handler != null)
                handler(info, e);
        }
        private void InvokeOnColumnPropertyChanged(ColumnPropertyChanged info, EventArgs e)
        {
            EventHandler handler = ColumnPropertyChanged;
            if (handler != null)
                handler(info, e);
        }
        private void InvokeOnCalculatedColumnPropertyChanged(CalculatedColumnPropertyChanged info, EventArgs e)
        {
            EventHandler handler = CalculatedColumnPropertyChanged;
            if (handler != null)
                handler(info, e);
        }
        #region Listener
        /// <summary>
        /// Each listener only forwards its message to the matching raise method, on the thread the
        /// bus calls it on; none of them switch to the UI thread themselves.
        /// </summary>
        private void ServerMessageListener(DesignReportContext message)
        {
            this.InvokeOnColumnReorder(message, null);
        }
        private void ServerMessageListener(string message)
        {
            this.InvokeOnReportSaved(message, null);
        }
        private void ServerMessageListener(ReportElementAdded info)
        {
            this.InvokeOnReportElementAdded(info, null);
        }
        private void ServerMessageListener(ChartPropertyChanged message)
        {
            this.InvokeOnChartPropertyChanged(message, null);
        }
        /// <summary>
        /// Named differently from the other listeners but forwards the same way, raising
        /// MatrixDefinitionChanged.
        /// </summary>
        private void HandleMatrixDefinitionChanged(ReportMatrixDefinitionChanged message)
        {
            this.InvokeOnMatrixDefinitionChanged(message, null);
        }
        private void ServerMessageListener(GroupedColumnChanged info)
        {
            InvokeOnGroupedColumnChanged(info, null);
        }
        private void ServerMessageListener(FilterPropertyChanged info)
        {
            InvokeOnFilterPropertyChanged(info, null);
        }
        private void ServerMessageListener(ReportPropertyChanged info)
        {
            InvokeOnReportPropertyChanged(info, null);
        }
        private void ServerMessageListener(ColumnPropertyChanged info)
        {
            InvokeOnColumnPropertyChanged(info, null);
        }
        private void ServerMessageListener(CalculatedColumnPropertyChanged info)
        {
            InvokeOnCalculatedColumnPropertyChanged(info, null);
        }
        /// <summary>
        /// Servers the message listener.
        /// </summary>
        /// <param name="info">The info.</param>
        private void ServerMessageListener(ReportPreviewDataChanged info)
        {
            InvokeOnReportPreviewDataChanged(info, null);
        }
        /// <summary>
        /// Servers the message listener.
        /// </summary>
        /// <param name="info">The info.</param>
        private void ServerMessageListener(ReportFilterAdded info)
        {
            InvokeOnReportFilterAdded(info, null);
        }
        private void ServerMessageListener(ReportFiltersDeleted info)
        {
            InvokeOnReportFiltersDeleted(info, null);
        }
        private void ServerMessageListener(FilterNameChanged info)
        {
            InvokeOnFilterNameChanged(info, null);
        }
        #endregion // Listener

        #endregion
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        ~ReportWizardScreen()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }    
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed first, then Dispose(true) removes the bus listeners.
            GC.SuppressFinalize(this);
            Dispose(true);
        }
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; 
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        private bool disposed;
        /// <summary>
        /// Acts only when disposing is true and the object is not yet disposed: it unsubscribes and
        /// sets the flag, so a second Dispose does nothing. The finalizer's Dispose(false) call
        /// releases nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.UnsubscribeFromNotificationBusEvents();
                    this.disposed = true;
                }
            }
        }
        /// <summary>
        /// Initializes the wizard screen steps.
        /// </summary>
        private void InitializeWizardSteps()
        {
            #region Wizard Screen Steps - For Data Collection Step 1
            // Data Sources Step 0
            this.ReportWizard.Steps.Add(new ReportWizardStep(new DataSourceStep(this), "Data Sources", "Data Sources", string.Empty, true));

            // Data Sources Filter Step 1
            this.ReportWizard.Steps.Add(new ReportWizardStep(new DataFilterStep(), "Data Filters", "Data Filters", string.Empty, true));

            // Output Type Step 2
            this.ReportWizard.Steps.Add(new ReportWizardStep(new OutputTypeStep(), "Output Type", "Choose Output Type", string.Empty, true));
            #endregion Wizard Screen Steps - Common
            #region Wizard Screen Steps - For Grid
            // Grid Step 3
            this.ReportWizard.Steps.Add(new ReportWizardStep(new GridStep(), "Grid Output Report", "Grid Output Report", string.Empty, IsGrid));

            // Group By Step 4
            this.ReportWizard.Steps.Add(new ReportWizardStep(new GroupAndSortStep(), "Group And Sort", "Group And Sort", string.Empty, IsGrid));

            #endregion Wizard Screen Steps - For Grid
            #region Wizard Screen Steps - For Chart
            // Chart Step 5
            this.ReportWizard.Steps.Add(new ReportWizardStep(new ChartStep(), "Chart", "Chart", string.Empty, IsChart));

            #endregion Wizard Screen Steps - For Chart
            #region Wizard Screen Steps - For Matrix
            // Matrix Steps to Grab Data for Column Rows and Page
            this.ReportWizard.Steps.Add(new ReportWizardStep(new MatrixStep(), "Matrix Output Report", "Matrix Output Report", string.Empty, IsMatrix));

            #endregion Wizard Screen Steps - For Matrix
            #region Wizard Screen Steps - For Text
            // Text Output Mode Step
            this.ReportWizard.Steps.Add(new ReportWizardStep(new TextOutputTypeStep(), "Text Output Mode", "Choose Text Output Mode", string.Empty, IsTextType));

            #endregion Wizard Screen Steps - For Text
            #region Wizard Screen Steps - For Summary Type
            // Summary Type Step for Preview Report
            this.ReportWizard.Steps.Add(new ReportWizardStep(new PreviewSummaryStep(), "Preview Output Report", "Preview Output Report", string.Empty, IsPreview));

            // Summary Type Step for Text Report
            this.ReportWizard.Steps.Add(new ReportWizardStep(new TextSummaryStep(), "Text Output Report", "Text Output Report", string.Empty, IsText));

            // Summary Type Step for List Report
            this.ReportWizard.Steps.Add(new ReportWizardStep(new ListSummaryStep(), "List Output Report", "List Output Report", string.Empty, IsList));
            #endregion Wizard Screen Steps - For Summary Type
            #region Wizard Screen Steps - For Report
            // Report Properties and Options are the last two steps, indices 11 and 12, and like
            // the first three steps they always get true; the steps from index 3 to 10 take the
            // output-type flags in the order grid, group and sort, chart, matrix, text type,
            // preview, text, list.
            this.ReportWizard.Steps.Add(new ReportWizardStep(new ReportPropertiesStep(), "Report Properties", "Report Properties", string.Empty, true));
            // Options is the thirteenth step and has the highest index OnCurrentStepChanged
            // handles; a step added after it would show its UI but would not be marked visible or
            // selected in the list.
            this.ReportWizard.Steps.Add(new ReportWizardStep(new OptionsStep(), "Options", "Options", string.Empty, true));
            #endregion Wizard Screen Steps - For Report
        }
        /// <summary>
        /// Called when [current step changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnCurrentStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static callback for CurrentStepProperty, where d is the screen whose CurrentStep
            // changed; it ignores anything that is not a ReportWizardScreen, and ignores a null
            // new step.
            ReportWizardScreen rptScreen = d as ReportWizardScreen;
            if (rptScreen != null)
            {
                ReportWizardStep rptWizardStep = e.NewValue as ReportWizardStep;
                if (rptWizardStep != null)
                {
                    // The step's UI replaces whatever LayoutRoot held, so only one step's UI is
                    // shown at a time.
                    rptScreen.LayoutRoot.Child = rptWizardStep.UI;
                    // Every index from 0 to 12 gets the same treatment: mark that step's node
                    // visible and select it in listSteps. For example, the Chart step, index 5,
                    // makes Steps[5] visible and sets SelectedIndex to 5. A step not in Steps
                    // gives -1 and matches no branch. Setting SelectedIndex can raise
                    // listSteps_SelectionChanged.
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 0)
                    {
                        rptScreen.ReportWizard.Steps[0].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 1)
                    {
                        rptScreen.ReportWizard.Steps[1].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 2)
                    {
                        rptScreen.ReportWizard.Steps[2].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 3)
                    {
                        rptScreen.ReportWizard.Steps[3].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 4)
                    {
                        rptScreen.ReportWizard.Steps[4].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 5)
                    {
                        rptScreen.ReportWizard.Steps[5].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 6)
                    {
                        rptScreen.ReportWizard.Steps[6].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 7)
                    {
                        rptScreen.ReportWizard.Steps[7].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 8)
                    {
                        rptScreen.ReportWizard.Steps[8].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 9)
                    {
                        rptScreen.ReportWizard.Steps[9].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 10)
                    {
                        rptScreen.ReportWizard.Steps[10].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 11)
                    {
                        rptScreen.ReportWizard.Steps[11].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                    if (rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep) == 12)
                    {
                        rptScreen.ReportWizard.Steps[12].IsNodeVisible = true;
                        rptScreen.listSteps.SelectedIndex = rptScreen.ReportWizard.Steps.IndexOf(rptWizardStep);
                    }
                }
            }
        }

        #region IPersistPopupSize Members

        /// <summary>
        /// Fixed id reported through IPersistPopupSize, the same for every instance of the wizard.
        /// </summary>
        public string WindowId
        {
            get { return "ReportWizardScreen"; }
        }
        #endregion
        
        /// <summary>
        /// Listbox Selection Changed
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">event args</param>
        private void listSteps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The clicked step is read before the list is rebound.
            ReportWizardStep selectedStep = null;
            ListBox listBoxObject = sender as ListBox;
            if (listBoxObject != null)
            {
                if (listBoxObject.SelectedItem != null)
                {
                    selectedStep = listBoxObject.SelectedItem as ReportWizardStep;
                }
            }
            try
            {
                // The handler is detached while ItemsSource is reset and CurrentStep is changed,
                // so those changes do not call this method again; the finally block reattaches it
                // even if rebinding throws.
                listSteps.SelectionChanged -= listSteps_SelectionChanged;
                // Assigning another source and then Steps again makes the list rebind and rebuild
                // its items, which reassigning the same collection alone would not do.
                listSteps.ItemsSource = "";
                listSteps.ItemsSource = this.ReportWizard.Steps;
            }
            finally
            {
                if (selectedStep != null)
                {
                    // Only completed steps can be chosen from the list; picking an unfinished step
                    // changes nothing beyond the list refresh.
                    if (selectedStep.IsCompleted == true)
                    {
                        // NavigateTo receives the completed state of the step being left, read
                        // before CurrentStep is switched.
                        this.ReportWizard.NavigateTo(selectedStep, CurrentStep.IsCompleted);
                        this.CurrentStep = selectedStep;
                    }
                }
                listSteps.SelectionChanged += listSteps_SelectionChanged;
            }
        }

        /// <summary>
        /// Refreshes the preview data.
        /// </summary>
        /// <param name="reportContextId">The report context id.</param>
        public void RefreshPreviewData(string reportContextId)
        {
            // Does nothing until a context has been loaded.
            if (this.Context == null) return;
            // Fetches on a background thread, then hands the result to the UI thread. Only
            // designReportResultData changes; the flags, steps and selection collections built at
            // load stay as they were.
            SilverDispatcher.StartThread(() =>
                {
                    // Uses the reportContextId argument rather than ReportContextID, and omits the
                    // extra argument passed at load.
                    DesignReportResultData result = SilverServices.ReportingService.GetDesignPreview(SilverServices.Context, null,
                                        reportContextId);
                    SilverDispatcher.Send(() =>
                    {
                        GetPreviewData(result);
                    });
                });
        }
        /// <summary>
        /// Gets the preview data under thread.
        /// </summary>
        /// <param name="result">The result.</param>
        private void GetPreviewData(DesignReportResultData result)
        {
            // Replaces the stored preview; later SettingSelectedCharts calls read their charts
            // from this result.
            designReportResultData=result;
        }
        /// <summary>
        /// Dismisses this instance.
        /// </summary>
        public void Dismiss()
        {
            // Removing the Closing handler first skips the exit confirmation, so Dismiss closes at
            // once without touching WindowCloseState.
            this.Closing -= ReportWizardScreen_Closing;
            Close();
        }
        #endregion Private Methods
    }
}
