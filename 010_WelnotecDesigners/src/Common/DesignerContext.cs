using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Workers;
using Welnotec.Designers.Common.Sidebar;
using Welnotec.Designers.Common.Validation;

namespace Welnotec.Designers.Common
{
    /// <summary>
    /// Base of the element designers (flows, forms, rules, reports, text merges). It holds the
    /// parameters the designer was opened with, the dirty and busy state, the save sequence (comment
    /// dialog, save on a worker, preview images) and builds the view a DesignerWindow shows: the
    /// toolbar, the designer surface with the element's page tabs, and the sidebars.
    /// </summary>
    public abstract partial class DesignerContext : IDisposable
    {
        /// <summary>
        /// Height a minimized sidebar decorator returns to when expanded (see DesignerLayout).
        /// </summary>
        public static readonly DependencyProperty DefaultDecoratorHeightProperty =
            DependencyProperty.RegisterAttached("DefaultDecoratorHeight", typeof(double), typeof(DesignerContext), new PropertyMetadata(200d));

        public static double GetDefaultDecoratorHeight(SilverDecorator decorator)
        {
            return (double)decorator.GetValue(DefaultDecoratorHeightProperty);
        }

        public static void SetDefaultDecoratorHeight(SilverDecorator decorator, double height)
        {
            decorator.SetValue(DefaultDecoratorHeightProperty, height);
        }

        private const int ThumbnailSize = 150;

        protected readonly IDictionary<string, string> parameters;
        protected bool canSave;
        protected bool canClose;

        private bool isDirty;
        private bool isBusy;
        private string windowTitle;
        private string validationNotificationBusId;
        private string historyFolderId;
        private readonly List<IPageView> pageViews = new List<IPageView>();
        private readonly Queue<IBackgroundWorkItem> workItems = new Queue<IBackgroundWorkItem>();
        private bool workerRunning;
        private IBackgroundWorkItem currentWorkItem;
        private readonly List<IDisposable> cleanupItems = new List<IDisposable>();
        private ContextBuilder pendingContextBuilder;
        private readonly List<Action<ContextEditor>> pendingEditorActions = new List<Action<ContextEditor>>();
        private ContextEditor contextEditor;
        private SidebarMessages sidebarMessages;
        private readonly List<SidebarItem> sidebarItems = new List<SidebarItem>();
        private Grid view;
        private ContentControl sidebarZone;

        protected DesignerContext(IDictionary<string, string> parameters)
        {
            this.parameters = parameters ?? new Dictionary<string, string>();
            // A designer opened for viewing only is passed canSave/canClose = false.
            this.canSave = GetParameter("canSave", true);
            this.canClose = GetParameter("canClose", true);
        }

        #region Parameters and state

        /// <summary>The parameter converted to T; the default when it is absent or empty.</summary>
        public T GetParameter<T>(string name, T defaultValue)
        {
            string value;
            if (!parameters.TryGetValue(name, out value) || string.IsNullOrEmpty(value))
                return defaultValue;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public event EventHandler IsDirtyChanged;
        public event EventHandler IsBusyChanged;
        public event EventHandler WindowTitleChanged;

        public bool IsDirty
        {
            get { return isDirty; }
            set
            {
                if (isDirty == value) return;
                isDirty = value;
                Raise(IsDirtyChanged);
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
        }

        protected void SetIsBusy(bool busy)
        {
            if (isBusy == busy) return;
            isBusy = busy;
            Raise(IsBusyChanged);
        }

        public string WindowTitle
        {
            get { return windowTitle; }
            set
            {
                windowTitle = value;
                Raise(WindowTitleChanged);
            }
        }

        public DesignerInformation DesignerInformation { get; set; }

        /// <summary>
        /// Bus of the designer's ValidationWatcher; the messages sidebar listens on it (a designer
        /// that sets it gets a messages panel when its sidebars hold none).
        /// </summary>
        public string ValidationNotificationBusId
        {
            get { return validationNotificationBusId; }
            set
            {
                validationNotificationBusId = value;
                SilverDispatcher.Send(() =>
                {
                    if (sidebarMessages == null)
                    {
                        sidebarMessages = new SidebarMessages(OnValidationSourceSelected);
                        sidebarItems.Add(sidebarMessages);
                    }
                    sidebarMessages.List.NotificationBusId = validationNotificationBusId;
                });
            }
        }

        /// <summary>Handlers touch controls, so they run on the UI thread.</summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
                SilverDispatcher.Send(() => handler(this, EventArgs.Empty));
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Runs on a background worker before the window is shown; subclasses open their editing
        /// session here.
        /// </summary>
        public virtual void Initialize(IBackgroundWorker worker)
        {
            worker.ShowMessage("Opening designer");
        }

        /// <summary>
        /// Collects the tabs shown beside the designer: the pages of the element's folder and its
        /// history. Runs off the UI thread, because the folder's pages are read from the server.
        /// </summary>
        protected void InitializePageViews(IBackgroundWorker worker, string folderId, string historyFolderId, ElementRegistration registration)
        {
            worker.ShowMessage("Loading pages");
            this.historyFolderId = historyFolderId;
            pageViews.Clear();
            if (!string.IsNullOrWhiteSpace(folderId))
            {
                FolderViewData viewData = LocalServicesHelper.CachingService.GetFolderViewData(folderId);
                if (viewData != null && viewData.Pages != null)
                    foreach (SilverlightPortalPage page in viewData.Pages.OfType<SilverlightPortalPage>())
                        pageViews.Add(new PageView(folderId, page.ConfigurationStorageID, page.ViewPageName));
            }
            if (!string.IsNullOrWhiteSpace(historyFolderId))
                pageViews.Add(new HistoryPageView(historyFolderId));
        }

        /// <summary>
        /// Builds the sidebars on the UI thread. The toolbox tree is loaded now unless the designer
        /// loads it later itself (InitializeToolbox).
        /// </summary>
        protected virtual void InitializeModels(IBackgroundWorker worker, bool initializeToolbox = true)
        {
            worker.ShowMessage("Loading designer tools");
            SilverDispatcher.Send(() =>
            {
                sidebarItems.AddRange(BuildPrimarySidebarGroupItems());
                sidebarItems.AddRange(BuildSecondarySidebarGroupItems());
                sidebarMessages = sidebarItems.OfType<SidebarMessages>().FirstOrDefault();
                foreach (IToolboxTreeProvider toolbox in sidebarItems.OfType<IToolboxTreeProvider>())
                {
                    // Dragging a toolbox node reports to the designer, which drops it on its surface.
                    toolbox.ToolboxTree.DragStart += (s, e) => ToolboxNodeDragStart(e.NodeModel, e.GetCurrentLocation(this));
                    toolbox.ToolboxTree.DragMove += (s, e) => ToolboxNodeDragMove(e.GetCurrentLocation(this));
                    toolbox.ToolboxTree.DragEnd += (s, e) => ToolboxNodeDragEnd(e.GetCurrentLocation(this));
                    if (initializeToolbox)
                        toolbox.Initialize(() => ToolboxModel);
                }
            });
        }

        /// <summary>Called once the window shows the designer.</summary>
        protected virtual void OnDesignerContextLoaded()
        {
        }

        #endregion

        #region Sidebar

        /// <summary>
        /// Whether the designer shows a toolbox panel; its tree may come later (InitializeToolbox),
        /// once the designer's model that supplies it is ready. Designers without one override it.
        /// </summary>
        public virtual bool HasToolboxModel
        {
            get { return true; }
        }

        protected virtual ISilverNodeModel ToolboxModel
        {
            get { return null; }
        }

        protected virtual ISilverNodeModel ComponentInspectorModel
        {
            get { return null; }
        }

        /// <summary>The toolbox panel: the toolbox tree, searchable when the designer allows it.</summary>
        protected virtual SidebarItem CreateSidebarToolbox()
        {
            return new SidebarToolbox(this);
        }

        protected SidebarPropertyEditor CreateSidebarPropertyEditor(string label)
        {
            return new SidebarPropertyEditor(() => IsDirty = true, OnContextEditorCreated, label);
        }

        private void OnContextEditorCreated(ContextEditor editor)
        {
            contextEditor = editor;
            foreach (Action<ContextEditor> action in pendingEditorActions)
                action(editor);
            pendingEditorActions.Clear();
            if (pendingContextBuilder != null)
                editor.SetContextBuilder(pendingContextBuilder);
        }

        /// <summary>Toolbox (when there is one), properties and the component explorer.</summary>
        protected virtual List<SidebarItem> BuildPrimarySidebarGroupItems()
        {
            List<SidebarItem> items = new List<SidebarItem>();
            if (HasToolboxModel)
            {
                SidebarItem toolbox = CreateSidebarToolbox();
                if (toolbox != null)
                    items.Add(toolbox);
            }
            items.Add(CreateSidebarPropertyEditor(null));
            ISilverNodeModel inspector = ComponentInspectorModel;
            if (inspector != null)
                items.Add(new SidebarExplorer(inspector, OnComponentSearchInspectorSelectedNodeChanged));
            return items;
        }

        protected virtual List<SidebarItem> BuildSecondarySidebarGroupItems()
        {
            return new List<SidebarItem>();
        }

        /// <summary>A message was picked; designers select the element it is about.</summary>
        protected virtual void OnValidationSourceSelected(IValidationWatcherSource source)
        {
        }

        protected virtual void OnComponentSearchInspectorSelectedNodeChanged(ISilverNodeModel node)
        {
        }

        protected virtual void OnRefreshValidationButtonClick(object sender, RoutedEventArgs e)
        {
            OnRefreshValidationButtonClick();
        }

        /// <summary>The property editor of the sidebar, once it is built.</summary>
        public ContextEditor ContextEditor
        {
            get { return contextEditor; }
        }

        /// <summary>
        /// Runs the action on the property editor (on the UI thread); kept until the editor exists
        /// when called early, such as while the designer initializes.
        /// </summary>
        protected internal void WithContextEditor(Action<ContextEditor> action)
        {
            if (!SilverDispatcher.IsOnUIThread)
                SilverDispatcher.Send(() => WithContextEditor(action));
            else if (contextEditor != null)
                action(contextEditor);
            else
                pendingEditorActions.Add(action);
        }

        /// <summary>
        /// Shows a context in the property editor; kept until the editor exists when called early.
        /// </summary>
        protected internal void SetContextBuilder(ContextBuilder builder)
        {
            pendingContextBuilder = builder;
            if (contextEditor != null)
                contextEditor.SetContextBuilder(builder);
        }

        #endregion

        #region View

        /// <summary>The designer surface.</summary>
        protected abstract UIElement Designer { get; }

        /// <summary>
        /// The window content: toolbar on top, the sidebar buttons and the open sidebar panel on the
        /// left, the designer with its page tabs filling the rest. Built on first use.
        /// </summary>
        public FrameworkElement GetView()
        {
            if (view != null)
                return view;

            view = this;
            view.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            view.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            view.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            view.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            view.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            view.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            StackPanel toolbar = new StackPanel { Orientation = Orientation.Horizontal };
            CreateToolbar(toolbar);
            // With a messages panel, validation can be run again from the toolbar.
            if (sidebarMessages != null)
            {
                Button refreshValidation = new Button { Content = "Refresh Validation", VerticalAlignment = VerticalAlignment.Center };
                NorbeTix.UI.Themes.ThemeManager.SetStyleKey(refreshValidation, "DesignerHeaderButton");
                refreshValidation.Click += OnRefreshValidationButtonClick;
                toolbar.Children.Add(refreshValidation);
            }
            Grid.SetColumnSpan(toolbar, 3);
            view.Children.Add(toolbar);

            Panel topArea = new StackPanel();
            CreateTopArea(topArea);
            Grid.SetRow(topArea, 1);
            Grid.SetColumnSpan(topArea, 3);
            view.Children.Add(topArea);

            SidebarGroupView sidebar = new SidebarGroupView(new SidebarGroup(sidebarItems));
            sidebar.ViewChanged += (group, panel) =>
            {
                sidebarZone.Content = panel;
                sidebarZone.Visibility = panel == null ? Visibility.Collapsed : Visibility.Visible;
            };
            Grid.SetRow(sidebar, 2);
            view.Children.Add(sidebar);

            sidebarZone = new ContentControl { Width = 300, Visibility = Visibility.Collapsed, HorizontalContentAlignment = HorizontalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch };
            Grid.SetRow(sidebarZone, 2);
            Grid.SetColumn(sidebarZone, 1);
            view.Children.Add(sidebarZone);

            UIElement content = Designer;
            if (pageViews.Count > 0)
            {
                TabControl tabs = new TabControl();
                tabs.Items.Add(new TabItem { Header = "Designer", Content = content });
                foreach (IPageView page in pageViews)
                    tabs.Items.Add(new TabItem { Header = page.Label, Tag = page, Content = new ContentControl() });
                // A page is loaded the first time its tab is opened.
                tabs.SelectionChanged += (s, e) =>
                {
                    TabItem tab = tabs.SelectedItem as TabItem;
                    IPageView page = tab == null ? null : tab.Tag as IPageView;
                    ContentControl zone = tab == null ? null : tab.Content as ContentControl;
                    if (page != null && zone != null && zone.Content == null)
                        page.ShowPage(zone);
                };
                content = tabs;
            }
            Grid.SetRow(content, 2);
            Grid.SetColumn(content, 2);
            view.Children.Add(content);

            // The property editor opens first, so a context set during Initialize is visible.
            SidebarItem properties = sidebarItems.OfType<SidebarPropertyEditor>().FirstOrDefault();
            if (properties != null)
                sidebar.SelectItem(properties);

            view.Loaded += (s, e) => OnDesignerContextLoaded();
            return view;
        }

        /// <summary>Adds the designer's buttons; the base adds none.</summary>
        protected virtual void CreateToolbar(Panel toolbar)
        {
        }

        /// <summary>Space above the designer, empty unless a designer fills it.</summary>
        protected virtual void CreateTopArea(Panel topArea)
        {
        }

        /// <summary>Keeps the button disabled while the designer is busy.</summary>
        protected void BindBusyStateToButton(Button button)
        {
            button.IsEnabled = !IsBusy;
            IsBusyChanged += (s, e) => button.IsEnabled = !IsBusy;
        }

        #endregion

        #region Workers

        /// <summary>
        /// Queues work to run on a background worker window; items run one after the other.
        /// </summary>
        protected void AppendWorker(IBackgroundWorkItem item)
        {
            lock (workItems)
            {
                workItems.Enqueue(item);
                if (workerRunning) return;
                workerRunning = true;
            }
            WorkerQueueChanged();
            SilverDispatcher.Send(RunNextWorkItem);
        }

        private void RunNextWorkItem()
        {
            IBackgroundWorkItem item;
            lock (workItems)
            {
                if (workItems.Count == 0)
                {
                    workerRunning = false;
                    item = null;
                }
                else
                    item = workItems.Dequeue();
            }
            currentWorkItem = item;
            WorkerQueueChanged();
            if (item == null)
                return;

            NorbeTix.UI.Controls.Workers.BackgroundWorker worker = new NorbeTix.UI.Controls.Workers.BackgroundWorker { CanCloseWhenCrashed = true };
            worker.Completed += (s, e) => SilverDispatcher.Send(() => { worker.Close(); RunNextWorkItem(); });
            worker.Crashed += (s, e) => SilverDispatcher.Send(RunNextWorkItem);
            worker.Show();
            worker.Start(item.Run);
        }

        /// <summary>The work item running now (first) and those still queued.</summary>
        protected IBackgroundWorkItem[] WorkItems
        {
            get
            {
                lock (workItems)
                {
                    IBackgroundWorkItem running = currentWorkItem;
                    return (running == null ? workItems : new[] { running }.Concat(workItems)).ToArray();
                }
            }
        }

        /// <summary>Called when work is queued, when the next item starts and when the queue runs empty.</summary>
        protected virtual void WorkerQueueChanged()
        {
        }

        #endregion

        #region Save and close

        public virtual string SaveDialogTitle
        {
            get { return "Save"; }
        }

        /// <summary>Heading of the similar elements listed in the save dialog.</summary>
        protected virtual string DuplicatesLabel
        {
            get { return "Similar elements:"; }
        }

        protected virtual bool CanSave()
        {
            return canSave;
        }

        /// <summary>Elements like the one saved, listed in the save dialog; none by default.</summary>
        protected virtual DuplicateElement[] GetDuplicatesAsync()
        {
            return new DuplicateElement[0];
        }

        /// <summary>
        /// Saves the element: the session's edits go to the server off the UI thread, then
        /// CompleteSave runs.
        /// </summary>
        protected abstract void Save(bool isUserAction, string comment, Action afterSave);

        protected void DefaultSaveButtonClickHandler(object sender, RoutedEventArgs e)
        {
            StartSaveProcess(true, null);
        }

        /// <summary>
        /// Asks for the save comment (listing similar elements) and saves; afterSave runs once the
        /// save is complete. Cancelling the dialog saves nothing.
        /// </summary>
        protected void StartSaveProcess(bool isUserAction, Action afterSave)
        {
            if (!CanSave()) return;
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(() => StartSaveProcess(isUserAction, afterSave));
                return;
            }

            SaveDialog dialog = new SaveDialog(null, false) { WindowTitle = SaveDialogTitle, SimilarProjectsLabel = DuplicatesLabel };
            dialog.Closed += (s, e) =>
            {
                if (dialog.DialogResult == true)
                    Save(isUserAction, dialog.SpecifiedComment, afterSave);
            };
            dialog.Show();
            SilverDispatcher.StartSafeThread(() =>
            {
                DuplicateElement[] duplicates = GetDuplicatesAsync();
                SilverDispatcher.Send(() => dialog.Duplicates = duplicates);
            });
        }

        /// <summary>
        /// Ends a save that reached the server (called off the UI thread): the save comment goes to
        /// the element's history, the designer is clean again and afterSave runs on the UI thread.
        /// </summary>
        protected void CompleteSave(string elementId, string comment, Action afterSave)
        {
            IsDirty = false;
            if (afterSave != null)
                SilverDispatcher.Send(afterSave);
            // The element is saved: a comment that fails to post doesn't turn the save into a failure.
            if (!string.IsNullOrWhiteSpace(comment))
                SilverDispatcher.StartSafeThread(() => SilverServices.CommentService.AddQuickComment(SilverServices.Context, elementId, comment));
        }

        /// <summary>Raised when the designer asks its window to close.</summary>
        public event EventHandler CloseRequested;

        /// <summary>
        /// Closes the designer; with unsaved edits the user chooses to save first, close without
        /// saving, or stay.
        /// </summary>
        protected void CloseWindowButtonClickHandler(object sender, RoutedEventArgs e)
        {
            if (!IsDirty || !canSave)
            {
                RequestClose();
                return;
            }
            SaveDialog dialog = new SaveDialog("Save the changes before closing?", true) { WindowTitle = SaveDialogTitle, SimilarProjectsLabel = DuplicatesLabel };
            dialog.Closed += (s, a) =>
            {
                if (dialog.MessageDialogResult == MessageDialogButton.Yes && CanSave())
                    Save(true, dialog.SpecifiedComment, RequestClose);
                else if (dialog.MessageDialogResult == MessageDialogButton.No)
                    RequestClose();
            };
            dialog.Show();
        }

        private void RequestClose()
        {
            EventHandler handler = CloseRequested;
            if (handler != null)
                SilverDispatcher.Send(() => handler(this, EventArgs.Empty));
        }

        /// <summary>Called after the window closed; the designer is disposed right after.</summary>
        protected virtual void OnWindowClosed(object sender, EventArgs e)
        {
        }

        internal void WindowClosed()
        {
            OnWindowClosed(this, EventArgs.Empty);
            Dispose();
        }

        /// <summary>
        /// Renders the designer to PNG images for the element's preview and its thumbnail (at most
        /// 150 pixels on the longer side). The thumbnail draws the given views one over another (the
        /// preview source when none is given). Both are null when a source has no size yet.
        /// </summary>
        protected void GetPreviewAndThumbnail(UIElement previewSource, out byte[] thumbnail, out byte[] preview, params UIElement[] views)
        {
            UIElement[] thumbnailSources = views == null || views.Length == 0 ? new[] { previewSource } : views;
            preview = Render(new[] { previewSource }, 1d);
            Size size = thumbnailSources[0] == null ? Size.Empty : thumbnailSources[0].RenderSize;
            double scale = size.IsEmpty || size.Width <= 0 || size.Height <= 0 ? 1d : Math.Min(1d, ThumbnailSize / Math.Max(size.Width, size.Height));
            thumbnail = Render(thumbnailSources, scale);
        }

        private static byte[] Render(UIElement[] sources, double scale)
        {
            if (sources[0] == null) return null;
            Size size = sources[0].RenderSize;
            int width = (int)Math.Ceiling(size.Width * scale), height = (int)Math.Ceiling(size.Height * scale);
            if (width <= 0 || height <= 0) return null;

            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.PushTransform(new ScaleTransform(scale, scale));
                foreach (UIElement source in sources)
                    if (source != null)
                        context.DrawRectangle(new VisualBrush(source), null, new Rect(source.RenderSize));
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Hands over an object the designer disposes when it is disposed itself.</summary>
        public void NeedsCleanup(IDisposable item)
        {
            if (item == null) return;
            lock (cleanupItems)
            {
                if (!cleanupItems.Contains(item))
                    cleanupItems.Add(item);
            }
        }

        /// <summary>Releases the sidebars and the objects handed to NeedsCleanup; subclasses close their editing session.</summary>
        public virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            foreach (SidebarItem item in sidebarItems)
                item.Dispose();
            sidebarItems.Clear();

            IDisposable[] toDispose;
            lock (cleanupItems)
            {
                toDispose = cleanupItems.ToArray();
                cleanupItems.Clear();
            }
            foreach (IDisposable item in toDispose)
                item.Dispose();
        }

        #endregion
    }
}
