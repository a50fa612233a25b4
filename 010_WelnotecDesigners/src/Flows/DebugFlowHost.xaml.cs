/*
 * Hosts a debugging window for one flow. It starts runs of that flow on worker threads, receives
 * their debug events from a notification bus, and shows each run as a filtered event list, step
 * highlights on a diagram, flow data text, persisted-folder tabs and any form the run asks the
 * user to fill in. Each run is a FlowDebugSession keyed by a fresh top-level tracking id, and
 * every event or execution instruction finds its session by cutting its tracking id at the first
 * dot or colon. Only the session picked in the combo box drives the visible controls, and
 * SelectSession rebuilds them whenever the pick changes. Initialize must run before use because it
 * loads breakpoints, creates the session list and builds the UI; closing the window stops
 * unfinished runs and detaches the bus listener.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Controls;
using DecisionsFramework.SL;
using Welnotec.Designers.Common;

namespace Welnotec.Designers.Flows
{
	/// <summary>
	/// A child window that also implements IPersistPopupSize, with WindowId as its fixed key. Most
	/// work happens on worker threads started through SilverDispatcher, and every change to
	/// controls is sent back to the UI thread.
	/// </summary>
	public class DebugFlowHost : SilverChildWindow, IPersistPopupSize
	{
        /// <summary>
        /// Milliseconds RefreshEvents sleeps between polls, so a running poll loop asks for events
        /// at most once every two seconds.
        /// </summary>
        private const int REFRESH_EVENTS_INTERVAL = 2000;
        /// <summary>
        /// The same bus name is used to add the listener, to remove it on close and to register
        /// each run's tracking id with ClientEventsHandler, so all three must keep using one value.
        /// </summary>
        private const string BUS_NAME = "yellow submarine";
        /// <summary>
        /// Kept as a field rather than a local, so when a walk in UpdateDiagramFromSelectedItem
        /// meets no step event before the selected item, the step from the previous selection is
        /// highlighted again.
        /// </summary>
        private string lastSelectedStepId;

        /// <summary>
        /// Per-kind counts of the shown session's events, kept by UpdateEventsStatistics. They are
        /// dependency properties so the layout, whose DataContext is this window, can bind to them;
        /// the other four follow the same pattern.
        /// </summary>
        public static readonly DependencyProperty StepRunEventsCountProperty =
            DependencyProperty.Register("StepRunEventsCount", typeof(int), typeof(DebugFlowHost), new PropertyMetadata(0));
        public static readonly DependencyProperty StepOutcomeEventsCountProperty =
            DependencyProperty.Register("StepOutcomeEventsCount", typeof(int), typeof(DebugFlowHost), new PropertyMetadata(0));
        public static readonly DependencyProperty StepCommentEventsCountProperty =
            DependencyProperty.Register("StepCommentEventsCount", typeof(int), typeof(DebugFlowHost), new PropertyMetadata(0));
        public static readonly DependencyProperty StepPauseEventsCountProperty =
            DependencyProperty.Register("StepPauseEventsCount", typeof(int), typeof(DebugFlowHost), new PropertyMetadata(0));
        public static readonly DependencyProperty StepExceptionEventsCountProperty =
            DependencyProperty.Register("StepExceptionEventsCount", typeof(int), typeof(DebugFlowHost), new PropertyMetadata(0));

        /// <summary>
        /// Id of the flow this window debugs, passed to every start, input and breakpoint call. The
        /// diagram may switch to other flow ids carried by events, but this field never changes
        /// after construction.
        /// </summary>
        private string flowId = null;
        /// <summary>
        /// Loaded once in Initialize and shown as the breakpoints list; when the service call fails
        /// it becomes an empty array so the list still binds.
        /// </summary>
        private DecisionsFramework.Design.Flow.Service.Debugging.FlowBreakpoint[] breakpoints = null;
        /// <summary>
        /// Sessions with the newest first, since StartExecution inserts at index 0. It is null
        /// before Initialize and again after the window closes, which is why RefreshEvents and
        /// HandleSessionException test for null.
        /// </summary>
        private ObservableCollection<FlowDebugSession> sessions = null;
        private DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(DebugFlowHost));

        /// <summary>
        /// Flag read by the polling thread on each loop; clearing it ends the loop after the
        /// current sleep, and StartRefreshEvents uses it to start at most one loop at a time.
        /// </summary>
        private bool refreshEventsRunning = false;
        /// <summary>
        /// Set when a pause event arrives for the shown session and cleared by ResumeExecution.
        /// While it is true the Start button resumes the selected run instead of starting a new
        /// one. It is one flag for the whole window, not per session.
        /// </summary>
        bool paused = false;
        /// <summary>
        /// Context id of the last pause event with one, handed back to the service when the run
        /// resumes from the Start button.
        /// </summary>
        string flowStateDataContextId = null;

        /// <summary>
        /// Listener id from AddListener; it is set to null after removal so a second close cannot
        /// remove it twice.
        /// </summary>
        private string eventsListenerId = null;

        /// <summary>
        /// Event list of the shown session, or null when none is shown. SelectSession moves the
        /// CollectionChanged handler from the old list to the new one.
        /// </summary>
        private ObservableCollection<Diagram.FlowDebugItem> Messages { get { return session == null ? null : session.Messages; } }

        /// <summary>
        /// The session whose state the controls show; only SelectSession assigns it. Several
        /// methods declare a local also called session that hides this field, so inside them the
        /// name means the event's own session.
        /// </summary>
        private FlowDebugSession session = null;

        /// <summary>
        /// One folder view reused across selections; SelectSession clears it and refills it with
        /// the selected session's persistent folder inside tabPages.
        /// </summary>
        private Welnotec.Controls.General.Browser.FolderTabbedView folderTabbedView;
        /// <summary>
        /// Extra folder views made for folder events that arrive while their session is shown.
        /// Created on first need, and all of them lose their tabs on every session switch.
        /// </summary>
        private System.Collections.Generic.List<Welnotec.Controls.General.Browser.FolderTabbedView> folderTabbedViews;

        /// <summary>
        /// When set, StartFlow calls this instead of the debug service start methods; the callback
        /// receives no editing context, so inputs entered in the input dialog are not passed
        /// through it.
        /// </summary>
        public Func<DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext, string, string, DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionStateInstruction> RunFlowWithTrackingIdCallback;

        /// <summary>
        /// Named elements of the layout, filled by InitializeComponent through FindName; each stays
        /// null until it runs, which is why handlers are wired only after it.
        /// </summary>
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.Border FlowDebuggerToolbar;
        internal System.Windows.Controls.ComboBox comboBoxSessions;
        internal System.Windows.Controls.Grid eventsControlsHost;
        internal NorbeTix.UI.Controls.SilverEventFilterButton stepRunEventButton;
        internal System.Windows.Controls.CheckBox chkStepRunDisplay;
        internal NorbeTix.UI.Controls.SilverEventFilterButton stepOutcomeEventButton;
        internal System.Windows.Controls.CheckBox chkStepOutcomeDisplay;
        internal NorbeTix.UI.Controls.SilverEventFilterButton stepCommentEventButton;
        internal System.Windows.Controls.CheckBox chkStepCommentDisplay;
        internal NorbeTix.UI.Controls.SilverEventFilterButton stepPauseEventButton;
        internal System.Windows.Controls.CheckBox chkStepPauseDisplay;
        internal NorbeTix.UI.Controls.SilverEventFilterButton stepExceptionEventButton;
        internal System.Windows.Controls.CheckBox chkStepExceptionDisplay;
        internal System.Windows.Controls.Grid breakpointsControlsHost;
        internal System.Windows.Controls.Button btnCloseWindow;
        internal System.Windows.Controls.Grid FlowDebuggerPresenter;
        internal NorbeTix.UI.Controls.SilverTabControl tabControls;
        internal System.Windows.Controls.TabItem tabEvents;
        internal System.Windows.Controls.ListBox eventsList;
        internal System.Windows.Controls.TabItem tabBreakpoints;
        internal System.Windows.Controls.ListBox breakpointsList;
        internal NorbeTix.UI.Controls.SilverTabControl tabPages;
        internal System.Windows.Controls.TabItem tabData;
        internal C1.Silverlight.RichTextBox.C1RichTextBox rich;
        internal NorbeTix.UI.Controls.SilverDecorator flowStepDataDecorator;
        internal C1.Silverlight.RichTextBox.C1RichTextBox richData;
        internal System.Windows.Controls.TabItem tabDiagram;
        internal Welnotec.Designers.Flows.Diagram.FlowDiagram diagram;
        internal System.Windows.Controls.TabItem tabForm;
        internal System.Windows.Controls.Grid formPresenterContainer;
        internal System.Windows.Controls.ContentPresenter formPresenter;
        internal System.Windows.Controls.Border StartFlowOverlay;
        internal System.Windows.Controls.Button StartFlowButton;
        internal System.Windows.Controls.Button Close;
        /// <summary>
        /// Makes InitializeComponent load the layout only once, however often it is called.
        /// </summary>
        private bool _contentLoaded;

        #region Constructor

        /// <summary>
        /// Subscribes to debug events at construction, before Initialize, asking the bus to deliver
        /// them on the main thread so ReceiveDebugEvent can touch controls directly. The returned
        /// id is kept for removal on close.
        /// </summary>
        public DebugFlowHost(string flowId)
        {
            eventsListenerId = DecisionsFramework.Utilities.Messaging.NotificationBusRepository.GetBus(BUS_NAME).AddListener<DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugEvent>(
                ReceiveDebugEvent, DecisionsFramework.Utilities.Messaging.MessageThreadOption.MainThread);
            this.flowId = flowId;
            // Cleanup of listener, runs and polling is tied to the Closing event rather than to
            // either close button, so every way of closing reaches it.
            this.Closing += CloseFlowDebugger;
            // Styling and layout strategy are applied only when a hosting window exists at
            // construction time.
            if (this.window != null)
            {
                this.window.ContentStyleKey = "SilverDesignerWindow";
                this.window.LayoutStrategy = new DesignerWindowLayoutStrategy();
            }
        }

        /// <summary>
        /// Closes through the hosting window with true; the other close button goes through the
        /// base class's Close instead.
        /// </summary>
        private void OnCloseWindowButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.window != null)
                this.window.Close(true);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Read-only view of the shown session; event handlers compare against it to decide whether
        /// a change must repaint the controls.
        /// </summary>
        public FlowDebugSession CurrentSession { get { return session; } }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Runs the setup in order: breakpoints are fetched (a failure is logged and leaves an
        /// empty array), the session list is created, polling starts if no socket connection
        /// exists, and finally the UI is built. The worker is used only to show a progress message.
        /// </summary>
        public void Initialize(NorbeTix.UI.Workers.IBackgroundWorker worker)
        {
            worker.ShowMessage("Initializing flow debugger...");
            DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient service = new DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient();
            try
            {
                breakpoints = service.GetMyBreakpointsForFlow(NorbeTix.UI.SilverServices.Context, flowId);
            }
            catch (Exception ex)
            {
                breakpoints = new DecisionsFramework.Design.Flow.Service.Debugging.FlowBreakpoint[0];
                NorbeTix.UI.Logging.Extenders.LogFatal(ex);
            }

            sessions = new ObservableCollection<FlowDebugSession>();

            // Polling is the fallback when the socket manager is not connected at this moment;
            // once started it runs until the window closes, even if a connection appears later.
            if (!Welnotec.Core.Remote.SilverSocketManager.Instance.IsConnected)
                StartRefreshEvents();

            InitializeUI();
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Builds the UI on the UI thread, calling itself through SilverDispatcher.Send and
        /// returning when reached from another thread. It sets DataContext to the window for the
        /// count bindings, loads the layout, wires every handler, binds breakpoints and sessions,
        /// points the diagram at flowId, sets the default size and configures the shared folder
        /// view.
        /// </summary>
        private void InitializeUI()
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(InitializeUI);
                return;
            }
            this.DataContext = this;
            // The layout must be loaded before the handler wiring below, because every control
            // field is null until InitializeComponent fills it.
            this.InitializeComponent();
            this.btnCloseWindow.Click += this.OnCloseWindowButtonClick;
            // WPF hooks no XAML events up for a layout loaded without x:Class, so they are hooked here.
            ((Button)this.FindName("btnStart")).Click += this.OnStartButtonClick;
            ((Button)this.FindName("btnPause")).Click += this.OnPauseButtonClick;
            ((Button)this.FindName("btnStop")).Click += this.OnStopButtonClick;
            // The overlay button and the toolbar Start button share one handler, so both either
            // start a new run or resume a paused one.
            this.StartFlowButton.Click += this.OnStartButtonClick;
            this.Close.Click += this.Close_Click;
            this.comboBoxSessions.SelectionChanged += this.SelectedSessionChanged;
            this.tabControls.SelectionChanged += this.OnTabControlsSelectionChanged;
            this.eventsList.SelectionChanged += this.OnCurrentMessageChanged;
            this.chkStepRunDisplay.Checked += this.OnStepRunDisplayChanged;
            this.chkStepRunDisplay.Unchecked += this.OnStepRunDisplayChanged;
            this.chkStepOutcomeDisplay.Checked += this.OnStepOutcomeDisplayChanged;
            this.chkStepOutcomeDisplay.Unchecked += this.OnStepOutcomeDisplayChanged;
            this.chkStepCommentDisplay.Checked += this.OnStepCommentDisplayChanged;
            this.chkStepCommentDisplay.Unchecked += this.OnStepCommentDisplayChanged;
            this.chkStepPauseDisplay.Checked += this.OnStepPauseDisplayChanged;
            this.chkStepPauseDisplay.Unchecked += this.OnStepPauseDisplayChanged;
            this.chkStepExceptionDisplay.Checked += this.OnStepExceptionDisplayChanged;
            this.chkStepExceptionDisplay.Unchecked += this.OnStepExceptionDisplayChanged;

            // Items is cleared first because an items control refuses an ItemsSource while it
            // still holds items of its own.
            breakpointsList.Items.Clear();
            breakpointsList.ItemsSource = breakpoints;

            comboBoxSessions.ItemsSource = sessions;
            // The combo box shows each session by its Description property.
            comboBoxSessions.DisplayMemberPath = "Description";

            diagram.Initialize(flowId);

            DefaultWindowSize = new Size(800.0, 700.0);

            folderTabbedView = new Welnotec.Controls.General.Browser.FolderTabbedView();
            folderTabbedView.TabsHost = tabPages;
            folderTabbedView.BrowseTabName = "Folder: Data";
            folderTabbedView.PageTabNamePrefix = "Folder: ";
            folderTabbedView.ShowAlternateViews = true;
        }

        /// <summary>
        /// Tears down on close: it unhooks itself and the combo handler first so clearing the list
        /// cannot re-enter SelectSession, removes the bus listener, stops each unfinished run on
        /// its own thread without error popups, unregisters every tracking id, empties and drops
        /// the list, then stops polling. The close is never cancelled.
        /// </summary>
        private void CloseFlowDebugger(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Closing -= CloseFlowDebugger;
            comboBoxSessions.SelectionChanged -= SelectedSessionChanged;

            if (eventsListenerId != null)
            {
                DecisionsFramework.Utilities.Messaging.NotificationBusRepository.GetBus(BUS_NAME).RemoveListener(eventsListenerId);
                eventsListenerId = null;
            }

            if (sessions != null)
            {
                DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient service = new DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient();
                foreach (FlowDebugSession session in sessions)
                {
                    if (!session.IsCompleted)
                    {
                        // stop debugging of a flow session in a separate thread without displaying errors - we're closing the window
                        SilverDispatcher.StartThread<string, bool>(StopDebugging, session.FlowTrackingId, false);
                    }

                    // Unregistering happens for every session, finished or not, to match the
                    // Register made for each one in StartExecution.
                    NorbeTix.UI.Core.ClientEventsHandler.UnRegister(session.FlowTrackingId);
                }

                service = null;

                sessions.Clear();
                sessions = null;

                // Polling is stopped only when the session list existed, which is the case after
                // Initialize.
                StopRefreshEvents();
            }
        }

        /// <summary>
        /// Routes one debug event to its session and updates shown state. The event is always
        /// appended to the session's Messages; when that session is shown, the list's
        /// CollectionChanged handler refreshes the event list and counts. Data updates re-render
        /// the flow data, step runs and followed outcomes update the diagram, folder events add
        /// folder tabs, and pause events open the resume dialog. StartForm also calls this directly
        /// with a locally built exception event.
        /// </summary>
        private void ReceiveDebugEvent(DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugEvent message)
        {
            // get flow tracking id of a top level flow (to which this event corresponds)
            string topFlowTrackingId = GetTopFlowTrackingId(message.FullFlowTrackingID);

            FlowDebugSession session = sessions.FirstOrDefault(s => s.FlowTrackingId == topFlowTrackingId);
            // An event whose top-level id matches no session in this window, for example one from
            // a session removed after a fatal error, is logged and dropped.
            if (session == null)
            {
                log.LogError(null, "no session for the running flow '"+topFlowTrackingId+"' received event");
                return;
            }

            // Appending happens before the type checks, so every kind of event shows in the list,
            // including kinds not handled below.
            session.Messages.Add(new Diagram.FlowDebugItem(message));

            if(message is DecisionsFramework.Design.Flow.Service.Debugging.Events.FlowDataUpdateEvent)
            {
                session.FlowData = (DecisionsFramework.Design.Flow.Service.Debugging.Events.FlowDataUpdateEvent)message;

                // Other sessions only keep the new data; SelectSession renders it when one of them
                // is picked.
                if (CurrentSession == session)
                {
                    rich.Document.Blocks.Clear();

                    string pendingText = BuildFlowDataText(session.FlowData);
                    NorbeTix.UI.Controls.RichText.RichAreaUtils.SetHtml(rich, pendingText ?? string.Empty);
                }
            }
            else if (message is DecisionsFramework.Design.Flow.Service.Debugging.StepRunEvent)
            {
                DecisionsFramework.Design.Flow.Service.Debugging.StepRunEvent evt = (DecisionsFramework.Design.Flow.Service.Debugging.StepRunEvent)message;
                // The running step is stored on the session even when it is not shown, so
                // SelectSession can highlight it later.
                session.RunningStepId = evt.StepId;

                if (CurrentSession == session )
                {
                    // Events from a subflow carry that subflow's FlowID, so the diagram switches
                    // to that flow before the step is highlighted.
                    if(evt.FlowID != diagram.FlowId)
                    {
                        diagram.Initialize(evt.FlowID);
                    }

                    diagram.OnStepRun(evt.StepId);
                }
            }
            else if(message is DecisionsFramework.Design.Flow.Service.Debugging.OutcomeFollowedEvent)
            {
                DecisionsFramework.Design.Flow.Service.Debugging.OutcomeFollowedEvent evt = (DecisionsFramework.Design.Flow.Service.Debugging.OutcomeFollowedEvent)message;
                // StepDone keeps the event on the session, and SelectSession replays these through
                // DoneSteps when the session is picked again.
                session.StepDone(evt);

                if (CurrentSession == session)
                {
                    if(evt.FlowID != diagram.FlowId)
                    {
                        diagram.Initialize(evt.FlowID);
                    }

                    // A null Outcomes array is treated as empty, so OnStepRan then receives an
                    // empty list of outcome names.
                    diagram.OnStepRan(evt.FlowStepId, (evt.Outcomes ?? new DecisionsFramework.Design.Flow.Service.Debugging.Events.Outcome[0]).Select(o => o.OutcomeName).ToArray<string>());
                }
            }
            else if (message is DecisionsFramework.Design.Flow.Service.Debugging.Events.FlowPersistenceFolderEvent)
            {
                Action updateData = null;
                DecisionsFramework.Design.Flow.Service.Debugging.Events.FlowPersistenceFolderEvent folderMessage = (DecisionsFramework.Design.Flow.Service.Debugging.Events.FlowPersistenceFolderEvent)message;
                // The folder id is stored for every session, while tabs are built only for the
                // shown one; SelectSession loads the stored id into the shared folder view later.
                session.PersistentFolderId = folderMessage.FolderId;

                if (CurrentSession == session)
                {
                    // The folder view data is fetched on a background thread started by
                    // StartSafeThread, while AddTabs and the list insert are sent to the UI
                    // thread. Each folder event for the shown session adds one more view and its
                    // tabs.
                    if (updateData == null)
						updateData = delegate()
						{
                        if(folderTabbedViews == null)
                        {
                            folderTabbedViews = new System.Collections.Generic.List<Welnotec.Controls.General.Browser.FolderTabbedView>();
                        }

                        Welnotec.Controls.General.Browser.FolderTabbedView newFolderTabbedView = new Welnotec.Controls.General.Browser.FolderTabbedView();
                        newFolderTabbedView.TabsHost = tabPages;
                        newFolderTabbedView.FolderId = folderMessage.FolderId;
                        newFolderTabbedView.ShowAlternateViews = true;
                        newFolderTabbedView.PageTabNamePrefix = "Folder: ";
                        newFolderTabbedView.FolderViewData = NorbeTix.UI.LocalServices.LocalServicesHelper.CachingService.GetFolderViewData(folderMessage.FolderId);
                        SilverDispatcher.Send(() => newFolderTabbedView.AddTabs());
                        SilverDispatcher.Send(() => folderTabbedViews.Add(newFolderTabbedView));
						};
                    SilverDispatcher.StartSafeThread(updateData);
                }
            }
            else if (message is DecisionsFramework.Design.Flow.Service.Debugging.FlowPausedEvent)
            {
                DecisionsFramework.Design.Flow.Service.Debugging.FlowPausedEvent evt = (DecisionsFramework.Design.Flow.Service.Debugging.FlowPausedEvent)message;

                // Only a pause in the shown session sets paused; a pause in another session leaves
                // the flag and the dialog untouched.
                if (CurrentSession == session)
                {
                    paused = true;

                    // Without a context id only the flag is set, and a later Start click resumes
                    // with whatever context id was stored before.
                    if (!string.IsNullOrEmpty(evt.ContextId))
                    {
                        flowStateDataContextId = evt.ContextId;
                        SilverDispatcher.SafeSend(ShowPauseFlowDialog, session.FlowTrackingId, flowStateDataContextId);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the resume dialog. Reached on the UI thread, it restarts itself on a worker thread
        /// and returns; from the worker it sends dialog creation back to the UI thread. Confirming
        /// the dialog resumes the run with the same tracking and context ids on another worker;
        /// closing it without confirming leaves the run paused, and the Start button can still
        /// resume it.
        /// </summary>
        private void ShowPauseFlowDialog(string flowTrackingId, string contextId)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ShowPauseFlowDialog, flowTrackingId, contextId);
                return;
            }

            SilverDispatcher.SafeSend(new Action(delegate()
            {
                PauseFlowDialog pauseFlowDialog = new PauseFlowDialog(this.flowId);
                pauseFlowDialog.SetEditingContext(contextId);
                pauseFlowDialog.Closed += delegate(object sender, System.EventArgs e)
                {
                    if (pauseFlowDialog.IsConfirmed)
                    {
                        //start thread
                        SilverDispatcher.StartThread(this.ResumeExecution, flowTrackingId, contextId);
                    }
                };
                pauseFlowDialog.Show();
            }));
        }

        /// <summary>
        /// Starts a new run, called on a worker thread from OnStartButtonClick. A fresh GUID
        /// becomes the top-level tracking id and the session key. On the UI thread the session is
        /// put at the top of the list, selected and shown, and StartFlow is called; afterwards the
        /// id is registered with ClientEventsHandler. Any exception goes to a popup.
        /// </summary>
        private void StartExecution()
        {
            try
            {
                string topFlowTrackingId = Guid.NewGuid().ToString();
                FlowDebugSession session = new FlowDebugSession(topFlowTrackingId);

                SilverDispatcher.Send(delegate(FlowDebugSession s)
                {
                    // we don't want to receive SelectionChanged event while the new session gets added, we select it ourselves
                    comboBoxSessions.SelectionChanged -= SelectedSessionChanged;
                    sessions.Insert(0, s);
                    comboBoxSessions.SelectedIndex = 0;
                    comboBoxSessions.SelectionChanged += SelectedSessionChanged;
                    SelectSession(s);

                    // Called from the UI thread, StartFlow moves itself to a worker, so the
                    // service calls for inputs and start do not block the UI.
                    StartFlow(topFlowTrackingId);
                }, session); // we need to do it synchronously to make sure we're using correct session on completed
                // register to specific TrackingId, so if we lose connection, we will cather up on missed events
                NorbeTix.UI.Core.ClientEventsHandler.Register(topFlowTrackingId, BUS_NAME);
            }
            catch (Exception ex)
            {
                ShowFlowError("Flow Error", "Error while Executing the Flow", ex);
            }
        }

        /// <summary>
        /// Decides whether the run needs inputs, on a worker thread. With IgnoreInputs set, or when
        /// the flow declares no inputs, it starts at once with no editing context. Otherwise it
        /// registers an input context, looks up the flow registration for its folder (an unknown
        /// flow id throws), and opens the input dialog on the UI thread; only a confirmed dialog
        /// starts the run, and a cancelled one leaves the session listed but not started.
        /// </summary>
        private void StartFlow(string flowTrackingId)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(StartFlow, flowTrackingId); 
                return;
            }

            DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient debugService = new DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient();
            DecisionsFramework.Design.Flow.Mapping.DataDescription[] inputs = debugService.GetFlowInputs(NorbeTix.UI.SilverServices.Context, flowId);
            if (IgnoreInputs || DecisionsFramework.Utilities.ArrayUtilities.IsEmpty(inputs))
            {
                StartFlow(flowTrackingId, null); 
                return;
            }

            string contextId = debugService.RegisterContextProviderForInputs(NorbeTix.UI.SilverServices.Context, flowId);
            DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementRegistration elementRegistration = NorbeTix.UI.SilverServices.ConfigSerivce.GetByID(NorbeTix.UI.SilverServices.Context, this.flowId);
            if (elementRegistration == null)
                throw new Exception(string.Format("flowId = '{0}' does not exist", this.flowId));

            SilverDispatcher.Send(delegate()
            {
                EditFlowInputDialog flowInputsDialog = new EditFlowInputDialog(true, "Run", this.flowId, elementRegistration.EntityFolderID);
                flowInputsDialog.SetEditingContext(contextId);
                flowInputsDialog.Closed += delegate(object sender, System.EventArgs e)
                {
                    if (flowInputsDialog.IsConfirmed)
                    {
                        //start thread
                        StartFlow(flowTrackingId, contextId);
                    }
                };
                flowInputsDialog.Show();
            });
        }

        /// <summary>
        /// Starts the run on a worker thread for an existing session, returning with a logged error
        /// when the session is gone. It uses RunFlowWithTrackingIdCallback if set, else the
        /// editing-data start when a context exists, else the plain start. The returned instruction
        /// goes to StartForm on the UI thread. Any failure is logged and handled as fatal, which
        /// removes the session and shows a popup.
        /// </summary>
        private void StartFlow(string flowTrackingId, string editingContext)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(StartFlow, flowTrackingId, editingContext); 
                return;
            }

            FlowDebugSession session = sessions.FirstOrDefault(s => s.FlowTrackingId == flowTrackingId);
            if (session == null)
            {
                log.LogError(null, "no session for the running flow '"+flowTrackingId+"'");
                return;
            }

            DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient debugService = new DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient();

            DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionStateInstruction instruction = null;

            try
            {
                if(RunFlowWithTrackingIdCallback == null)
                {
                    if (editingContext != null)
                        instruction = debugService.StartFlowWithEditingDataAndTrackingId(NorbeTix.UI.SilverServices.Context, flowId, editingContext, flowTrackingId);
                    else
                        instruction = debugService.StartFlowWithTrackingId(NorbeTix.UI.SilverServices.Context, flowId, flowTrackingId);
                }
                else
                {
                    instruction = this.RunFlowWithTrackingIdCallback(NorbeTix.UI.SilverServices.Context, flowId, flowTrackingId);
                }
                // The same call RefreshEvents makes on each poll is issued once here, before the
                // instruction is processed.
                NorbeTix.UI.Core.ClientEventsHandler.GetNow();

                // synchronously here to guarantee correct session
                SilverDispatcher.Send(StartForm, instruction);
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, "error running flow '"+(flowId?? "")+"'");
                HandleSessionException(session, ex, true);
            }
        }

        /// <summary>
        /// Asks the service to pause the run; the resulting pause event arrives later through the
        /// bus and sets paused. A failure shows a popup.
        /// </summary>
        private void PauseExecution(string flowTrackingId)
        {
            DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient service = new DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient();

            try
            {
                service.PauseExecution(NorbeTix.UI.SilverServices.Context, flowTrackingId);
            }
            catch (Exception ex)
            {
                ShowFlowError("Flow Pause Error", "Error while Flow is Paused", ex);
            }
        }

        /// <summary>
        /// paused is cleared before the service call, whatever its outcome, so the next Start click
        /// starts a new run rather than retrying the resume.
        /// </summary>
        private void ResumeExecution(string flowTrackingId, string flowStateDataContextId)
        {
            paused = false;
            DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient service = new DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient();

            try
            {
                service.ResumeExecution(NorbeTix.UI.SilverServices.Context, flowTrackingId, flowStateDataContextId);
            }
            catch (Exception ex)
            {
                ShowFlowError("Flow Resume Error", "Error when Flow is Resumed", ex);
            }
        }

        /// <summary>
        /// One-argument overload so SilverDispatcher.StartThread can pass just the tracking id;
        /// errors are shown to the user.
        /// </summary>
        private void StopDebugging(string flowTrackingId)
        {
            StopDebugging(flowTrackingId, true);
        }

        /// <summary>
        /// Stops flow debugger of a flow (corresponding to a given flow tracking id)
        /// </summary>
        /// <param name="flowTrackingId">flow tracking id of a flow to stop</param>
        /// <param name="displayErrors">should display any errors on UI thread</param>
        private void StopDebugging(string flowTrackingId, bool displayErrors)
        {
            DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient service = new DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugServiceClient();

            try
            {
                service.StopDebugging(NorbeTix.UI.SilverServices.Context, flowTrackingId);
            }
            catch (Exception ex)
            {
                if (displayErrors)
                {
                    ShowFlowError("Flow Debugging Error", "Error while Stopping the Flow Debugging", ex);
                }
                NorbeTix.UI.Logging.Extenders.LogFatal(ex);
            }
        }

        /// <summary>
        /// Starts the poll loop on a plain background thread, guarded by the flag so repeated calls
        /// never start a second loop.
        /// </summary>
        private void StartRefreshEvents()
        {
            if (!refreshEventsRunning)
            {
                refreshEventsRunning = true;
                new System.Threading.Thread(RefreshEvents).Start();
            }
        }

        private void StopRefreshEvents()
        {
            refreshEventsRunning = false;
        }

        /// <summary>
        /// Poll loop: while the flag stays set it calls GetNow whenever at least one session is
        /// unfinished, then sleeps REFRESH_EVENTS_INTERVAL. After StopRefreshEvents it ends within
        /// one interval; it reads the session list from this non-UI thread.
        /// </summary>
        private void RefreshEvents()
        {
            while (refreshEventsRunning)
            {
                if (sessions != null && sessions.Any(session => !session.IsCompleted))
                {
                    NorbeTix.UI.Core.ClientEventsHandler.GetNow();
                }

                System.Threading.Thread.Sleep(REFRESH_EVENTS_INTERVAL);
            }
        }

        /// <summary>
        /// Acts on the first instruction of a run, on the UI thread. A completed instruction just
        /// finishes the session. An exception instruction is turned into an ExceptionEvent and fed
        /// through ReceiveDebugEvent so it lists like a bus event, then finishes the session. Any
        /// other instruction opens a new form controller in the Form tab and stores it on the
        /// session, so switching back to this session restores it.
        /// </summary>
        private void StartForm(DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionStateInstruction instruction)
        {
            if(instruction is DecisionsFramework.Design.Flow.Service.Execution.FlowCompletedInstruction)
                ProcessInstruction(instruction);
            else if (instruction is DecisionsFramework.Design.Flow.Service.Execution.ExceptionResultInstruction)
            {
                DecisionsFramework.Design.Flow.Service.Execution.ExceptionResultInstruction exceptionInstruction = (DecisionsFramework.Design.Flow.Service.Execution.ExceptionResultInstruction)instruction;

                DecisionsFramework.Design.Flow.Service.Debugging.ExceptionEvent message = new DecisionsFramework.Design.Flow.Service.Debugging.ExceptionEvent();
                message.FlowTrackingID = exceptionInstruction.FlowTrackingId;
                // Both tracking id fields get the instruction's id so GetTopFlowTrackingId inside
                // ReceiveDebugEvent finds the same session.
                message.FullFlowTrackingID = exceptionInstruction.FlowTrackingId;
                message.ExceptionName = exceptionInstruction.ExceptionMessage;
                message.ExceptionStackTrace = exceptionInstruction.ExceptionText;
                // An empty FlowID marks this event as built locally; SelectSession skips the
                // diagram switch for it.
                message.FlowID = string.Empty;
                message.EventTime = DateTime.Now;

                ReceiveDebugEvent(message);

                ProcessInstruction(instruction);
            }
            else
            {
                // Handlers are detached from any form already shown so it can no longer raise
                // events into this window once replaced.
                CloseCurrentForm();

                FormDebugSurfaceController formController = new FormDebugSurfaceController();
                formController.HorizontalAlignment = HorizontalAlignment.Stretch;
                formController.VerticalAlignment = VerticalAlignment.Stretch;

                formPresenter.Content = formController;
                formController.Completed += ProcessInstruction;
                formController.FormShown += FormShown;
                formController.PropertyChanged += FormSurfacePropertyChanged;
                // Handlers are attached before Initialize because Initialize processes the
                // instruction at once, and its FormShown event selects the Form tab.
                formController.Initialize(instruction);

                tabForm.Visibility = System.Windows.Visibility.Visible;

                // get top level flow tracking id (to which this event corresponds)
                string topFlowTrackingId = GetTopFlowTrackingId(instruction.FlowTrackingId);

                FlowDebugSession session = sessions.FirstOrDefault(s => s.FlowTrackingId == topFlowTrackingId);
                if (session == null)
                {
                    log.LogError(null, "no session for the running flow '"+topFlowTrackingId+"'");
                    return;
                }

                // If no session matches, the form stays on screen but is not stored, so it is lost
                // on the next session switch.
                session.FormSurface = formController;
            }
        }

        /// <summary>
        /// Reduces a full tracking id to its top-level part: colons become dots and the text before
        /// the first dot is kept. For example "abc:def.ghi" becomes "abc.def.ghi" and then "abc";
        /// an id with neither separator is returned unchanged.
        /// </summary>
        private string GetTopFlowTrackingId(string FullFlowTrackingId)
        {
            FullFlowTrackingId = FullFlowTrackingId.Replace(':', '.');
            if (FullFlowTrackingId.Contains('.'))
                return FullFlowTrackingId.Split('.')[0];
            return FullFlowTrackingId;
        }

        /// <summary>
        /// Marks a run finished, from StartForm or from a form controller's Completed event. The
        /// session loses its form and running step; if it is the shown session, the form is
        /// detached and removed, the Form tab hidden and the Diagram tab selected. A missing
        /// session is logged and ignored.
        /// </summary>
        private void ProcessInstruction(DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionStateInstruction instruction)
        {
            // get top level flow tracking id (to which this event corresponds)
            string topFlowTrackingId = GetTopFlowTrackingId(instruction.FlowTrackingId);

            FlowDebugSession session = sessions.FirstOrDefault(candidate => candidate.FlowTrackingId == topFlowTrackingId);
            if (session == null)
            {
                log.LogError(null, "no session for the running flow '"+topFlowTrackingId+"'");
                return;
            }

            session.IsCompleted = true;
            session.FormSurface = null;
            session.RunningStepId = null;

            if (CurrentSession == session)
            {
                CloseCurrentForm();
                formPresenter.Content = null;

                tabForm.Visibility = System.Windows.Visibility.Collapsed;
                tabDiagram.IsSelected = true;
            }
        }

        /// <summary>
        /// Raised after a form controller has handled a non-final instruction, bringing the Form
        /// tab to the front.
        /// </summary>
        private void FormShown()
        {
            tabForm.IsSelected = true;
        }

        /// <summary>
        /// Only detaches this window's handlers from the shown controller; the presenter content is
        /// left for the caller to replace or clear.
        /// </summary>
        private void CloseCurrentForm()
        {
            FormDebugSurfaceController formController = formPresenter.Content as FormDebugSurfaceController;
            if (formController != null)
            {
                formController.Completed -= ProcessInstruction;
                formController.FormShown -= FormShown;
                formController.PropertyChanged -= FormSurfacePropertyChanged;
                formController = null;
            }
        }

        /// <summary>
        /// Mirrors the shown form's title and size onto its tab and container, ignoring senders not
        /// currently shown, such as a stored surface of another session. An infinite dimension
        /// means stretch with an automatic size; a finite one pins the container to the left or top
        /// with that size. For example width 400 and infinite height give a 400-wide container at
        /// the left that stretches vertically.
        /// </summary>
        private void FormSurfacePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            FormDebugSurfaceController formController = sender as FormDebugSurfaceController;
            if (formController == null || formController != formPresenter.Content) // nothing to handle
                return;

            if (args.PropertyName == "WindowTitle")
            {
                string title = formController.WindowTitle;
                // An empty or whitespace title leaves the header as "Form"; a title of "Order"
                // gives "Form : Order".
                tabForm.Header = string.IsNullOrWhiteSpace(title)?
                    "Form" : string.Format("Form : {0}", title);
            }
            else if (args.PropertyName == "WindowSize")
            {
                Size size = formController.WindowSize;
                if (Double.IsInfinity(size.Width))
                {
                    formPresenterContainer.HorizontalAlignment = HorizontalAlignment.Stretch;
                    formPresenterContainer.Width = Double.NaN;
                }
                else
                {
                    formPresenterContainer.HorizontalAlignment = HorizontalAlignment.Left;
                    formPresenterContainer.Width = size.Width;
                }

                if (Double.IsInfinity(size.Height))
                {
                    formPresenterContainer.VerticalAlignment = VerticalAlignment.Stretch;
                    formPresenterContainer.Height = Double.NaN;
                }
                else
                {
                    formPresenterContainer.VerticalAlignment = VerticalAlignment.Top;
                    formPresenterContainer.Height = size.Height;
                }
            }
        }

        /// <summary>
        /// A null selection, which occurs when the list is emptied, is ignored.
        /// </summary>
        private void SelectedSessionChanged(object sender, SelectionChangedEventArgs e)
        {
            FlowDebugSession selectedSession = comboBoxSessions.SelectedItem as FlowDebugSession;
            if (selectedSession == null) // nothing to handle
                return;

            SelectSession(selectedSession);
        }

        /// <summary>
        /// Rebuilds every control for the given session: it moves the Messages handler, rebuilds
        /// the event list, switches the diagram to the last event's flow, replays finished steps
        /// and the running step, clears all folder tabs and reloads the session's folder in the
        /// background, restores or hides its form, and re-renders its flow data. Any exception is
        /// logged and rethrown.
        /// </summary>
        private void SelectSession(FlowDebugSession session)
        {
            try
            {
                this.log.LogDebug(null, "restoring messages list for session {0}", session == null ? "<null>" : session.FlowTrackingId);

                // The handler must leave the old list before session changes, or events of the
                // previous session would keep altering the shown list.
                if (Messages != null)
                    Messages.CollectionChanged -= OnMessagesCollectionChanged;
                this.session = session; // first, actually build the events list
                if (Messages != null)
                    Messages.CollectionChanged += OnMessagesCollectionChanged;
                // Called with no arguments, so the whole list is rebuilt from the new session's
                // messages and its last item selected.
                UpdateDisplayedEvents();

                // set current diagram being displayed to the control and highlight last finished step
                if (session.Messages != null && session.Messages.Count > 0 && session.Messages[session.Messages.Count - 1].DebugEvent.FlowID != diagram.FlowId
                    && !string.IsNullOrEmpty(session.Messages[session.Messages.Count - 1].DebugEvent.FlowID)) // a locally built exception event has no flow
                {
                    diagram.Initialize(session.Messages[session.Messages.Count - 1].DebugEvent.FlowID);
                }

                this.log.LogDebug(null, "restoring flow diagram for session {0}", session == null ? "<null>" : session.FlowTrackingId);
                // Marks are cleared first, then finished steps are replayed in their recorded
                // order and the running step highlighted last.
                diagram.UnMarkSteps();
                if (session != null)
                {
                    foreach (DecisionsFramework.Design.Flow.Service.Debugging.OutcomeFollowedEvent doneEvent in session.DoneSteps)
                    {
                        diagram.OnStepRan(doneEvent.FlowStepId, (doneEvent.Outcomes ?? new DecisionsFramework.Design.Flow.Service.Debugging.Events.Outcome[0]).Select(o => o.OutcomeName).ToArray<string>());
                    }
                    diagram.OnStepRun(session.RunningStepId);
                }

                this.log.LogDebug(null, "restoring persistent folder view for session {0}", session == null ? "<null>" : session.FlowTrackingId);
                // The shared view and every per-event view lose their tabs, so no folder of the
                // previous session stays visible.
                folderTabbedView.RemoveTabs();
                folderTabbedView.FolderViewData = null;

                if (folderTabbedViews != null)
                {
                    foreach (Welnotec.Controls.General.Browser.FolderTabbedView fv in folderTabbedViews)
                    {
                        fv.RemoveTabs();
                        fv.FolderViewData = null;
                    }
                }
                    

                // Folder data is fetched on a worker thread, and only AddTabs is sent back to the
                // UI thread.
                if(session != null && !string.IsNullOrEmpty(session.PersistentFolderId) )
                {
                    Action updateData = delegate()
                    {
                        folderTabbedView.FolderId = session.PersistentFolderId;
                        folderTabbedView.FolderViewData = NorbeTix.UI.LocalServices.LocalServicesHelper.CachingService.GetFolderViewData(session.PersistentFolderId);
                        SilverDispatcher.Send(() => folderTabbedView.AddTabs());
                    };
                    SilverDispatcher.StartThread(updateData);
                }

                this.log.LogDebug(null, "restoring form surface for session {0}", session == null ? "<null>" : session.FlowTrackingId);

                // Handlers are detached from the outgoing form before the stored surface of the
                // new session is shown and hooked up again.
                CloseCurrentForm();

                if (session != null && session.FormSurface != null)
                {
                    formPresenter.Content = session.FormSurface;
                    session.FormSurface.Completed += ProcessInstruction;
                    session.FormSurface.FormShown += FormShown;
                    session.FormSurface.PropertyChanged += FormSurfacePropertyChanged;
                    tabForm.Visibility = System.Windows.Visibility.Visible;
                    tabForm.IsSelected = true;
                }
                else
                {
                    formPresenter.Content = null;

                    if(tabForm.Visibility == System.Windows.Visibility.Visible)
                    {
                        tabForm.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    // When the selected page is missing or was just collapsed, such as the hidden
                    // Form tab, the Diagram tab is selected instead.
                    if(tabPages.SelectedItem == null || ((TabItem)tabPages.SelectedItem).Visibility == System.Windows.Visibility.Collapsed)
                        tabDiagram.IsSelected = true;
                }

                rich.Document.Blocks.Clear();
                string flowDataText = BuildFlowDataText(session.FlowData);
                NorbeTix.UI.Controls.RichText.RichAreaUtils.SetHtml(rich, flowDataText ?? string.Empty);
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, "error selecting session");
                throw;
            }
        }

        /// <summary>
        /// Fixed key for IPersistPopupSize, so every debugger window shares one stored size.
        /// </summary>
        public string WindowId
        {
            get { return "FlowDebugger"; }
        }

        /// <summary>
        /// Tracking id of the session picked in the combo box, or null when nothing is picked; the
        /// toolbar handlers do nothing in that case.
        /// </summary>
        private string CurrentFlowTrackingId
        {
            get
            {
                string result = null;

                FlowDebugSession item = comboBoxSessions.SelectedItem as FlowDebugSession;
                if (item != null)
                    result = item.FlowTrackingId;

                return result;
            }
        }

        public int StepRunEventsCount
        {
            get { return (int)GetValue(StepRunEventsCountProperty); }
            set { SetValue(StepRunEventsCountProperty, value); }
        }

        public int StepOutcomeEventsCount
        {
            get { return (int)GetValue(StepOutcomeEventsCountProperty); }
            set { SetValue(StepOutcomeEventsCountProperty, value); }
        }

        public int StepCommentEventsCount
        {
            get { return (int)GetValue(StepCommentEventsCountProperty); }
            set { SetValue(StepCommentEventsCountProperty, value); }
        }

        public int StepPauseEventsCount
        {
            get { return (int)GetValue(StepPauseEventsCountProperty); }
            set { SetValue(StepPauseEventsCountProperty, value); }
        }

        public int StepExceptionEventsCount
        {
            get { return (int)GetValue(StepExceptionEventsCountProperty); }
            set { SetValue(StepExceptionEventsCountProperty, value); }
        }

        #endregion Private methods

        #region Event handlers

        /// <summary>
        /// When paused, resumes the selected run with the stored pause context on a worker thread.
        /// Otherwise it shows the Events tab, hides the start overlay, reveals the toolbar and
        /// presenter, and starts a new run through StartExecution on a worker thread.
        /// </summary>
        private void OnStartButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (paused)
            {
                string topFlowTrackingId = CurrentFlowTrackingId;
                if(topFlowTrackingId == null)
                    return;

                SilverDispatcher.StartThread(ResumeExecution, topFlowTrackingId, flowStateDataContextId);
                return;
            }
            
            // Clearing the selection first makes the next line raise SelectionChanged with
            // tabEvents added even if it was already selected, so the events toolbar is shown.
            tabControls.SelectedIndex = -1;
            tabEvents.IsSelected = true;

            StartFlowOverlay.Visibility = System.Windows.Visibility.Collapsed;
            FlowDebuggerToolbar.Visibility = System.Windows.Visibility.Visible;
            FlowDebuggerPresenter.Visibility = System.Windows.Visibility.Visible;

            SilverDispatcher.StartThread(StartExecution);
        }

        /// <summary>
        /// Pauses the selected run on a worker thread; nothing happens with no selection.
        /// </summary>
        private void OnPauseButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            string topFlowTrackingId = CurrentFlowTrackingId;
            if(topFlowTrackingId == null)
                return;
            
            SilverDispatcher.StartThread(PauseExecution, topFlowTrackingId);
        }

        /// <summary>
        /// Stops the selected run on a worker thread with errors shown.
        /// </summary>
        private void OnStopButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            string topFlowTrackingId = CurrentFlowTrackingId;
            if (topFlowTrackingId == null)
                return;

            SilverDispatcher.StartThread(StopDebugging, topFlowTrackingId);
        }

        /// <summary>
        /// Switches the toolbar panel to match the tab being selected; other tabs leave it
        /// unchanged.
        /// </summary>
        private void OnTabControlsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Contains(tabEvents))
            {
                ShowEventsControls();
            }
            else if (e.AddedItems.Contains(tabBreakpoints))
            {
                ShowBreakpointsControls();
            }
        }

        /// <summary>
        /// Rebuilds the diagram marks up to the selected event. The diagram switches flow only when
        /// the selected item is a step event of another flow. It then walks the shown list from the
        /// top through the selected item, marking each outcome event's step as ran and remembering
        /// the last step id from outcome, run or exception events, and highlights that step. For
        /// example with Run A, Outcome A, Run B: selecting Run B marks A ran and highlights B.
        /// </summary>
        private void UpdateDiagramFromSelectedItem()
        {
            // highlight diagram steps according to selected message
            if (eventsList.SelectedItem == null)
                return;

            Diagram.FlowDebugItem selectedEvent = (Diagram.FlowDebugItem)eventsList.SelectedItem;
            if (diagram.FlowId != selectedEvent.DebugEvent.FlowID && (selectedEvent.DebugEvent is DecisionsFramework.Design.Flow.Service.Debugging.OutcomeFollowedEvent ||
                selectedEvent.DebugEvent is DecisionsFramework.Design.Flow.Service.Debugging.StepRunEvent))
            {
                diagram.Initialize(selectedEvent.DebugEvent.FlowID);
            }

            diagram.UnMarkSteps();

            // The walk uses the filtered list, so events of hidden kinds add no marks.
            foreach (Diagram.FlowDebugItem item in eventsList.Items)
            {
                if (item.DebugEvent is DecisionsFramework.Design.Flow.Service.Debugging.OutcomeFollowedEvent || item.DebugEvent is DecisionsFramework.Design.Flow.Service.Debugging.StepRunEvent)
                {
                    string stepId = item.DebugEvent is DecisionsFramework.Design.Flow.Service.Debugging.OutcomeFollowedEvent ?
                        ((DecisionsFramework.Design.Flow.Service.Debugging.OutcomeFollowedEvent)item.DebugEvent).FlowStepId :
                        ((DecisionsFramework.Design.Flow.Service.Debugging.StepRunEvent)item.DebugEvent).StepId;

                    lastSelectedStepId = stepId;

                    if (item.DebugEvent is DecisionsFramework.Design.Flow.Service.Debugging.OutcomeFollowedEvent)
                    {
                        DecisionsFramework.Design.Flow.Service.Debugging.OutcomeFollowedEvent doneEvent = (DecisionsFramework.Design.Flow.Service.Debugging.OutcomeFollowedEvent)item.DebugEvent;
                        diagram.OnStepRan(doneEvent.FlowStepId, (doneEvent.Outcomes ?? new DecisionsFramework.Design.Flow.Service.Debugging.Events.Outcome[0]).Select(o => o.OutcomeName).ToArray<string>());
                    }
                }
                if (item.DebugEvent is DecisionsFramework.Design.Flow.Service.Debugging.ExceptionEvent)
                    lastSelectedStepId = ((DecisionsFramework.Design.Flow.Service.Debugging.ExceptionEvent)item.DebugEvent).StepId;

                if (item == selectedEvent)
                {
                    break;
                }
            }
            if(lastSelectedStepId != null)
                diagram.OnStepRun(lastSelectedStepId);
        }

        /// <summary>
        /// Shows every public property of the selected event's runtime type as HTML, through
        /// reflection and GetValueString, then updates the diagram. A reflection error becomes an
        /// Error paragraph instead of failing. With no selection the details area gets an empty
        /// body and the title keeps its last value.
        /// </summary>
        private void OnCurrentMessageChanged(object sender, SelectionChangedEventArgs e)
        {
            Diagram.FlowDebugItem selectedItem = (Diagram.FlowDebugItem)eventsList.SelectedItem;
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

            strBuilder.Append("<html><body>");
            if (selectedItem != null)
            {
                flowStepDataDecorator.Title = string.Format("Selected Flow Step Data: {0}", selectedItem.Label);

                try
                {
                    System.Reflection.PropertyInfo[] properties = selectedItem.DebugEvent.GetType().GetProperties();
                    for (int i = 0; i < properties.Length; i++)
                    {
                        System.Reflection.PropertyInfo propertyInfo = properties[i];
                        strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">{0}: </span>", propertyInfo.Name);
                        object propValue = propertyInfo.GetValue(selectedItem.DebugEvent, new object[0]);
                        strBuilder.AppendFormat("<span>{0}</span></p> ", GetValueString(propValue));
                    }
                }
                catch (Exception ex)
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Error: </span><span>{0}</span></p> ", ex.ToString());
                }

                UpdateDiagramFromSelectedItem();
            }
            strBuilder.Append("</body></html>");
            NorbeTix.UI.Controls.RichText.RichAreaUtils.SetHtml(richData, strBuilder.ToString());
        }

        /// <summary>
        /// Turns a property value into display text. Null returns null, which AppendFormat prints
        /// as empty. An array gives one line per element as "[index] value", using OutcomeData for
        /// Outcome elements; an array of "x" and "y" gives "[0] x" and "[1] y" on separate lines.
        /// Anything else uses its own string form.
        /// </summary>
        private string GetValueString(object value)
        {
            if (value == null)
                return null;

            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            if (value.GetType().IsArray)
            {
                System.Array arr = (System.Array)value;
                for (int i = 0; i < arr.GetLength(0); i++)
                {
                    object el = arr.GetValue(i);
                    if (el is DecisionsFramework.Design.Flow.Service.Debugging.Events.Outcome)
                    {
                        DecisionsFramework.Design.Flow.Service.Debugging.Events.Outcome outcome = (DecisionsFramework.Design.Flow.Service.Debugging.Events.Outcome)el;
                        strBuilder.AppendFormat("[{0}] {1}", i, outcome.OutcomeData ?? "");
                    }
                    else
                    {
                        strBuilder.AppendFormat("[{0}] {1}", i, el ?? "");
                    }
                    strBuilder.AppendLine();
                }
            }
            else
                strBuilder.Append(value);

            return strBuilder.ToString();
        }

        /// <summary>
        /// Reacts to changes in the shown session's Messages on the UI thread. Counts are always
        /// recomputed from the whole list, while the shown list is updated only with the new and
        /// old items.
        /// </summary>
        private void OnMessagesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(OnMessagesCollectionChanged, sender, e); // we use Send to ensure order
                return;
            }

            UpdateEventsStatistics();
            // A Reset change carries no new or old items, so both arguments are null and the shown
            // list is rebuilt completely.
            UpdateDisplayedEvents(e.NewItems == null ? null : e.NewItems.OfType<Diagram.FlowDebugItem>(), e.OldItems == null ? null : e.OldItems.OfType<Diagram.FlowDebugItem>());
        }

        /// <summary>
        /// Keeps the filter button in step with its checkbox and rebuilds the list; the four
        /// handlers below work the same way for their own kinds. Nothing happens when the matching
        /// button is absent.
        /// </summary>
        private void OnStepRunDisplayChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (stepRunEventButton != null)
            {
                stepRunEventButton.EventsEnabled = chkStepRunDisplay.IsChecked.Value;
                UpdateDisplayedEvents();
            }
        }

        private void OnStepOutcomeDisplayChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (stepOutcomeEventButton != null)
            {
                stepOutcomeEventButton.EventsEnabled = chkStepOutcomeDisplay.IsChecked.Value;
                UpdateDisplayedEvents();
            }
        }

        private void OnStepCommentDisplayChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (stepCommentEventButton != null)
            {
                stepCommentEventButton.EventsEnabled = chkStepCommentDisplay.IsChecked.Value;
                UpdateDisplayedEvents();
            }
        }

        private void OnStepPauseDisplayChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (stepPauseEventButton != null)
            {
                stepPauseEventButton.EventsEnabled = chkStepPauseDisplay.IsChecked.Value;
                UpdateDisplayedEvents();
            }
        }

        private void OnStepExceptionDisplayChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (stepExceptionEventButton != null)
            {
                stepExceptionEventButton.EventsEnabled = chkStepExceptionDisplay.IsChecked.Value;
                UpdateDisplayedEvents();
            }
        }

        /// <summary>
        /// Shows the events toolbar and hides the breakpoints one; the next method does the
        /// reverse.
        /// </summary>
        private void ShowEventsControls()
        {
            eventsControlsHost.Visibility = System.Windows.Visibility.Visible;
            breakpointsControlsHost.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void ShowBreakpointsControls()
        {
            eventsControlsHost.Visibility = System.Windows.Visibility.Collapsed;
            breakpointsControlsHost.Visibility = System.Windows.Visibility.Visible;
        }
        #endregion Event handlers

        /// <summary>
        /// With no arguments it resets all five counts and counts every message of the shown
        /// session; with arguments it adds the new items and subtracts the removed ones. An item
        /// with several kind flags counts toward each of them. For example three run events and one
        /// exception event give StepRunEventsCount 3 and StepExceptionEventsCount 1.
        /// </summary>
        private void UpdateEventsStatistics(IEnumerable<Diagram.FlowDebugItem> added = null, IEnumerable<Diagram.FlowDebugItem> removed = null)
        {
            if (added == null && removed == null)
            {
                StepRunEventsCount = 0;
                StepOutcomeEventsCount = 0;
                StepCommentEventsCount = 0;
                StepPauseEventsCount = 0;
                StepExceptionEventsCount = 0;

                added = Messages;
            }

            foreach (Diagram.FlowDebugItem item in added)
            {
                if (item == null)
                    continue;

                if (item.IsRunEvent)
                    StepRunEventsCount++;
                if (item.IsOutcomeEvent)
                    StepOutcomeEventsCount++;
                if (item.IsCommentEvent)
                    StepCommentEventsCount++;
                if (item.IsPauseEvent)
                    StepPauseEventsCount++;
                if (item.IsExceptionEvent)
                    StepExceptionEventsCount++;
            }
            if (removed != null)
            {
                foreach (Diagram.FlowDebugItem item in removed)
                {
                    if (item == null)
                        continue;

                    if (item.IsRunEvent)
                        StepRunEventsCount--;
                    if (item.IsOutcomeEvent)
                        StepOutcomeEventsCount--;
                    if (item.IsCommentEvent)
                        StepCommentEventsCount--;
                    if (item.IsPauseEvent)
                        StepPauseEventsCount--;
                    if (item.IsExceptionEvent)
                        StepExceptionEventsCount--;
                }
            }
        }

        /// <summary>
        /// Updates events display list. If arguments passed are null then update the whole list of events
        /// </summary>
        /// <param name="added"></param>
        /// <param name="removed"></param>
        private void UpdateDisplayedEvents(IEnumerable<Diagram.FlowDebugItem> added = null, IEnumerable<Diagram.FlowDebugItem> removed = null)
        {
            // Returns early until the layout has created all five checkboxes.
            if (chkStepRunDisplay == null || chkStepOutcomeDisplay == null || chkStepCommentDisplay == null || chkStepPauseDisplay == null || chkStepExceptionDisplay == null)
                return;

            // An unchecked or indeterminate checkbox hides its kind.
            bool showStepRun = chkStepRunDisplay.IsChecked.HasValue && chkStepRunDisplay.IsChecked.Value;
            bool showStepOutcome = chkStepOutcomeDisplay.IsChecked.HasValue && chkStepOutcomeDisplay.IsChecked.Value;
            bool showStepComment = chkStepCommentDisplay.IsChecked.HasValue && chkStepCommentDisplay.IsChecked.Value;
            bool showStepPause = chkStepPauseDisplay.IsChecked.HasValue && chkStepPauseDisplay.IsChecked.Value;
            bool showStepException = chkStepExceptionDisplay.IsChecked.HasValue && chkStepExceptionDisplay.IsChecked.Value;

            // Null items are always hidden.
            Func<Diagram.FlowDebugItem, bool> filter =
                item => item == null ||
                (item.IsRunEvent && !showStepRun) ||
                (item.IsOutcomeEvent && !showStepOutcome) ||
                (item.IsCommentEvent && !showStepComment) ||
                (item.IsPauseEvent && !showStepPause) ||
                (item.IsExceptionEvent && !showStepException);

            if (added == null && removed == null)
            {
                ObservableCollection<Diagram.FlowDebugItem> newList = new ObservableCollection<Diagram.FlowDebugItem>();
                foreach (Diagram.FlowDebugItem item in Messages)
                {
                    if (filter(item))
                        continue;

                    newList.Add(item);
                }
                eventsList.ItemsSource = newList;
                eventsList.SelectedIndex = newList.Count - 1;
                return;
            }

            ObservableCollection<Diagram.FlowDebugItem> events = eventsList.ItemsSource as ObservableCollection<Diagram.FlowDebugItem>;
            // If the list has no source yet, a new empty collection is attached so incremental
            // updates have something to add to.
            if(events == null)
                eventsList.ItemsSource = events = new ObservableCollection<Diagram.FlowDebugItem>();
            if (added != null)
                foreach (Diagram.FlowDebugItem item in added)
                {
                    if (filter(item))
                        continue;

                    events.Add(item);
                }
            if (removed != null)
                foreach (Diagram.FlowDebugItem item in removed)
                {
                    if (item != null && events.Contains(item))
                        events.Remove(item);
                }

            eventsList.SelectedIndex = events.Count - 1;
        }

        /// <summary>
        /// Finishes a failed session on the UI thread: it is marked complete and, for a fatal
        /// error, removed from the list, which also drops it from the combo box. A popup names the
        /// flow.
        /// </summary>
        private void HandleSessionException(FlowDebugSession session, Exception ex, bool isFatal)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(HandleSessionException, session, ex, isFatal);
                return;
            }

            session.IsCompleted = true;

            if (isFatal && sessions != null && sessions.Contains(session)) // if the fault was fatal, close the session all together
                sessions.Remove(session);

            ShowFlowError("Error running flow", string.Format("An error occured while debugging flow {0}", string.IsNullOrEmpty(flowId) ? string.Empty : flowId), ex);
        }

        /// <summary>
        /// Shows a flow error with the exception's message and stack; the popup is built on the UI
        /// thread (the callers run on worker threads).
        /// </summary>
        private static void ShowFlowError(string title, string description, Exception ex)
        {
            SilverDispatcher.Send(() =>
            {
                SilverErrorPopup messageBox = new SilverErrorPopup();

                messageBox.HasCloseButton = true;
                messageBox.Title = title;
                messageBox.Description = description;
                messageBox.Content = string.Format("{0}\n{1}", ex.Message, ex.StackTrace);

                messageBox.Show();
            });
        }

        /// <summary>
        /// Builds the HTML for the flow data panel. A null argument gives an empty body. Status and
        /// start time are always written; percent complete only when nonzero, so 0 percent is never
        /// shown; end and elapsed time only when State equals "Completed" exactly. Each remaining
        /// field appears only when non-empty.
        /// </summary>
        private string BuildFlowDataText(DecisionsFramework.Design.Flow.Service.Debugging.Events.FlowDataUpdateEvent flowData)
        {
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

            strBuilder.AppendLine("<html><body>");
            if (flowData != null)
            {
                strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Status: </span> <span>{0}</span></p> ", flowData.State ?? "");
                strBuilder.AppendLine();
                if (flowData.PercentComplete != 0)
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Percent Complete: </span><span>{0}</span></p> ", flowData.PercentComplete);
                    strBuilder.AppendLine();
                }
                strBuilder.AppendLine("<p></p>");
                strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Start Time: </span><span>{0}</span></p> ", flowData.StartTime);
                strBuilder.AppendLine();
                if(flowData.State == "Completed")
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">End Time: </span><span>{0}</span></p> ", flowData.EndTime);
                    strBuilder.AppendLine();
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Elapsed Time: </span><span>{0}</span></p> ", flowData.EndTime - flowData.StartTime);
                    strBuilder.AppendLine();
                }
                strBuilder.AppendLine("<p></p>");

                if (!string.IsNullOrEmpty(flowData.InitiatingUserEmail))
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Initiating User Email: </span> <span>{0}</span></p> ", flowData.InitiatingUserEmail ?? "");
                    strBuilder.AppendLine();
                }
                if (!string.IsNullOrEmpty(flowData.InitiatingUserHomeFolder))
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Initiating User Home Folder: </span> <span>{0}</span></p> ", flowData.InitiatingUserHomeFolder ?? "");
                    strBuilder.AppendLine();
                }
                if (!string.IsNullOrEmpty(flowData.InitiatingUserId))
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Initiating User Id: </span> <span>{0}</span></p> ", flowData.InitiatingUserId ?? "");
                    strBuilder.AppendLine();
                }
                if (!string.IsNullOrEmpty(flowData.FullFlowTrackingID))
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Full Flow Tracking ID: </span> <span>{0}</span></p> ", flowData.FullFlowTrackingID ?? "");
                    strBuilder.AppendLine();
                }
                if (!string.IsNullOrEmpty(flowData.FolderId))
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Folder Id: </span> <span>{0}</span></p> ", flowData.FolderId ?? "");
                    strBuilder.AppendLine();
                }
                if (!string.IsNullOrEmpty(flowData.CurrentUserId))
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Current User Id: </span> <span>{0}</span></p> ", flowData.CurrentUserId ?? "");
                    strBuilder.AppendLine();
                }
                if (!string.IsNullOrEmpty(flowData.CurrentUserHomeFolder))
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Current User Home Folder: </span> <span>{0}</span></p> ", flowData.CurrentUserHomeFolder ?? "");
                    strBuilder.AppendLine();
                }
                if (!string.IsNullOrEmpty(flowData.CurrentUserEmail))
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Current User Email: </span> <span>{0}</span></p> ", flowData.CurrentUserEmail ?? "");
                    strBuilder.AppendLine();
                }
                if (!string.IsNullOrEmpty(flowData.BaseUrlToPortal))
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Base Url To Portal: </span> <span>{0}</span></p> ", flowData.BaseUrlToPortal ?? "");
                    strBuilder.AppendLine();
                }
                if (!string.IsNullOrEmpty(flowData.UrlToFolder))
                {
                    strBuilder.AppendFormat("<p><span style=\"font-weight:bold\">Url To Folder: </span> <span>{0}</span></p> ", flowData.UrlToFolder ?? "");
                    strBuilder.AppendLine();
                }
            }

            strBuilder.AppendLine("</body></html>");
            return strBuilder.ToString();
        }

        /// <summary>
        /// Closes through the base class's Close, unlike btnCloseWindow which goes through
        /// window.Close(true).
        /// </summary>
        private void Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.Close();
        }


        /// <summary>
        /// When true, StartFlow skips the input check and dialog and starts the run with no editing
        /// context.
        /// </summary>
        public bool IgnoreInputs { get; set; }

        /// <summary>
        /// Loads the layout from its relative resource URI once and then binds each named element
        /// to its field with FindName.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/welnotec.designer;component/Flows/DebugFlowHost.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)(this.FindName("LayoutRoot"));
            this.FlowDebuggerToolbar = (System.Windows.Controls.Border)(this.FindName("FlowDebuggerToolbar"));
            this.comboBoxSessions = (System.Windows.Controls.ComboBox)(this.FindName("comboBoxSessions"));
            this.eventsControlsHost = (System.Windows.Controls.Grid)(this.FindName("eventsControlsHost"));
            this.stepRunEventButton = (NorbeTix.UI.Controls.SilverEventFilterButton)(this.FindName("stepRunEventButton"));
            this.chkStepRunDisplay = (System.Windows.Controls.CheckBox)(this.FindName("chkStepRunDisplay"));
            this.stepOutcomeEventButton = (NorbeTix.UI.Controls.SilverEventFilterButton)(this.FindName("stepOutcomeEventButton"));
            this.chkStepOutcomeDisplay = (System.Windows.Controls.CheckBox)(this.FindName("chkStepOutcomeDisplay"));
            this.stepCommentEventButton = (NorbeTix.UI.Controls.SilverEventFilterButton)(this.FindName("stepCommentEventButton"));
            this.chkStepCommentDisplay = (System.Windows.Controls.CheckBox)(this.FindName("chkStepCommentDisplay"));
            this.stepPauseEventButton = (NorbeTix.UI.Controls.SilverEventFilterButton)(this.FindName("stepPauseEventButton"));
            this.chkStepPauseDisplay = (System.Windows.Controls.CheckBox)(this.FindName("chkStepPauseDisplay"));
            this.stepExceptionEventButton = (NorbeTix.UI.Controls.SilverEventFilterButton)(this.FindName("stepExceptionEventButton"));
            this.chkStepExceptionDisplay = (System.Windows.Controls.CheckBox)(this.FindName("chkStepExceptionDisplay"));
            this.breakpointsControlsHost = (System.Windows.Controls.Grid)(this.FindName("breakpointsControlsHost"));
            this.btnCloseWindow = (System.Windows.Controls.Button)(this.FindName("btnCloseWindow"));
            this.FlowDebuggerPresenter = (System.Windows.Controls.Grid)(this.FindName("FlowDebuggerPresenter"));
            this.tabControls = (NorbeTix.UI.Controls.SilverTabControl)(this.FindName("tabControls"));
            this.tabEvents = (System.Windows.Controls.TabItem)(this.FindName("tabEvents"));
            this.eventsList = (System.Windows.Controls.ListBox)(this.FindName("eventsList"));
            this.tabBreakpoints = (System.Windows.Controls.TabItem)(this.FindName("tabBreakpoints"));
            this.breakpointsList = (System.Windows.Controls.ListBox)(this.FindName("breakpointsList"));
            this.tabPages = (NorbeTix.UI.Controls.SilverTabControl)(this.FindName("tabPages"));
            this.tabData = (System.Windows.Controls.TabItem)(this.FindName("tabData"));
            this.rich = (C1.Silverlight.RichTextBox.C1RichTextBox)(this.FindName("rich"));
            this.flowStepDataDecorator = (NorbeTix.UI.Controls.SilverDecorator)(this.FindName("flowStepDataDecorator"));
            this.richData = (C1.Silverlight.RichTextBox.C1RichTextBox)(this.FindName("richData"));
            this.tabDiagram = (System.Windows.Controls.TabItem)(this.FindName("tabDiagram"));
            this.diagram = (Welnotec.Designers.Flows.Diagram.FlowDiagram)(this.FindName("diagram"));
            this.tabForm = (System.Windows.Controls.TabItem)(this.FindName("tabForm"));
            this.formPresenterContainer = (System.Windows.Controls.Grid)(this.FindName("formPresenterContainer"));
            this.formPresenter = (System.Windows.Controls.ContentPresenter)(this.FindName("formPresenter"));
            this.StartFlowOverlay = (System.Windows.Controls.Border)(this.FindName("StartFlowOverlay"));
            this.StartFlowButton = (System.Windows.Controls.Button)(this.FindName("StartFlowButton"));
            this.Close = (System.Windows.Controls.Button)(this.FindName("Close"));
        }

        /// <summary>
        /// A form surface for debug runs that handles each instruction on the UI thread. A
        /// completed instruction raises Completed and skips the base handling; any other
        /// instruction goes to the base and then raises FormShown. DebugFlowHost listens to both to
        /// finish sessions and to select the Form tab.
        /// </summary>
        public sealed class FormDebugSurfaceController : Welnotec.Designers.Flows.Executioner.FormRunSurfaceController
        {
            public event Action<DecisionsFramework.Design.Flow.Service.Execution.FlowCompletedInstruction> Completed;
            public event Action FormShown;

            public FormDebugSurfaceController()
                : base()
            {
                this.RunsInWindow = true;
            }

            /// <summary>
            /// Processes the first instruction of a run in the same way as any later one.
            /// </summary>
            public void Initialize(DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionStateInstruction instruction)
            {
                OnReceiveResult(instruction);
            }

            /// <summary>
            /// Reached off the UI thread, it sends itself to the UI thread and returns, so the base
            /// handling and both events always run there.
            /// </summary>
            protected override void OnReceiveResult(DecisionsFramework.Design.Flow.Service.Execution.FlowExecutionStateInstruction result)
            {
                if (!SilverDispatcher.IsOnUIThread)
                {
                    SilverDispatcher.Send(OnReceiveResult, result);
                    return;
                }

                if (result is DecisionsFramework.Design.Flow.Service.Execution.FlowCompletedInstruction)
                {
                    if (Completed != null)
                        Completed((DecisionsFramework.Design.Flow.Service.Execution.FlowCompletedInstruction)result);
                    return;
                }

                base.OnReceiveResult(result);

                if (FormShown != null)
                    FormShown();
            }

            /// <summary>
            /// Sizes the hosted form to the arranged size, setting each dimension only when it
            /// differs, so the form always fills the area the window gives it.
            /// </summary>
            protected override System.Windows.Size ArrangeOverride(Size finalSize)
            {
                finalSize = base.ArrangeOverride(finalSize);
                FrameworkElement formInstance = Content as FrameworkElement;
                if (formInstance != null)
                {
                    if (formInstance.Width != finalSize.Width)
                        formInstance.Width = finalSize.Width;
                    if (formInstance.Height != finalSize.Height)
                        formInstance.Height = finalSize.Height;
                }
                return finalSize;
            }
        }
    }
}
