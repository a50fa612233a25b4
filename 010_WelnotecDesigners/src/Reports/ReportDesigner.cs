/*
 * Hosts the client-side report designer. It loads a report's design context from the reporting
 * service using the "registrationId" parameter, hands it to a ReportLayout canvas, and keeps the
 * canvas, toolbox and property editor in step with server change messages. Initialize must run
 * first: it sets the shared context field, builds the toolbox loader, subscribes handlers on a
 * notification bus and registers that bus for the report's context ID. User actions such as
 * toolbox drops, context-menu deletes, renames and saves mostly call the service off the UI thread
 * and then call ClientEventsHandler.GetNow. The server messages that come back mark the designer
 * dirty and refresh the preview. Closing the window releases the report, filter and column
 * contexts on the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Form.Service.Communication;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Workers;
using Welnotec.Core;
using Welnotec.Core.Helpers;
using Welnotec.Designers.Common;
using Welnotec.Designers.Flows;
using Welnotec.Designers.Forms;
using Welnotec.Designers.Reports.Components;
using Welnotec.Designers.Reports.Controls;
using Welnotec.Designers.Reports.Core;
using Welnotec.Designers.Reports.Hints;
using Welnotec.Designers.Reports.Inspector;
using Welnotec.Designers.Reports.ToolBox;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnotec.Designers.Common.Sidebar;

namespace Welnotec.Designers.Reports
{
    /// <summary>Class created to edit and save a Decisions report</summary>
    public class ReportDesigner : DesignerContext, IRemoteContextIDProvider, IPersistPopupSize, IReportElementHandler, IProvider<DesignReportContext>, IProvider<IMergeDataLoader>, IProvider<IToolboxLoader>
    {
        /// <summary>
        /// Bus name that ClientEventsHandler.Register binds to the report context; every
        /// server-message listener added through AddListener&lt;T&gt; subscribes under this name,
        /// so both must use the same constant.
        /// </summary>
        private const string RD_NOTIFICATION_BUS = "ReportDesigner Notification Bus";
        /// <summary>
        /// Separate bus for ReportDesignerViewChangeMessage; it is internal so other classes in the
        /// assembly can post view changes that end up in SaveViews.
        /// </summary>
        internal const string RD_INTERNAL_NOTIFICATION_BUS = "ReportDesigner Internal Notification Bus";

        /// <summary>
        /// Canvas returned by the Designer property; it is built in the constructor so its events
        /// are hooked before any report is loaded.
        /// </summary>
        internal readonly ReportLayout designer;
        /// <summary>
        /// Created in Initialize once the context exists; its ReportContextId is cleared when the
        /// window closes.
        /// </summary>
        private IToolboxLoader toolboxLoader;
        /// <summary>
        /// Built lazily by ToolboxModel; several message handlers and CreateColumn call it directly
        /// without a null check, so they assume ToolboxModel was read first.
        /// </summary>
        private ReportCategoryRootNode reportToolbox;
        private ReportInspectorContainerNode componentInspectorModel;
        /// <summary>
        /// Null until Initialize loads it, and set back to null by the background release in
        /// OnWindowClosed; ReportContextId returns an empty string while it is null.
        /// </summary>
        private DesignReportContext context = null;

        /// <summary> Constructor for ReportDesigner </summary>
        /// <param name="parameters">parameters sent from server </param>
        public ReportDesigner(IDictionary<string, string> parameters)
            : base(parameters)
        {
            designer = new ReportLayout();
            // Server-backed selections go through ShowEditorForComponent, local contexts replace
            // the editor directly, and data-source additions reset the toolbox.
            designer.ComponentSelected += OnComponentSelected;
            designer.LocalComponentSelected += OnLocalComponentSelected;
            designer.DataSourceAdded += OnDataSourceAdded;
        }

        /// <summary>
        /// Removes every bus listener registered with this instance as owner, which covers both
        /// buses. It unregisters client events only when a context was loaded, because Register was
        /// only reached in that case.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing)
            {
                NotificationBusUtils.RemoveListeners(this);
                if (context != null)
                    ClientEventsHandler.UnRegister(context.ReportContextID);
            }
            base.Dispose(disposing);
        }



        /// <summary>Method that initializes designer.  This is call in the start of the lifetime of the
        /// design.  This is called very early after the constructor and parameters are set.
        /// </summary>
        /// <param name="worker">background worker to show progress on initializing</param>
        public override void Initialize(IBackgroundWorker worker)
        {
            base.Initialize(worker);

            // Without a registrationId nothing loads: the worker shows an error and the method
            // returns before any listener or event registration, leaving context null.
            if (parameters.ContainsKey("registrationId"))
            {
                worker.ShowMessage("Loading Report data ...");

                var registrationId = GetParameter("registrationId", string.Empty);
                // load entity data
                var registration = new ConfigurationStorageServiceClient().GetByID(SilverServices.Context, registrationId);
                // The window title tolerates a missing registration, e.g. a registration named
                // "Sales" gives "Report : Sales" and none gives "Report".
                this.WindowTitle = (registration == null) ? "Report" : string.Format("Report : {0}", registration.Name);

                var settings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
                var prodctName = settings.ProductNameToShowInDesigners;
                // This title goes into DesignerInformation, not WindowTitle; e.g. a product name
                // "X" gives "X Report Designer".
                var windowTitle = $"{prodctName} Report Designer";

                // The window title above allows for a null registration. Without a registration
                // loading stops here, as it does when no registration id was given.
                if (registration == null)
                {
                    worker.ShowError("no element registration was found");
                    return;
                }
                // DesignerInformation supplies the folder ID for the context request below, the
                // registration ID used by Save and RunReport, and the canvas DataContext.
                DesignerInformation = new DesignerInformation(windowTitle, registration.ComponentRegistrationId, registration.EntityFolderID, ElementType.Report, string.Empty);

                InitializePageViews(worker, registration.EntityFolderID, registration.HistoryFolderID, registration);

                // load entity additional data
                var designFolderId = null as string;
                if(DesignerInformation != null) designFolderId = DesignerInformation.FolderId;
                // A null context aborts Initialize with an exception, so every code path after
                // this point may dereference context.
                context = SilverServices.ReportingService.GetReportContext(SilverServices.Context, designFolderId, registrationId, 50);
                if (context == null) throw new InvalidOperationException("No report context loaded.");

                // Filters that failed to load are named in one error dialog, joined by comma and
                // newline; loading still continues with the filters that did load.
                if (context.NotLoadedFilters != null && context.NotLoadedFilters.Length > 0)
                {
                    MessageDialog.Error("Loading Report data...", "Some of the report datasources were not loaded up correctly: \n{0}", string.Join(",\n", context.NotLoadedFilters));
                }

                // The loader is tied to this report's context ID, and this designer is its element
                // handler, so toolbox add actions come back through
                // IReportElementHandler.AddReportElement.
                toolboxLoader = new ReportToolboxLoader(context.ReportContextID) { ReportElementHandler = this };

                // The canvas is a UI element, so the context is assigned on the UI thread.
                SilverDispatcher.Send(() =>
                {
                    designer.ReportContext = context;
                });
            }
            else
            {
                worker.ShowError("no element registration id was specified");
                return;
            }

            // The event lets Initialize wait for the UI-thread setup; it is set in finally, so
            // WaitOne still returns if InitializeModels or a registration throws.
            using (var mre = new System.Threading.ManualResetEvent(false))
            {
                SilverDispatcher.Send(() =>
                {
                    try
                    {
                        // Models are built before the listeners, so handlers that touch
                        // reportToolbox or the inspector can find them.
                        InitializeModels(worker);
                        //Adding notification listener
                        AddListener<RemoteEditableObject>(ServerMessageListener);
                        AddListener<ReportPreviewDataChanged>(ServerMessageListener);
                        AddListener<ReportFiltersDeleted>(ServerMessageListener);
                        AddListener<ReportFilterAdded>(ServerMessageListener);
                        AddListener<ReportPropertyChanged>(ServerMessageListener);
                        AddListener<FilterPropertyChanged>(ServerMessageListener);
                        AddListener<FilterNameChanged>(ServerMessageListener);
                        AddListener<ColumnPropertyChanged>(ServerMessageListener);
                        AddListener<ColumnDefinitionChanged>(ServerMessageListener);
                        AddListener<CalculatedColumnPropertyChanged>(ServerMessageListener);
                        AddListener<GroupedColumnChanged>(ServerMessageListener);
                        AddListener<ChartPropertyChanged>(ServerMessageListener);
                        AddListener<ReportElementAdded>(ServerMessageListener);
                        // Matrix definition changes go to a separate handler that only marks the
                        // designer dirty.
                        AddListener<ReportMatrixDefinitionChanged>(HandleMatrixDefinitionChanged);
                        AddListener<ReportFieldAdded>(ServerMessageListener);
                        AddListener<ReportFieldsAdded>(ServerMessageListener);
                        AddListener<ReportFieldRemoved>(ServerMessageListener);
                        AddListener<ReportReportFieldsUpdated>(ServerMessageListener);

                        // View toggles arrive on the internal bus on the UI thread and are
                        // persisted at once by OnViewsChanged.
                        NotificationBusUtils.AddListener<ReportDesignerViewChangeMessage>(this, RD_INTERNAL_NOTIFICATION_BUS, OnViewsChanged, MessageThreadOption.UIThread);
                    }
                    finally
                    {
                        mre.Set();
                    }
                });
                // All listeners exist once this wait returns, so registering client events for the
                // context afterwards delivers this report's server messages to subscribed
                // handlers.
                mre.WaitOne();
            }

            //start listening for events
            ClientEventsHandler.Register(context.ReportContextID, RD_NOTIFICATION_BUS);

            worker.ShowMessage("loading hints...");
            // Hints are shown last, after the designer is fully wired, through a handler that
            // receives this designer.
            LocalServicesHelper.HintService.ShowHints(new ReportDesignerHintsHandler(this));
        }

        /// <summary>
        /// Null until Initialize has loaded a report context.
        /// </summary>
        public IToolboxLoader ToolboxLoader
        {
            get { return toolboxLoader; }
        }

        #region Notification META

        /// <summary>
        /// Every listener is registered with this instance as owner, so Dispose's RemoveListeners
        /// clears it. Delivery is on the UI thread, so handlers can touch the canvas directly.
        /// </summary>
        private void AddListener<T>(Action<T> callback)
        {
            NotificationBusUtils.AddListener(this, RD_NOTIFICATION_BUS, callback, MessageThreadOption.UIThread);
        }

        #endregion

        #region Notification Bus Callbacks
        /// <summary>
        /// Binds the canvas to the same DesignerInformation as the root and, when a report was
        /// loaded, points the property editor at the report itself.
        /// </summary>
        protected override void OnDesignerContextLoaded()
        {
            base.OnDesignerContextLoaded();

            // set the designer canvas data context to the same as the root for binding properties
            designer.DataContext = DesignerInformation;

            if (context != null)
                ShowEditorForReport();
        }

        /// <summary>
        /// Like most handlers below, it ignores messages whose ReportContextId belongs to another
        /// report; an unloaded designer compares against an empty string.
        /// </summary>
        private void ServerMessageListener(CalculatedColumnPropertyChanged info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            designer.RefreshPreview(true);
            IsDirty = true;
        }

        private void ServerMessageListener(ReportPreviewDataChanged info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            designer.RefreshPreview(true);
            IsDirty = true;
        }

        /// <summary>
        /// This handler has no report check, so any RemoteEditableObject message on the bus marks
        /// this designer dirty.
        /// </summary>
        private void ServerMessageListener(RemoteEditableObject changedObject)
        {
            IsDirty = true;
        }

        /// <summary>
        /// Removes each non-empty filter ID from the canvas on the UI thread, then drops the same
        /// IDs from context.Filters so OnWindowClosed does not release them again. The toolbox, the
        /// preview and the property editor are then reset to the report, since the deleted filter
        /// may have been the one being edited.
        /// </summary>
        private void ServerMessageListener(ReportFiltersDeleted info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            if (!info.ReportFilters.IsEmpty())
            {
                using (var @event = new System.Threading.ManualResetEvent(false))
                {
                    try
                    {
                        SilverDispatcher.Send(() =>
                        {
                            foreach(var filterId in info.ReportFilters)
                            {
                                if(!string.IsNullOrEmpty(filterId))
                                    designer.RemoveFilter(filterId);
                            }
                        });
                    }
                    finally
                    {
                        @event.Set();
                    }
                }

                // For example, filters A, B and C with B deleted leave A and C; a null Filters
                // array stays null through the ?. operator.
                context.Filters = context.Filters?.Where(item => !info.ReportFilters.Contains(item.FilterContextID)).ToArray();
            }

            reportToolbox.RefreshNodesAsync();
            designer.RefreshPreview(true);
            ShowEditorForReport();
            IsDirty = true;
        }

        /// <summary>
        /// A new filter can change the fields listed in the toolbox as well as the preview, so both
        /// are refreshed.
        /// </summary>
        private void ServerMessageListener(ReportFilterAdded info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            reportToolbox.RefreshNodesAsync();
            designer.RefreshPreview(true);
            IsDirty = true;
        }


        /// <summary>
        /// Only the toolbox field list is refreshed here; the preview is left as it is.
        /// </summary>
        private void ServerMessageListener(ReportReportFieldsUpdated info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            reportToolbox.RefreshNodesAsync();
            IsDirty = true;
        }

        /// <summary>
        /// Report-level property changes call UpdatePreview rather than RefreshPreview(true).
        /// </summary>
        private void ServerMessageListener(ReportPropertyChanged info)
        {
            if(ReportContextId != info.ReportContextId)
                return;

            designer.UpdatePreview();
            IsDirty = true;
        }

        private void ServerMessageListener(ColumnPropertyChanged info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            designer.RefreshPreview(true);
            IsDirty = true;
        }

        /// <summary>
        /// Clearing lastUsedContextId makes SetEditingContextId rebuild the editor even when the
        /// same column is already shown, so the new definition is loaded. This handler does not
        /// mark the designer dirty.
        /// </summary>
        private void ServerMessageListener(ColumnDefinitionChanged info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            lastUsedContextId = null; //force reload
            var component = new SilverReportColumn(null, info.ColumnContextId);
            ShowEditorForComponent(component);
        }

        private void ServerMessageListener(FilterPropertyChanged info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            designer.UpdatePreview();
            IsDirty = true;
        }

        /// <summary>
        /// The renamed object is searched first among the selected filters and then among the
        /// selected data sources, matching on RemoteContextID; when neither holds it, an exception
        /// is thrown.
        /// </summary>
        private void ServerMessageListener(FilterNameChanged info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            IsDirty = true;

            // check if its a filter
            var filters = designer.dataSourceFilter.SelectedFilters.ToArray()
                .Where(f => f is IRemoteContextIDProvider && ((IRemoteContextIDProvider) f).RemoteContextID == info.FilterContextId).ToArray();
            if (filters != null && filters.Length > 0)
            {
                // Only the first match is retitled.
                var e = filters.First() as SilverReportElement;
                e.SetTitle(info.Name);
            }
            else
            {
                // check if its a datasource
                var datas = designer.dataSourceFilter.SelectedDataSources.ToArray()
                    .Where(f => f is IRemoteContextIDProvider && ((IRemoteContextIDProvider) f).RemoteContextID == info.FilterContextId).ToArray();
                if (datas != null && datas.Length > 0)
                {
                    var e = datas.First() as SilverReportElement;
                    // For a data source, the toolbox entry is renamed from the element's
                    // ComponentName to the new name, and then the element title is set.
                    reportToolbox.SourceNameChanged(e.ComponentName, info.Name);
                    e.SetTitle(info.Name);
                }
                else
                    throw new Exception("Report Designer does not have filter with FilterContextId = " + info.FilterContextId);
            }
        }

        private void ServerMessageListener(GroupedColumnChanged info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            designer.RefreshPreview(true);
            IsDirty = true;
        }

        private void ServerMessageListener(ChartPropertyChanged info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            // The new chart info carried by the message is applied to the canvas directly.
            designer.UpdateChart(info.NewChartInfo);
            IsDirty = true;
        }

        private void HandleMatrixDefinitionChanged(ReportMatrixDefinitionChanged message)
        {
            if (ReportContextId != message.ReportContextId) return;
            IsDirty = true;
        }

        /// <summary>
        /// Compares against context.ReportContextID directly rather than ReportContextId, so this
        /// handler needs a loaded context.
        /// </summary>
        private void ServerMessageListener(ReportElementAdded info)
        {
            if (context.ReportContextID != info.ReportContextId)
                return;

            designer.UpdateReportElementInfo(info.ReportElementInfo);
            IsDirty = true;
        }

        private void ServerMessageListener(ReportFieldAdded info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            reportToolbox.FieldAdded(info.DataSource, info.FieldName);
            designer.UpdatePreview();
            IsDirty = true;
        }

        /// <summary>
        /// A null FieldInfos is treated as an empty array; the preview is updated once after all
        /// fields are added to the toolbox.
        /// </summary>
        private void ServerMessageListener(ReportFieldsAdded info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            foreach(var fieldInfo in info.FieldInfos ?? new ReportFieldInfo[0])
            {
                reportToolbox.FieldAdded(fieldInfo.DataSource, fieldInfo.FieldName);
            }

            designer.UpdatePreview();
            IsDirty = true;
        }

        /// <summary>
        /// The field is removed from its data source's toolbox list before the preview updates.
        /// </summary>
        private void ServerMessageListener(ReportFieldRemoved info)
        {
            if (ReportContextId != info.ReportContextId)
                return;

            reportToolbox.FieldRemoved(info.DataSource, info.FieldName);
            designer.UpdatePreview();
            IsDirty = true;
        }
        #endregion

        /// <summary>
        /// View toggles are persisted immediately instead of waiting for the next Save, and the
        /// designer is still marked dirty.
        /// </summary>
        private void OnViewsChanged(ReportDesignerViewChangeMessage message)
        {
            IsDirty = true;

            SaveViews();
        }

        /// <summary>
        /// Sends only the Show*View flags to the server, unlike Save, which also sends grouped
        /// columns and merge data. The missing-context check runs on the calling thread. When
        /// called on the UI thread, the method restarts itself on a new thread and returns, so the
        /// service call does not block the UI.
        /// </summary>
        private void SaveViews()
        {
            if (context == null) throw new InvalidOperationException("No report context loaded.");

            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(SaveViews);
                return;
            }

            try
            {
                // The busy state wraps the service call and is cleared in finally. Exceptions are
                // shown in a popup and not rethrown.
                SetIsBusy(true);

                var data = new ReportClientData
                {
                    ShowDataView = context.ShowDataView,
                    ShowMatrixView = context.ShowMatrixView,
                    ShowRowSummaryView = context.ShowRowSummaryView,
                    ShowBlurbSummaryView = context.ShowBlurbSummaryView,
                    ShowTextSummaryView = context.ShowTextSummaryView,
                    ShowCalendarSummaryView = context.ShowCalendarSummaryView,
                    ShowCellSummaryView = context.ShowCellSummaryView,
                    ShowTileView = context.ShowTileView
                };
                SilverServices.ReportingService.UpdateReportViews(SilverServices.Context, context.ReportContextID, data);
                // Pulls pending server messages now so resulting change messages are handled
                // without waiting for the next poll.
                ClientEventsHandler.GetNow();
            }
            catch (Exception exception)
            {
                SilverErrorPopup.ShowExeption(exception);
            }
            finally
            {
                SetIsBusy(false);
            }
        }

        protected override UIElement Designer
        {
            get { return designer; }
        }

        protected override SidebarItem CreateSidebarToolbox()
        {
            return new ReportDesignerSidebar();
        }

        /// <summary>
        /// The toolbox node is created on the first read with the current loader and then reused.
        /// </summary>
        protected override ISilverNodeModel ToolboxModel
        {
            get
            {
                if (reportToolbox == null)
                    reportToolbox = new ReportCategoryRootNode(toolboxLoader, true);
                return reportToolbox;
            }
        }

        protected override ISilverNodeModel ComponentInspectorModel
        {
            get
            {
                if (componentInspectorModel == null)
                    componentInspectorModel = new ReportInspectorContainerNode();
                return componentInspectorModel;
            }
        }



        /// <summary>
        /// The primary group holds only the toolbox item: it is present when HasToolboxModel is
        /// true and CreateSidebarToolbox returns an item, and the list is empty otherwise.
        /// </summary>
        protected override List<SidebarItem> BuildPrimarySidebarGroupItems()
        {
            var items = new List<SidebarItem>();
            if (HasToolboxModel)
            {
                var item = CreateSidebarToolbox();

                if (item != null)
                    items.Insert(0, item);
            }
            return items;
        }

        /// <summary>
        /// Keeps the base items and adds a property editor at the front only when no item is named
        /// "PROPERTIES", so a second one is never added.
        /// </summary>
        protected override List<SidebarItem> BuildSecondarySidebarGroupItems()
        {
            var items = base.BuildSecondarySidebarGroupItems();
            var propItem = items.FirstOrDefault(item => item.Name == "PROPERTIES");
            if (propItem == null)
            {
                items.Insert(0, CreateSidebarPropertyEditor(null));
            }
            return items;
        }

        /// <summary>Triggered when the window is closed. This can be used to release client state from the server. </summary>
        protected override void OnWindowClosed(object sender, EventArgs e)
        {
            // All IDs are read on the UI thread while context is still set: the report ID, each
            // non-null filter ID and each preview column ID. A null Filters array, or a missing
            // Preview or Columns, gives an empty array. The loader is first detached from the
            // report.
            if (context != null)
            {
                toolboxLoader.ReportContextId = null;
                var reportContextId = context.ReportContextID;
                var filterContextIds = new string[0];
                var columnContextIds = new string[0];

                if(context.Filters != null)
                    filterContextIds = context.Filters.Where(item=>item.FilterContextID != null).Select(item=>item.FilterContextID).ToArray();
                
                if(context.Preview != null && context.Preview.Columns != null)
                    columnContextIds = context.Preview.Columns.Select(item => item.ObjectContextID).ToArray();

                // The release runs on its own thread, and context is cleared there afterwards;
                // base.OnWindowClosed does not wait for it.
                SilverDispatcher.StartThread(()=>
                {
                    SilverServices.ReportingService.ReleaseDesignReportContext(SilverServices.Context, reportContextId, filterContextIds, columnContextIds);
                    context = null;
                });
            }

            base.OnWindowClosed(sender, e);
        }

        /// <summary>
        /// Elements with a remote context ID wait for the ContextEditor's context: it is used at
        /// once if it exists, otherwise on ContextCreated. Elements without one pass null, and that
        /// overload returns without showing a menu.
        /// </summary>
        private void ShowContextMenu(SilverReportElement component)
        {
            if (!string.IsNullOrWhiteSpace(component.RemoteContextID))
            {
                if (ContextEditor.Context != null)
                    ShowContextMenu(ContextEditor.Context);
                else
                    ContextEditor.ContextCreated += ContextEditor_ContextCreated;
            }
            else
                ShowContextMenu((IContextProvider)null);
        }

        /// <summary>
        /// Unsubscribes itself first so the menu is shown once per subscription.
        /// </summary>
        private void ContextEditor_ContextCreated(object sender, ContextCreatedEventArgs args)
        {
            ContextEditor.ContextCreated -= ContextEditor_ContextCreated;
            ShowContextMenu(args.Context);
        }

        /// <summary>
        /// Fetches the object editors off the UI thread, then builds and shows the menu on the UI
        /// thread.
        /// </summary>
        private void ShowContextMenu(IContextProvider context)
        {
            if (context == null) return;

            SilverInvoker.SafeExecuteAsync(() =>
            {
                // grab the context
                var editors = context == null ? null : context.GetObjectEditors();

                SilverDispatcher.Send(() =>
                {
                    // The menu targets whichever component the canvas has selected when the menu
                    // is built, and is shown to the right of it.
                    var target = designer.SelectedComponent;
                    var items = new List<ContextMenuItem>();

                    // For a data source or filter element, a delete item labelled by its kind and
                    // an "Edit Name" item are added, both tagged with the element for their
                    // callbacks.
                    if (target is SilverReportElement)
                    {
                        // add delete data source button
                        items.Add(new ContextMenuItem(
                            ((SilverReportElement)target).IsDataSource ? "Delete Data Source" : "Delete Filter",
                            "welnotec.designer;component/Reports/Controls/Images/delete2.png",
                            DeleteDataSourceMenuItemCallback, false)
                        { Tag = target });
                        items.Add(new ContextMenuItem("Edit Name", RenameFilter) { Tag = target});
                    }

                    // get the actions
                    if (editors != null && editors.Editors != null)
                    {
                        foreach (var editor in editors.Editors)
                        {
                            // Each editor is instantiated from its class name; only
                            // IObjectEditorCustomUI editors are initialized with this designer and
                            // the context and added as menu items.
                            var instance = TypeUtilities.InstantiateFromString<IObjectEditor>(editor.EditorClassName);
                            if (instance is IObjectEditorCustomUI)
                            {
                                instance.Initialize(this, context, editor);
                                items.Add(new ContextMenuItem(editor.Name, ObjectEditorMenuItemCallback) { Tag = instance });
                            }
                        }
                    }

                    var menu = new ContextMenuView(items)
                    {
                        Title = "Actions",
                        HasCloseButton = true,
                        Highlighted = true,
                        AutoCloseMenu = true,
                        AutoHideMenu = true
                    };
                    menu.ShowAtRight((UIElement)target);
                });
            });
        }

        /// <summary>
        /// The confirmation text depends on the element. If it is the only data source, the user is
        /// warned that all other elements go. If there are more data sources, a filter warning is
        /// added when filters exist: e.g. 2 data sources and 1 filter give "Do you want to drop
        /// this data source? Some filters might be removed from report." A filter gets its own
        /// prompt. With zero data sources the message stays null and no dialog appears.
        /// </summary>
        internal void DeleteDataSourceMenuItemCallback(ContextMenuItem item)
        {
            var dsElement = item.Tag;

            var dataSourceElement = dsElement as SilverReportElement;
            if (null == dataSourceElement) return;

            // ask for delete confimation
            var deleteDataSource = dataSourceElement.IsDataSource;
            var message = null as string;
            if (deleteDataSource)
            {
                var dataSourcesCount = designer.dataSourceFilter.SelectedDataSources.Count;
                var filterCount = designer.dataSourceFilter.SelectedFilters.Count;

                if (dataSourcesCount == 1)
                {

                    message = "Do you want to drop this data source? All other report elements will be removed.";
                }
                else if (dataSourcesCount > 1)
                {
                    message = string.Format("Do you want to drop this data source?{0}",
                        filterCount > 0
                        ? " Some filters might be removed from report."
                        : string.Empty);
                }
                
            }
            else
            {
                message = "Do you want to drop this filter?";
            }

            if (!string.IsNullOrEmpty(message))
            {
                var q = MessageDialog.Question(message, MessageDialogButton.YesNo, DeleteDataSourceMenuItemConfirmed);
                // The dialog carries the element so the confirm handler can read its remote
                // context ID.
                q.Tag = dsElement;
            }
        }

        /// <summary>
        /// Runs only on a Yes answer with an IRemoteContextIDProvider tag. Off the UI thread it
        /// removes the filter on the server, reloads context.AvailableFields, removes it from the
        /// canvas on the UI thread and pulls server messages. Both IDs are passed in as arguments
        /// when the call is made.
        /// </summary>
        private void DeleteDataSourceMenuItemConfirmed(MessageDialogBase dialog, MessageDialogEventArgs args)
        {
            if (args.MessageDialogResult == MessageDialogButton.No) return;

            var refCtxProvider = dialog.Tag as IRemoteContextIDProvider;
            if (refCtxProvider == null)
                return;

            SilverInvoker.SafeExecuteAsync((reportContextId, filterContextId) => {
                SilverServices.ReportingService.RemoveFilterFromReport(SilverServices.Context, reportContextId, filterContextId);
                context.AvailableFields = SilverServices.ReportingService.GetColumnsForReport(SilverServices.Context, reportContextId);
                SilverDispatcher.Send(designer.RemoveFilter, filterContextId);
                ClientEventsHandler.GetNow();
            }, ReportContextId, refCtxProvider.RemoteContextID);
        }

        /// <summary>
        /// Ignores a null item or a tag that is not a custom-UI editor; the editor runs with this
        /// designer as its host.
        /// </summary>
        internal void ObjectEditorMenuItemCallback(ContextMenuItem item)
        {
            if(item == null || !(item.Tag is IObjectEditorCustomUI)) return;

            ((IObjectEditorCustomUI) item.Tag).Execute(this);
        }

        /// <summary>
        /// The tag must be both a remote-context provider and a report component. The dialog title
        /// depends on whether the element is a data source, and the field is prefilled with the
        /// element's current label.
        /// </summary>
        internal void RenameFilter(ContextMenuItem item)
        {
            if (!(item.Tag is IRemoteContextIDProvider))
                return;

            if (!(item.Tag is ISilverReportComponent))
                return;

            var component = item.Tag as IRemoteContextIDProvider;

            var dataSourceElement = item.Tag as SilverReportElement;

            var dialog = new RenameFilterControl();
            if (dataSourceElement.IsDataSource)
                dialog.WindowTitle = "Edit Data Source Name";
            else
                dialog.WindowTitle = "Edit Filter Name";

            dialog.FilterName = (item.Tag as ISilverReportComponent).Label;
            // A null or false DialogResult counts as cancel; only an accepted dialog sends the new
            // name.
            dialog.Closed += (s, a) =>
            {
                if (dialog.DialogResult ?? false)
                {
                    UpdateFilterName(component.RemoteContextID, dialog.FilterName);
                }
            };
            dialog.Show();
        }

        /// <summary>
        /// Moves itself off the UI thread before the service call. The canvas title is not changed
        /// here; it follows from the FilterNameChanged message the server sends back.
        /// </summary>
        private void UpdateFilterName(string filterContextId, string newTitle)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(UpdateFilterName, filterContextId, newTitle);
                return;
            }

            SilverServices.ReportingService.UpdateFilterName(SilverServices.Context, ReportContextId, filterContextId, newTitle);
            ClientEventsHandler.GetNow();   //the change back from server is not guaranteed to arrive before this function is done.
        }

        /// <summary>
        /// Server-backed selections open the remote editor and, for data sources and filters, the
        /// context menu.
        /// </summary>
        private void OnComponentSelected(ISilverReportComponent component)
        {
            ShowEditorForComponent(component);
        }

        /// <summary>
        /// A local context replaces the editor, so lastUsedContextId is cleared and the next remote
        /// selection rebuilds its editor even if its ID matches the earlier one.
        /// </summary>
        private void OnLocalComponentSelected(IContextProvider context)
        {
            lastUsedContextId = null;
            SetContextBuilder(new KnownContextBuilder(context));
        }

        /// <summary>
        /// After a data source is added, the toolbox data sources are reset; the property editor
        /// switches to the report only when nothing is selected, so a current selection keeps its
        /// editor.
        /// </summary>
        private void OnDataSourceAdded(object sender)
        {
            reportToolbox.ResetDataSources();
            if (designer.SelectedComponent == null) ShowEditorForReport();
        }

        /// <summary>
        /// Field and calculated-field nodes are dragged as a bordered TextBlock whose DataContext
        /// is the node and whose Tag is the node's runtime type; OnToolboxNodeDragEnd reads both to
        /// tell the two apart. Data source and element nodes drag as a SilverReportElement, and any
        /// other node gets no drag view.
        /// </summary>
        protected override FrameworkElement CreateToolboxNodeDragView(ISilverNodeModel nodeModel)
        {
            // handle data fields
            if (nodeModel is ReportColumnToolboxNode || nodeModel is CalcColumnToolboxNode)
            {
                object nodeData = null;

                if (nodeModel is ReportColumnToolboxNode)
                    nodeData = ((ReportColumnToolboxNode)nodeModel).NodeData;

                if (nodeModel is CalcColumnToolboxNode)
                    nodeData = ((CalcColumnToolboxNode)nodeModel).NodeData;

                var frame = new Border()
                {
                    CornerRadius = new CornerRadius(4),
                    BorderThickness = new Thickness(1),
                    BorderBrush = new SolidColorBrush(Colors.Black)
                };

                var content = new TextBlock()
                {
                    Text = nodeModel.Label,
                    DataContext = nodeModel,
                    Tag = nodeModel.GetType()
                };

                frame.Child = content;
                return frame;
            }

            // handle other data
            if (nodeModel is DataSourceNode)
            {
                return new SilverReportElement(nodeModel as DataSourceNode);
            }

            if (nodeModel is ReportElementToolboxNode)
            {
                //logical filter
                return new SilverReportElement(nodeModel as ReportElementToolboxNode);
            }

            return null;
        }

        /// <summary>
        /// The drop point is converted to canvas coordinates and accepted only inside [0, width) by
        /// [0, height) and only for a known drag view kind. For example, on an 800 by 600 canvas a
        /// drop at (810, 20) does nothing.
        /// </summary>
        protected override void OnToolboxNodeDragEnd(FrameworkElement dragElement, ISilverNodeModel nodeModel, Point dragLocation)
        {
            var relPoint = this.TransformToVisual(designer).Transform(dragLocation);

            // see whether we dropped on the designer
            if (relPoint.X >= 0 && relPoint.Y >= 0 &&
                relPoint.X < designer.ActualWidth && relPoint.Y < designer.ActualHeight &&
                dragElement != null &&
                (dragElement is SilverReportBase ||
                    dragElement is SilverReportChartElement ||
                (dragElement is Border && ((Border)dragElement).Child is TextBlock)
                ))
            {
                if (dragElement is SilverReportElement)
                {
                    // dropped from toolbox, but don't know the node
                    var droppedComponent = ((SilverReportElement)dragElement);
                    // The drag view goes into the list; it was made click-through for dragging.
                    droppedComponent.IsHitTestVisible = true;
                    designer.ProcessDropElement(droppedComponent);
                }
                else if (dragElement is SilverReportChartElement)
                {
                    // create a new chart element
                    var chart = (SilverReportChartElement)dragElement;
                    designer.AddNewChart(chart.ChartType);
                }
                else if (dragElement is Border && ((Border)dragElement).Child is TextBlock)
                {
                    // data field
                    var textContent = (TextBlock)((Border)dragElement).Child;
                    var fieldName = null as string;

                    // Calculated fields are recognised by the Tag type set in
                    // CreateToolboxNodeDragView and created on a new thread by type name.
                    if (textContent.Tag == typeof(CalcColumnToolboxNode))
                    {
                        fieldName = ((CalcColumnToolboxNode)textContent.DataContext).NodeData;
                        SilverDispatcher.StartThread(CreateCalcColumn, fieldName);
                        return;
                    }

                    // A plain field carries its data source registration ID and name, so
                    // CreateColumn can also add the data source when it is not yet in the report.
                    fieldName = ((ReportColumnToolboxNode)textContent.DataContext).FieldName;
                    var dataSourceRegistrationId = ((ReportColumnToolboxNode)textContent.DataContext).ElementRegistrationId;
                    var dataSourceName = ((ReportColumnToolboxNode) textContent.DataContext).DataSourceName;

                    SilverDispatcher.StartThread(() =>
                    {
                        CreateColumn(fieldName, dataSourceRegistrationId, dataSourceName);
                    });
                }
            }
        }

        /// <summary>
        /// When called on the UI thread, the method restarts itself on a new thread. With a
        /// registration ID, the server adds both column and data source and returns the data source
        /// context ID. The available fields are then reloaded, and only a non-null ID adds a data
        /// source element to the canvas and refreshes the toolbox. Without a registration ID, only
        /// the column is added, by data source name.
        /// </summary>
        internal void CreateColumn(string columnFieldName, string dataSourceRegistrationId = null, string dataSourceName = null)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(CreateColumn, columnFieldName, dataSourceRegistrationId, dataSourceName);
            }
            else
            {
                if (dataSourceRegistrationId != null)
                {
                    var contextId = SilverServices.ReportingService.AddColumnAndDataSourceToReport(SilverServices.Context, ReportContextId, columnFieldName, dataSourceRegistrationId, dataSourceName);

                    context.AvailableFields = SilverServices.ReportingService.GetColumnsForReport(SilverServices.Context, context.ReportContextID);
                    ClientEventsHandler.GetNow();
                    SilverDispatcher.Send(() =>
                    {
                        if (contextId != null)
                        {
                            designer.AddDataSource(new SilverReportElement(dataSourceName, dataSourceRegistrationId, true, contextId));
                            reportToolbox.RefreshNodesAsync();
                        }
                    });
                }
                else
                {
                    SilverServices.ReportingService.AddColumnToReport(SilverServices.Context, ReportContextId, columnFieldName, dataSourceName);
                    ClientEventsHandler.GetNow();
                }
            }
        }

        /// <summary>
        /// An empty list returns before any thread switch; otherwise all fields are sent to the
        /// server in a single call.
        /// </summary>
        internal void CreateColumns(List<ReportFieldInfo> fieldInfos)
        {
            if (fieldInfos.Count == 0)
                return;

            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(CreateColumns, fieldInfos);
                return;
            }
            SilverServices.ReportingService.AddColumnsToReport(SilverServices.Context, ReportContextId, fieldInfos.ToArray());
            ClientEventsHandler.GetNow();
        }

        /// <summary>
        /// Adds a calculated column of the given type on the server, then opens an editor for the
        /// column context ID that comes back.
        /// </summary>
        internal void CreateCalcColumn(string columnFieldName)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(CreateCalcColumn, columnFieldName);
            }
            else
            {
                var contextId = SilverServices.ReportingService.AddCalculatedColumnByTypeToReport(SilverServices.Context, ReportContextId, columnFieldName);
                EditReportColumn(columnFieldName, contextId);
            }
        }

        /// <summary>
        /// A null context ID opens nothing. The "MergeTextInlineField" type gets a dedicated
        /// merge-text dialog fed by a merge data loader over the current context; any other type
        /// opens the generic context editor window on the column's remote context. Both are built
        /// on the UI thread.
        /// </summary>
        internal void EditReportColumn(string fieldName, string contextId)
        {
            if (contextId != null)
            {
                SilverDispatcher.Send(() =>
                {
                    if (fieldName == "MergeTextInlineField")
                    {
                        var mergeTextInlineFieldControl = new MergeTextInlineFieldControl(ReportContextId, contextId, new ReportFieldsMergeDataLoader(context, false))
                        {
                            WindowTitle = "Merge Text Inline Field",
                            CanResize = false
                        };
                        mergeTextInlineFieldControl.OnOkClicked += mte_OnOkClicked;
                        mergeTextInlineFieldControl.Show();
                        ClientEventsHandler.GetNow();
                    }
                    else
                    {
                        var editor = new ContextEditor();
                        editor.SetContextBuilder(new RemoteContextBuilder(contextId, false));
                        var win = new ReportContextEditorWindow(this, editor);
                        win.Show();
                        ClientEventsHandler.GetNow();
                    }
                });
            }
        }

        /// <summary>
        /// Pulls server messages after the merge text dialog's OK so the resulting change messages
        /// reach this designer.
        /// </summary>
        void mte_OnOkClicked(object sender, EventArgs e)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(mte_OnOkClicked, sender, e);
            }
            ClientEventsHandler.GetNow();

        }

        /// <summary>
        /// A component with a non-empty remote context ID is edited directly; anything else falls
        /// back to the report's own context.
        /// </summary>
        private void ShowEditorForComponent(ISilverReportComponent target)
        {
            if (target is IRemoteContextIDProvider && !string.IsNullOrEmpty(((IRemoteContextIDProvider)target).RemoteContextID))
                SetEditingContextId(((IRemoteContextIDProvider)target).RemoteContextID);
            else
                SetEditingContextId(context.ReportContextID);

            if (target is SilverReportElement)
                ShowContextMenu((SilverReportElement)target);
        }

        /// <summary>
        /// Context ID currently shown in the property editor; SetEditingContextId skips the rebuild
        /// when asked for the same ID, and callers clear it to force a reload.
        /// </summary>
        private string lastUsedContextId;
        /// <summary>
        /// Marshals onto the UI thread first. Selecting the same column twice builds its editor
        /// once. A blank ID clears the editor, e.g. "  " leaves no editor and lastUsedContextId
        /// null, so the next non-blank ID always rebuilds.
        /// </summary>
        private void SetEditingContextId(string contextId)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(SetEditingContextId, contextId);
                return;
            }

            if(lastUsedContextId == contextId) return;

            if (!string.IsNullOrWhiteSpace(lastUsedContextId = contextId))
            {
                var builder = new RemoteContextBuilder(contextId, true);
                SetContextBuilder(builder);
            }
            else
            {
                SetContextBuilder(null);
                lastUsedContextId = null;
            }
        }

        /// <summary>
        /// Always rebuilds the report editor, whatever lastUsedContextId holds, then records the
        /// report ID so a later request for the report context is skipped.
        /// </summary>
        private void ShowEditorForReport()
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(ShowEditorForReport);
                return;
            }

            var builder = new NorbeTix.UI.Core.RemoteContextBuilder(context.ReportContextID, true);
            SetContextBuilder(builder);

            lastUsedContextId = context.ReportContextID;
        }

        /// <summary>
        /// Empty before the report loads and after its release; the message handlers compare
        /// incoming IDs against this value.
        /// </summary>
        public string ReportContextId
        {
            get { return context == null ? string.Empty : context.ReportContextID; }
        }

        public override string SaveDialogTitle
        {
            get { return "Save Report"; }
        }

        /// <summary>
        /// Kept as fields so their enabled state can be bound to the designer's busy state.
        /// </summary>
        Button btnSave;
        Button btnCreateCheckPoint;
        Button btnCloseDesigner;
        Button btnRunReport;
        /// <summary>
        /// Save, Run and Checkpoint need canSave and Close needs canClose; Run is the only one not
        /// bound to the busy state, and the integration-details button is always added.
        /// </summary>
        protected override void CreateToolbar(Panel toolbar)
        {
            base.CreateToolbar(toolbar);
            if (toolbar == null) return;

            Button btn;
            if (canSave)
            {
                btnSave = btn = FormDesigner.CreateButton("Save Report", string.Empty, DefaultSaveButtonClickHandler);
                toolbar.Children.Add(btn);
                BindBusyStateToButton(btnSave);
            }

            if (canClose)
            {
                btnCloseDesigner = btn = FormDesigner.CreateButton("Close Report", string.Empty, CloseWindowButtonClickHandler);
                toolbar.Children.Add(btn);
                BindBusyStateToButton(btnCloseDesigner);
            }

            if (canSave)
            {
                btnRunReport = btn = FormDesigner.CreateButton("Run Report", string.Empty, OnRunButtonClick);
                toolbar.Children.Add(btn);

                btnCreateCheckPoint = btn = FormDesigner.CreateButton("Create Checkpoint", string.Empty, DefaultSaveBackupButtonClickHandler);
                toolbar.Children.Add(btn);
                BindBusyStateToButton(btnCreateCheckPoint);
            }

            toolbar.Children.Add(FormDesigner.CreateButton("View Integration Details", string.Empty, GetApiUrl));
        }

        /// <summary>Method that saves callbacks for interface instance</summary>
        /// <param name="isUserAction">whether the save action is a user action, generally. For reports, all save actions are user actions.</param>
        /// <param name="comment">the save message</param>
        /// <param name="afterSave">The after save function</param>
        protected override void Save(bool isUserAction, string comment, Action afterSave)
        {
            // Throws if no context was loaded. On the UI thread, the save is queued as a "saving"
            // worker with the same arguments and this call returns. On the worker it sends grouped
            // columns, summary merge data and view flags, captures the preview images on the UI
            // thread, and saves the report with its preview and thumbnail. CompleteSave runs only
            // when every step before it succeeds; exceptions are shown in a popup, and the busy
            // state is always cleared.
            if (context == null) throw new InvalidOperationException("No report context loaded.");

            if (SilverDispatcher.IsOnUIThread)
            {
                this.AppendWorker(new FlowDesignerTypedSlave<bool, string, Action>("saving", Save, isUserAction, comment, afterSave));
                return;
            }

            try
            {
                SetIsBusy(true);

                // update client data
                var data = new ReportClientData
                {
                    GroupedCols = designer.GroupedColumns,
                    SummaryMergeData = context.Summary,
                    TextMergeData = context.TextSummary,
                    BlurbMergeData = context.BlurbSummary,
                    CalendarMergeData = context.CalendarSummary,
                    ShowDataView = context.ShowDataView,
                    ShowMatrixView = context.ShowMatrixView,
                    ShowRowSummaryView = context.ShowRowSummaryView,
                    ShowBlurbSummaryView = context.ShowBlurbSummaryView,
                    ShowTextSummaryView = context.ShowTextSummaryView,
                    ShowCalendarSummaryView = context.ShowCalendarSummaryView,
                    ShowCellSummaryView = context.ShowCellSummaryView,
                    ShowTileView = context.ShowTileView
                };
                var reportId = context.ReportContextID;
                SilverServices.ReportingService.UpdateClientData(SilverServices.Context, reportId, data);

                // get preview
                Storage<byte[], byte[]> storage = null;
                // The images are rendered from the canvas on the UI thread; the save call below
                // reads storage immediately, so it relies on Send having run the capture.
                SilverDispatcher.Send(()=>
                {
                    storage = GetPreview();
                });

                // save
                SilverServices.ReportingService.SaveReportWithPreview(SilverServices.Context, reportId, storage.First, storage.Second);
                CompleteSave(DesignerInformation.ElementRegistrationId, comment, afterSave);
                ClientEventsHandler.GetNow(); //can't wait for OnMessage
            }
            catch (Exception exception)
            {
                SilverErrorPopup.ShowExeption(exception);
            }
            finally
            {
                SetIsBusy(false);
            }
        }

        /// <summary>
        /// GetPreviewAndThumbnail fills the small image and the full preview; the preview goes into
        /// First and the thumbnail into Second, matching the argument order of
        /// SaveReportWithPreview.
        /// </summary>
        private Storage<byte[], byte[]> GetPreview()
        {
            byte[] previewData, smallImageData;
            GetPreviewAndThumbnail(designer, out smallImageData, out previewData);
            return new Storage<byte[], byte[]>(previewData, smallImageData);
        }

        /// <summary>
        /// Looks up the actions available for this report's element registration off the UI thread
        /// and runs the one named "View Integration Details" on the UI thread; if none has that
        /// name, nothing happens.
        /// </summary>
        private void GetApiUrl(object sender, System.Windows.RoutedEventArgs e)
        {
            var reportId = GetParameter("registrationId", string.Empty);
            SilverInvoker.SafeExecuteAsync(() =>
            {
                var actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof(ElementRegistration).FullName, reportId);
                var defaultAction = actions.FirstOrDefault(actionItem => actionItem.Name == "View Integration Details");
                if (defaultAction == null) return;

                SilverInvoker.SafeExecuteUI(()=>
                {
                    ActionHelper.ExecuteCommand(defaultAction, SilverServices.Context, typeof(ElementRegistration).FullName, reportId, reportId);
                });
            });
        }

        /// <summary>
        /// RunReport is passed to StartSaveProcess as the after-save step.
        /// </summary>
        private void OnRunButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            StartSaveProcess(true, RunReport);
        }

        /// <summary>
        /// Opens the saved report's preview maximized through a "maximized" data pair; without a
        /// designer service, a warning is shown instead.
        /// </summary>
        private void RunReport()
        {
            var designerService = SilverApplication.Current.DesignerService;
            if (designerService == null)
            {
                MessageDialog.Show("No designer service available.", MessageDialogIcon.Warning);
                return;
            }

            designerService.ShowReportPreview(DesignerInformation.FolderId, DesignerInformation.ElementRegistrationId, new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair[]
                {
                    new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair { Name = "maximized", OutputValue = true },
                });
        }

        #region IRemoteContextIDProvider Members

        public string WindowId { get { return "Report_Designer"; } }

        /// <summary>
        /// Same value as ReportContextId: empty while no context is loaded.
        /// </summary>
        string IRemoteContextIDProvider.RemoteContextID { get { return context == null ? string.Empty : context.ReportContextID; } }

        #endregion

        /// <summary>
        /// May return null before Initialize loads the context or after its release.
        /// </summary>
        DesignReportContext IProvider<DesignReportContext>.GetProvidedStuff()
        {
            return context;
        }

        /// <summary>
        /// Builds a new loader on each call, with the same arguments the merge-text dialog uses.
        /// </summary>
        public IMergeDataLoader GetProvidedStuff()
        {
            return new ReportFieldsMergeDataLoader(context, false);
        }

        IToolboxLoader IProvider<IToolboxLoader>.GetProvidedStuff()
        {
            return toolboxLoader;
        }

        #region IReportElementHandler Members

        /// <summary>
        /// Adds a toolbox node without dragging. Data source and element nodes go straight to the
        /// canvas, calculated and plain fields are created on a new thread just as after a drop,
        /// and any other node type is ignored.
        /// </summary>
        void IReportElementHandler.AddReportElement(ISilverNodeModel nodeModel)
        {
            // create a new component for dragging
            // check node events
            if (nodeModel is DataSourceNode)
            {
                designer.AddNode((DataSourceNode)nodeModel);
                return;
            }

            if (nodeModel is ReportElementToolboxNode)
            {
                designer.AddNode(((ReportElementToolboxNode)nodeModel));
                return;
            }

            if (nodeModel is CalcColumnToolboxNode)
            {
                var fieldName = ((CalcColumnToolboxNode)nodeModel).NodeData;
                SilverDispatcher.StartThread(CreateCalcColumn, fieldName);
                return;
            }

            if (nodeModel is ReportColumnToolboxNode)
            {
                var fieldName = ((ReportColumnToolboxNode)nodeModel).FieldName;
                var containerRegistrationId = ((ReportColumnToolboxNode)nodeModel).ElementRegistrationId;
                var dataSourceName = ((ReportColumnToolboxNode)nodeModel).DataSourceName;
                SilverDispatcher.StartThread(CreateColumn, fieldName, containerRegistrationId, dataSourceName);
                return;
            }
        }

        #endregion
    }
}
