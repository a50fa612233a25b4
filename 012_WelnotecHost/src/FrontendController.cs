using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Workers;
using Welnotec.Core;
using Welnotec.Host.Actions;
using Welnotec.Host.LocalServices;
using Welnotec.Host.Models;
using Welnotec.Host.NavigationData;
using Welnotec.Host.Views;

namespace Welnotec.Host
{
    /// <summary>
    /// The portal's controller: loads the signed-in user's portal into the Page, builds the
    /// Frontend, and carries out what its panels ask for (navigation, history, search, actions,
    /// chrome and toolbar state).
    /// </summary>
    internal sealed class FrontendController : IFrontendController
    {
        private readonly Page page;
        private readonly NavigationStateHelper navigationState = new NavigationStateHelper();
        private readonly NotificationsController notifications = new NotificationsController();
        private readonly List<NavigationHistoryEntry> history = new List<NavigationHistoryEntry>();
        private int historyIndex = -1;
        private bool movingInHistory;
        private int historyTarget;
        private bool started;
        private ToolbarMode toolbarMode = ToolbarMode.Navigation;
        private string defaultLogoKey;
        private ActionHeader[] globalActions = new ActionHeader[0];
        private WindowContentView folderWindow;

        public FrontendController(Page page)
        {
            this.page = page;
            NavigateToFolder.AfterNavigating += this.OnAfterNavigating;
            this.navigationState.ChromeChanged += (s, e) => this.RaiseChromeSettingChanged();
            this.navigationState.DesignerInfoChanged += this.OnDesignerInfoChanged;
            ShowDesignersHelper.DesignerClosed += this.OnDesignerClosed;
        }

        /// <summary>
        /// The main window's views; null until Initialize has built them.
        /// </summary>
        internal Frontend Content { get; private set; }

        public event EventHandler<EventArgs> FrontendViewsLoaded;
        public event EventHandler<EventArgs> ToolbarModeChanged;
        public event EventHandler<EventArgs> LogoChanged;
        public event EventHandler<ChromeSettingEventArgs> ChromeSettingChanged;

        /// <summary>
        /// Runs on a worker thread: takes the user's portal set-up (the start has loaded it; a
        /// restart loads it again), then builds the views on the UI thread and opens the start
        /// location. Called again after a restart for another user.
        /// </summary>
        public void Initialize(IBackgroundWorker worker)
        {
            worker.ShowMessage("Loading portal settings.");
            UserPortalSetupInfo info = this.started || SilverApplication.Current.UserPortalSetupInfo == null
                ? new PortalSettingsServiceClient().GetPortalSetupInfo(SilverServices.Context)
                : SilverApplication.Current.UserPortalSetupInfo;
            SilverApplication.Current.UserPortalSetupInfo = info;
            LocalServices.AccountService.Instance.InitializeService(info);
            PortalSettingsService.Instance.Load(info);
            TranslationService.Instance.Initialize();

            worker.ShowMessage("Loading folders.");
            NavigationItemStorage.Initialize();
            this.globalActions = SilverServices.CommonActionService.GetGlobalActionHeaders(SilverServices.Context, new EntityActionType[1]) ?? new ActionHeader[0];

            // A restart cleared the bus listeners and client-event registrations: subscribe again.
            this.notifications.Initialize();
            NotificationsHelper.Instance.SubscribeToNotificationBus<NavigationCompletedMessage>(KnownNotificationBuses.NavigationNotificationBus, this.OnNavigationCompleted, MessageThreadOption.BackgroundThread);

            worker.ShowMessage("Building portal.");
            NavigationBookmark bookmark = null;
            bool built = false;
            SilverDispatcher.Send(() =>
            {
                if (!this.started)
                    this.navigationState.InitializeNavigationState();
                bookmark = this.navigationState.BuildCurrentBookmark();

                if (this.Content != null)
                {
                    this.Content.Controller = null;
                    this.page.LayoutRoot.Children.Remove(this.Content);
                }
                this.Content = new Frontend();
                // A user without portal access has been sent away by the Frontend, which then
                // builds no views.
                built = this.Content.TopBar != null;
                if (built)
                {
                    this.page.LayoutRoot.Children.Insert(0, this.Content);
                    this.Content.Controller = this;
                    this.RaiseChromeSettingChanged();
                }
            });
            this.started = true;
            if (!built)
                return;
            this.FrontendViewsLoaded.RaiseEvent(this, EventArgs.Empty);

            this.history.Clear();
            this.historyIndex = -1;
            if (bookmark != null && !bookmark.IsEmpty)
                NavigateToFolder.OpenFolder(bookmark.FolderId, bookmark.PageName);
            else if (!this.IgnoreDefaultFolderAtStartup)
                this.GoHome();
            this.ShowStartupDialog(info);
        }

        /// <summary>
        /// Opens the portal's start-up page in a popup while the user has start-up assignments to
        /// do; the dialog closes itself once none are left.
        /// </summary>
        private void ShowStartupDialog(UserPortalSetupInfo info)
        {
            PopUpFolderPage page = info == null || info.PortalSettings == null ? null : info.PortalSettings.StartupPopUpPage;
            if (page == null || string.IsNullOrEmpty(page.FolderID))
                return;
            if (DecisionsFramework.Utilities.ArrayUtilities.IsEmpty(SilverServices.AssignmentService.GetMyStartupAssignments(SilverServices.Context)))
                return;
            SilverDispatcher.Send(() => new StartupDialog(page).Show());
        }

        /// <summary>
        /// Records each move of the main view: the address bar (bookmark) follows it, the top bar's
        /// page menu and breadcrumbs are rebuilt for the new folder, and it is added to the history
        /// unless it was made by going back or forward. Runs on the navigation's worker thread.
        /// </summary>
        private void OnAfterNavigating(object sender, NavigateToFolderEventArgs e)
        {
            // The browser's address is written on the UI thread.
            SilverDispatcher.Send(() => this.navigationState.UpdateNavigationState(new NavigationBookmark { FolderId = e.NewFolderId, PageName = e.NewPageName }));
            if (this.Content != null)
                this.Content.UpdateMenuItems(e.NewFolderId);
            if (this.movingInHistory)
            {
                // The history moves only when the navigation happened (a listener may cancel it).
                this.historyIndex = this.historyTarget;
                return;
            }
            NavigationHistoryEntry entry = new NavigationHistoryEntry { FolderId = e.NewFolderId, PageName = e.NewPageName };
            if (this.historyIndex >= 0 && this.history[this.historyIndex].FolderId == entry.FolderId && this.history[this.historyIndex].PageName == entry.PageName)
                return;
            // A new move drops the entries ahead of the current one.
            this.history.RemoveRange(this.historyIndex + 1, this.history.Count - this.historyIndex - 1);
            this.history.Add(entry);
            this.historyIndex = this.history.Count - 1;
        }

        /// <summary>
        /// A move meant for a window (open in window, folders that always open in a new window)
        /// opens the folder in a WindowContentView. While that window is open it follows each
        /// navigation itself, so no second one is opened.
        /// </summary>
        private void OnNavigationCompleted(NavigationCompletedMessage message)
        {
            if (message.ShowInWindow)
                SilverDispatcher.Send(() => this.ShowFolderWindow(message));
        }

        /// <summary>The window loads the folder on a worker and is shown once that has finished.</summary>
        private void ShowFolderWindow(NavigationCompletedMessage message)
        {
            if (this.folderWindow != null)
                return;
            WindowContentView window = new WindowContentView(message);
            // A closed window, or one whose open failed, is let go so the next request opens one.
            EventHandler release = (s, e) =>
            {
                window.Dispose();
                this.folderWindow = null;
            };
            window.Closed += release;
            NorbeTix.UI.Controls.Workers.BackgroundWorker worker = new NorbeTix.UI.Controls.Workers.BackgroundWorker { CanCloseWhenCrashed = true };
            worker.Completed += (s, e) => SilverDispatcher.Send(() =>
            {
                worker.Close();
                window.Show();
            });
            worker.Crashed += (s, e) => release(s, e);
            this.folderWindow = window;
            worker.Show();
            worker.Start(window.Initialize);
        }

        /// <summary>
        /// A designer or run link in the address (FlowId, RuleId, FormId, PageId or ReportId, with
        /// Action=Edit or Run) opens the element's designer, or runs it as the action handlers do:
        /// a flow is run (asking for its inputs), a form, page or report previewed. A run leaves no
        /// designer in the address; an open designer stays in it until its window closes.
        /// </summary>
        private void OnDesignerInfoChanged(object sender, EventArgs e)
        {
            DesignerInfo info = this.navigationState.DesignerInfo;
            if (info == null)
                return;
            // The link's folder is opened on its own; the previews take the element's folder.
            string id = info.RegistrationId;
            if (info.DesignerAction == DesignerAction.Edit)
            {
                if (info.DesignerToShow == DesignerToShow.Flow)
                    ShowDesignersHelper.ShowFlowDesigner(id);
                else if (info.DesignerToShow == DesignerToShow.Rule)
                    ShowDesignersHelper.ShowRuleDesigner(id, null);
                else if (info.DesignerToShow == DesignerToShow.Form)
                    ShowDesignersHelper.ShowFormDesigner(id);
                else if (info.DesignerToShow == DesignerToShow.Page)
                    ShowDesignersHelper.ShowPageDesigner(null, id, null);
                else if (info.DesignerToShow == DesignerToShow.Report)
                    ShowDesignersHelper.ShowReportDesigner(id, null);
                return;
            }
            if (info.DesignerToShow == DesignerToShow.Flow)
                ShowDesignersHelper.ShowRunFlowFromInput(id);
            else if (info.DesignerToShow == DesignerToShow.Form)
                ShowDesignersHelper.ShowFormPreview(id);
            else if (info.DesignerToShow == DesignerToShow.Page)
                ShowDesignersHelper.ShowPagePreview(null, id);
            else if (info.DesignerToShow == DesignerToShow.Report)
                ShowDesignersHelper.ShowReportPreview(null, id, null);
            this.navigationState.ResetDesignerNavigationState();
        }

        private void OnDesignerClosed(string registrationId)
        {
            DesignerInfo info = this.navigationState.DesignerInfo;
            if (info != null && info.RegistrationId == registrationId)
                this.navigationState.ResetDesignerNavigationState();
        }

        private void MoveInHistory(int step)
        {
            // On a worker the navigation and its after-event finish before the flag is cleared.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(() => this.MoveInHistory(step));
                return;
            }
            int index = this.historyIndex + step;
            if (index < 0 || index >= this.history.Count)
                return;
            this.historyTarget = index;
            NavigationHistoryEntry entry = this.history[index];
            this.movingInHistory = true;
            try
            {
                NavigateToFolder.OpenFolder(entry.FolderId, entry.PageName);
            }
            finally
            {
                this.movingInHistory = false;
            }
        }

        public void GoBack()
        {
            this.MoveInHistory(-1);
        }

        public void GoForward()
        {
            this.MoveInHistory(1);
        }

        /// <summary>
        /// Opens the portal's default folder and page; without one, the user's default folder, and
        /// last the root.
        /// </summary>
        public void GoHome()
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(this.GoHome);
                return;
            }
            string folderId = PortalSettingsServiceHelper.DefaultFolderId;
            string pageName = PortalSettingsServiceHelper.NavigateDefaultPageName;
            if (string.IsNullOrEmpty(folderId))
            {
                folderId = NavigationItemService.GetDefaultFolderId();
                pageName = null;
            }
            if (string.IsNullOrEmpty(folderId))
                folderId = NavigationItemStorage.Root.FolderId;
            NavigateToFolder.OpenFolder(folderId, pageName);
        }

        public void GoToUserHomeFolder()
        {
            string folderId = NavigationItemStorage.HomeFolderId;
            NavigateToFolder.OpenFolder(string.IsNullOrEmpty(folderId) ? NavigationItemStorage.Root.FolderId : folderId);
        }

        public void GoToSettingsFolder()
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(this.GoToSettingsFolder);
                return;
            }
            NavigateToFolder.OpenFolder(NavigationItemService.GetSystemFolderId(SystemFolder.Settings));
        }

        /// <summary>
        /// Reloads the current folder from the server; the views showing it refresh on the
        /// folder-changed message this sends.
        /// </summary>
        public void Refresh()
        {
            if (!string.IsNullOrEmpty(this.CurrentFolderId))
                CachingService.Instance.RefreshFolderViewData(this.CurrentFolderId);
        }

        public void GoTo(string path)
        {
            NavigateToFolder.Navigate(path);
        }

        /// <summary>
        /// Items with their own navigation (such as the recent-folders root) open their folder when
        /// they are an entity, and the user's home folder otherwise.
        /// </summary>
        public void CustomNavigateTo(NavigationItem navigationItem)
        {
            if (navigationItem != null && navigationItem.IsEntity)
                NavigateToFolder.OpenFolder(navigationItem.FolderId);
            else
                this.GoToUserHomeFolder();
        }

        /// <summary>
        /// Finds the entities matching the search and lists them in the content area's browser.
        /// The server filters by text, types, folder and tags; dates and authors are applied here.
        /// </summary>
        public void RunSearch(SearchItem search)
        {
            if (search == null || this.Content == null)
                return;
            ContentView view = this.Content.ContentView;
            // The shown folder is forgotten, so opening it again replaces the results.
            view.ShowEmptyContent();
            view.ShowBrowser(view.FolderBrowser == null, true, false);
            view.FolderBrowser.ShowHidden = !search.ExcludeHidden;
            string folderId = (search.SearchInCurrentFolderOnly || search.SearchInCurrentFolderAndSubFolder) ? this.CurrentFolderId : null;
            EntityTypeInfo[] types = (search.EntityType ?? new string[0]).Select(t => new EntityTypeInfo { EntityTypeName = t }).ToArray();
            SilverDispatcher.StartSafeThread(() =>
            {
                EntityHeaderData[] found = SilverServices.CommonActionService.SearchEntities(SilverServices.Context, search.TextToSearch ?? string.Empty, types, !search.SearchInCurrentFolderOnly, false, null, null, false, !search.ExcludeHidden, null, null, search.Tags, folderId,
                    search.SearchInCurrentFolderOnly ? DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.FolderSearchType.Current : DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.FolderSearchType.Down) ?? new EntityHeaderData[0];
                view.FolderBrowser.LoadEntitiesAsync(search.Filter(found, AccountService.Instance.Account == null ? null : AccountService.Instance.Account.AccountID).ToArray());
            });
        }

        public List<ContextMenuItem> GetFrontendActionsMenu(NavigationItem item, ActionHeader[] currentItemActions)
        {
            if (item == null)
                return this.GetPortalActionsMenu();
            // The global actions come with the folder's own, as in the tree's menus.
            return ContextMenuItemsBuilder.BuildFolderActions(this.GlobalActions.Union(currentItemActions ?? new ActionHeader[0]).ToArray(), item.EntityClassName, item.EntityId, item.ParentId).ToList();
        }

        public List<ContextMenuItem> GetPortalActionsMenu()
        {
            return ContextMenuItemsBuilder.BuildFolderActions(this.GlobalActions, null, null, this.CurrentFolderId).ToList();
        }

        public void HandleActions(BaseActionType[] actions, string entityClassName, string entityId, string folderId)
        {
            foreach (BaseActionType action in actions ?? new BaseActionType[0])
                ActionHelper.ExecuteCommand(action, SilverServices.Context, entityClassName, entityId, folderId);
        }

        /// <summary>
        /// Presents the folder's page inside the layer instead of the main view, and shows the
        /// layer.
        /// </summary>
        public void ShowPageInLayer(SilverLayer layer, string folderId, string pageName, params DataPair[] pageParameters)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(() => this.ShowPageInLayer(layer, folderId, pageName, pageParameters));
                return;
            }
            ViewPageData data = NavigationItemStorage.GetPortalPage(folderId, pageName, double.MaxValue);
            if (data == null)
                return;
            SilverDispatcher.Send(() =>
            {
                System.Windows.Controls.ContentControl holder = new System.Windows.Controls.ContentControl();
                layer.Content = holder;
                PagePresenterFactory.PresentPage(holder, folderId, data, false, false, pageParameters);
                if (!layer.IsShown)
                    layer.Show();
            });
        }

        public bool IsApplicationStoreVisible
        {
            get { return SilverApplication.Current.UserPortalSetupInfo != null && !string.IsNullOrEmpty(SilverApplication.Current.UserPortalSetupInfo.InstanceName); }
        }

        public bool IsAccountVisible
        {
            get { return AccountService.Instance.Account != null; }
        }

        public bool IgnoreDefaultFolderAtStartup { get; set; }

        public void ShowSystemInformation()
        {
            new SystemInformationsDialog().Show();
        }

        public void Logout()
        {
            SilverApplication.Current.Logout();
        }

        public void LockPortal()
        {
            SilverApplication.Current.LockPortal();
        }

        public string CurrentFolderId
        {
            get { return NavigateToFolder.CurrentFolderId; }
        }

        public Rect GetContentViewRect()
        {
            if (this.Content == null || this.Content.ContentView == null || Application.Current.RootVisual == null)
                return Rect.Empty;
            FrameworkElement view = this.Content.ContentView;
            Point origin = view.TransformToVisual(Application.Current.RootVisual).Transform(new Point(0, 0));
            return new Rect(origin, new Size(view.ActualWidth, view.ActualHeight));
        }

        public void UpdateDesignerNavigationState(DesignerInformation designerInformation)
        {
            this.navigationState.UpdateDesignerNavigationState(designerInformation);
        }

        public void ResetDesignerNavigationState()
        {
            this.navigationState.ResetDesignerNavigationState();
        }

        public ToolbarMode ToolbarMode
        {
            get { return this.toolbarMode; }
            set
            {
                if (this.toolbarMode == value)
                    return;
                this.toolbarMode = value;
                this.ToolbarModeChanged.RaiseEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The portal's own logo when its settings hold one; otherwise the theme image named by
        /// DefaultLogoKey.
        /// </summary>
        public ImageSource LogoSource
        {
            get
            {
                ImageSource logo = PortalSettingsServiceHelper.LogoSource;
                if (logo != null || string.IsNullOrEmpty(this.defaultLogoKey))
                    return logo;
                string uri = ThemeManager.Instance.GetThemedImageByKey(this.defaultLogoKey);
                return string.IsNullOrEmpty(uri) ? null : new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
            }
        }

        public string DefaultLogoKey
        {
            get { return this.defaultLogoKey; }
            set
            {
                if (this.defaultLogoKey == value)
                    return;
                this.defaultLogoKey = value;
                this.LogoChanged.RaiseEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// True when the address names a chrome setting this portal knows.
        /// </summary>
        public bool HasChromeSetting
        {
            get { return ParseChrome(this.navigationState.Chrome).HasValue; }
        }

        public ChromeSetting ChromeSetting
        {
            get { return ParseChrome(this.navigationState.Chrome) ?? ChromeSetting.None; }
        }

        internal static ChromeSetting? ParseChrome(string chrome)
        {
            ChromeSetting setting;
            if (!string.IsNullOrEmpty(chrome) && Enum.TryParse(chrome, true, out setting) && Enum.IsDefined(typeof(ChromeSetting), setting))
                return setting;
            return null;
        }

        private void RaiseChromeSettingChanged()
        {
            this.ChromeSettingChanged.RaiseEvent(this, new ChromeSettingEventArgs(this.HasChromeSetting, this.ChromeSetting));
        }

        public ActionHeader[] GlobalActions
        {
            get { return this.globalActions; }
        }

        /// <summary>
        /// Breadcrumbs are shown when the portal runs inside the desktop host.
        /// </summary>
        public bool ActiveBreadcrumbs
        {
            get { return WinHostHelper.IsAppHostedFromWinHost; }
        }
    }
}
