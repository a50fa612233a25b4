/*
 * Shows the knowledge-base items of one folder in a list, opens the chosen item in a content
 * window or runs its link action, and lets the user search and filter that list. Data loads off
 * the UI thread through the knowledge-base and folder services; only the results go back to the UI
 * through SilverDispatcher. Folder, entity and action messages from the notification buses reload
 * the list or close the open content window. The Items property is the shared source: folder loads
 * and searches write it, and the type filter reads from it. InitializePart must run first, since
 * it picks the folder the part starts on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.KnowledgeBase;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Core.Helpers;

namespace Welnotec.Components.Page.KnowledgeBase
{
    public partial class KnowledgeBasePart : SilverPart, IElementLinkProvider
    {
        private string folderId;
        private Popup searchPopup;
        private SilverWindow window;
        /// <summary>
        /// Output of the last type filter. filterCheck_Click rebuilds it from Items each time, so
        /// filters never stack.
        /// </summary>
        private KnowledgeBaseResult[] result;
        /// <summary>
        /// Action list from the last link lookup. The background lookup fills it, and InvokeAction
        /// runs its first entry.
        /// </summary>
        private BaseActionType[] actions;
        /// <summary>
        /// Backing field for Items: the full set from the last folder load or search, before any
        /// filtering.
        /// </summary>
        private KnowledgeBaseResult[] items;
        /// <summary>
        /// Starts as true, so the page context's folder replaces the configured FolderID by
        /// default.
        /// </summary>
        private bool setCurrentFolder = true;
        /// <summary>
        /// One search panel reused by every search popup. bnSearch_Click must clear the old popup's
        /// Child before it can host the panel again.
        /// </summary>
        private KnowledgeBaseSearchPanel searchPanel = new KnowledgeBaseSearchPanel();

        /// <summary>
        /// Wires the load, tree-selection, list-click and popular-article handlers, then subscribes
        /// to the buses. Because of that, bus messages can arrive before InitializePart has run.
        /// </summary>
        public KnowledgeBasePart()
        {
            this.InitializeComponent();
            this.Title = "KnowledgeBase";
            this.ComponentName = "KnowledgeBase";
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;
            Loaded += new RoutedEventHandler(KnowledgeBasePart_Loaded);
            this.selReport.SelectedNodeChanged += new SilverTreeNodeEventHandler(selReport_SelectedNodeChanged);
            // The handler runs on the left button's release, despite its name. By then the list
            // has already updated SelectedItem for the click.
            this.lstArticles.MouseLeftButtonUp += new MouseButtonEventHandler(lstArticles_MouseLeftButtonDown);
            this.pnlPopular.OnPopularArticleClick += new MouseEventHandler(pnlPopular_OnPopularArticleClick);
            SubscribeToNotificationBusEvents();
        }

        /// <summary>
        /// Handles a click in the popular-articles list by building a KnowledgeBaseResult from the
        /// entity header and showing it in a new content window. Unlike the main list, every type
        /// opens in a window here, links included.
        /// </summary>
        private void pnlPopular_OnPopularArticleClick(object sender, MouseEventArgs e)
        {
            // The click point is checked against the selected item's container. A click elsewhere
            // in the list, where the selection does not change, then opens nothing.
            GlobalPoint point = (GlobalPoint)e;
            ListBox lstPopularArticles = sender as ListBox;
            ListBoxItem item = (ListBoxItem)this.pnlPopular.PopularList.ItemContainerGenerator.ContainerFromItem(lstPopularArticles.SelectedItem);

            if ((item != null) && (point.IsInside(item)))
            {
                if (lstPopularArticles.SelectedValue != null)
                {
                    KnowledgeBaseContentView kbContentView = new KnowledgeBaseContentView();

                    EntityHeaderData data = (EntityHeaderData)lstPopularArticles.SelectedValue;
                    KnowledgeBaseResult selectedResult = new KnowledgeBaseResult();
                    selectedResult.EntityName = data.EntityName;
                    selectedResult.Description = data.EntityDescription;
                    selectedResult.ID = data.Id;
                    selectedResult.ModifiedDate = data.ModifiedDate;
                    string shortTypeName = data.ShortTypeName;

                    // Maps the header's short type name to both the EntityType enum and its
                    // matching Is* flag, because the type filter reads the flags. A name outside
                    // these six leaves both at their defaults, so no filter checkbox matches that
                    // item.
                    if (shortTypeName != null)
                    {
                        switch (shortTypeName)
                        {
                            case "Document":
                                selectedResult.EntityType = KnowledgeBaseType.Document;
                                selectedResult.IsDocument = true;
                                break;
                            case "Alert":
                                selectedResult.EntityType = KnowledgeBaseType.Alert;
                                selectedResult.IsAlert = true;
                                break;
                            case "Article":
                                selectedResult.EntityType = KnowledgeBaseType.Article;
                                selectedResult.IsArticle = true;
                                break;
                            case "ExternalLink":
                                selectedResult.EntityType = KnowledgeBaseType.Link;
                                selectedResult.IsExternalLink = true;
                                break;
                            case "InternalLink":
                                selectedResult.EntityType = KnowledgeBaseType.InternalLink;
                                selectedResult.IsInternalLink = true;
                                break;
                            case "FAQ":
                                selectedResult.EntityType = KnowledgeBaseType.FAQ;
                                selectedResult.IsFAQ = true;
                                break;
                        }
                    }

                    kbContentView.Result = selectedResult;
                    // Only the newest window is kept in this field, and CloseWindow acts on that one
                    // alone; the view's close event closes its own window.
                    this.window = new SilverWindow(kbContentView);
                    SilverWindow openedWindow = this.window;
                    kbContentView.CloseViewWindow += (s, a) => openedWindow.Close();
                    // The title is the raw short type name, so an external link's window reads
                    // "ExternalLink".
                    this.window.Title = data.ShortTypeName;
                    this.window.CanClose = true;
                    this.window.CanResize = true;
                    this.window.CanMaximize = true;
                    window.Show();
                }
            }
        }

        /// <summary>
        /// All three listeners are bound to this part. The folder listeners compare the message's
        /// folder to FolderID, and the action listener compares its folder the other way round.
        /// </summary>
        protected override void SubscribeToNotificationBusEvents()
        {
            this.AddListener<FolderEntitiesChangedMessage>(KnownNotificationBuses.FolderNotificationBus,
                OnFolderEntitiesChanged);
            this.AddListener<ActionMessage>(KnownNotificationBuses.ActionsNotificationBus, this.OnActionFired);
            this.AddListener<FolderChangedMessage>(KnownNotificationBuses.FolderNotificationBus, this.OnFolderChanged);
        }

        /// <summary>
        /// Entity changes in the shown folder reload the list in the background and refresh the
        /// popular and tutorial panels. Messages about other folders are ignored.
        /// </summary>
        private void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message)
        {
            Action a = null;

            if (FolderID == message.FolderId)
            {
                this.InitializeKnowledgeBasePart();

                if (a == null)
                    a = new Action(() => this.Refresh());

                SilverDispatcher.Send(a);
            }
        }

        /// <summary>
        /// The close is sent to the UI thread, because the window belongs to that thread even when
        /// disposal does not run on it.
        /// </summary>
        protected override void UIDispose(bool disposing)
        {
            base.UIDispose(disposing);
            SilverDispatcher.Send(new Action(() => CloseWindow()));
        }

        /// <summary>
        /// If the shown folder itself changed, the part reloads and refreshes. A change to any
        /// other folder only closes the tracked content window.
        /// </summary>
        private void OnFolderChanged(FolderChangedMessage message)
        {
            Action a = null;

            if (this.FolderID == message.FolderId)
            {
                this.InitializeKnowledgeBasePart();

                if (a == null)
                    a = new Action(() => this.Refresh());

                SilverDispatcher.Send(a);
            }

            else
                SilverDispatcher.Send(new Action(() => CloseWindow()));
        }

        /// <summary>
        /// Decides from the action's folder and name whether the open content window is stale.
        /// </summary>
        private void OnActionFired(ActionMessage message)
        {
            Action a = null;
            Action b = null;

            // For an action in another folder, the part reloads, refreshes and closes the window,
            // but only while a content window is shown. With no window open, the action does
            // nothing here.
            if (message.FolderID != FolderID)
            {
                if (a == null)
                    a = new Action(() =>
                    {
                        if ((this.window != null) && (this.window.IsShown))
                        {
                            this.InitializeKnowledgeBasePart();
                            this.Refresh();
                            this.CloseWindow();
                        }
                    });

                SilverDispatcher.Send(a);
            }

            else if ((message.ActionName.Contains("Move To")) || (message.ActionName.Contains("See Audit History"))
                || (message.ActionName.Contains("Delete")) || (message.ActionName.Contains("Edit"))
                || (message.ActionName.Contains("Set Dates")) || (message.ActionName.Contains("Clear Dates")))
            {
                // In the shown folder, the window closes only when the action name contains one of
                // the listed phrases. For example, "Delete Article" closes it, while "Open URL"
                // leaves it open.
                if (b == null)
                    b = new Action(() => CloseWindow());

                SilverDispatcher.Send(b);
            }
        }

        /// <summary>
        /// Only the newest window stored in the field is closed. Earlier windows close through
        /// their own view's close event.
        /// </summary>
        private void CloseWindow()
        {
            if (this.window != null)
                this.window.Close();
        }

        /// <summary>
        /// Reloads only the popular and tutorial panels. The article list is refreshed by the
        /// reload methods.
        /// </summary>
        private void Refresh()
        {
            this.pnlPopular.RefreshPopularPanel();
            this.imgThumb.RefreshKBTutorial();
        }

        /// <summary>
        /// Opens the clicked list item. Links run their action with no window, and every other type
        /// opens a content window.
        /// </summary>
        private void lstArticles_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GlobalPoint point = (GlobalPoint)(MouseEventArgs)e;
            ListBox lstArticles = sender as ListBox;
            ListBoxItem item = (ListBoxItem)this.lstArticles.ItemContainerGenerator.ContainerFromItem(lstArticles.SelectedItem);

            // Nothing happens unless the release lands on the container of the selected item and a
            // value is selected.
            if ((item != null) && (point.IsInside(item)))
            {
                if (lstArticles.SelectedValue != null)
                {
                    KnowledgeBaseContentView kbContentView = new KnowledgeBaseContentView();

                    string viewTitle = string.Empty;
                    kbContentView.Result = (KnowledgeBaseResult)lstArticles.SelectedValue;

                    if (kbContentView.Result.EntityType == KnowledgeBaseType.Link)
                    {
                        // The action lookup and popularity update run off the UI thread. The
                        // item's ID and folder are read from the view inside the closure, so they
                        // come from the selected result.
                        SilverInvoker.SafeExecuteAsync(new Action(() =>
                        {
                            actions = SilverServices.FolderService.SearchForActionsForAnyEntity(SilverServices.Context,
                                new EntityActionType[1], typeof(ExternalLink).FullName, kbContentView.Result.ID,
                                new string[] { "Open URL" }, ActionSearchType.ByName);

                            SilverServices.PopularEntitiesService.AddToPopularEntities(SilverServices.Context, kbContentView.Result.ID,
                                typeof(ExternalLink).FullName);

                            // The command runs back on the UI thread, with the entity's type name
                            // passed in so the action resolves against the right type.
                            SilverDispatcher.Send<BaseActionType[], string, string, string>(InvokeAction, actions, kbContentView.Result.ID, kbContentView.Result.EntityFolderId, typeof(ExternalLink).FullName);
                        }));
                    }

                    else if (kbContentView.Result.EntityType == KnowledgeBaseType.InternalLink)
                    {
                        // Internal links follow the external-link path, with the "Navigate to
                        // Folder" action and the InternalLink type name.
                        SilverInvoker.SafeExecuteAsync(new Action(() =>
                        {
                            actions = SilverServices.FolderService.SearchForActionsForAnyEntity(SilverServices.Context,
                                new EntityActionType[1], typeof(InternalLink).FullName, kbContentView.Result.ID,
                                new string[] { "Navigate to Folder" }, ActionSearchType.ByName);

                            SilverServices.PopularEntitiesService.AddToPopularEntities(SilverServices.Context, kbContentView.Result.ID,
                                typeof(InternalLink).FullName);

                            SilverDispatcher.Send<BaseActionType[], string, string, string>(InvokeAction, actions, kbContentView.Result.ID, kbContentView.Result.EntityFolderId, typeof(InternalLink).FullName);
                        }));
                    }

                    else
                    {
                        // Only these four types get a title. Any other type opens the window with
                        // the empty title set above.
                        switch (kbContentView.Result.EntityType)
                        {
                            case KnowledgeBaseType.FAQ:
                                viewTitle = "FAQ";
                                break;

                            case KnowledgeBaseType.Article:
                                viewTitle = "Article";
                                break;

                            case KnowledgeBaseType.Alert:
                                viewTitle = "Alert";
                                break;

                            case KnowledgeBaseType.Document:
                                viewTitle = "Document";
                                break;
                        }

                        this.window = new SilverWindow(kbContentView);
                        SilverWindow openedWindow = this.window;
                        kbContentView.CloseViewWindow += (s, a) => openedWindow.Close();
                        this.window.Title = viewTitle;
                        this.window.CanClose = true;
                        this.window.CanResize = true;
                        this.window.CanMaximize = true;
                        window.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Runs only the first found action. A null or empty array, such as from an action name
        /// that matched nothing, does nothing.
        /// </summary>
        private void InvokeAction(BaseActionType[] actions, string entityID, string entityFolderID, string fullname)
        {
            if ((actions != null) && (actions.Length > 0))
            {
                BaseActionType action = actions[0];
                ActionHelper.ExecuteCommand(action, SilverServices.Context, fullname, entityID, entityFolderID);
            }
        }

        /// <summary>
        /// Runs on load only when a page context exists. It points both panels at the context
        /// folder and works out in the background whether the go-to-parent button applies.
        /// </summary>
        private void KnowledgeBasePart_Loaded(object sender, System.Windows.RoutedEventArgs args)
        {
            Action a = null;

            if (this.Context != null)
            {
                // Each panel keeps Visible if it is visible now and is collapsed otherwise. A
                // panel that is hidden at load therefore stays collapsed.
                if (this.imgThumb.IsVisible)
                    this.imgThumb.Visibility = Visibility.Visible;

                else
                    this.imgThumb.Visibility = System.Windows.Visibility.Collapsed;

                if (this.pnlPopular.IsVisible)
                    this.pnlPopular.Visibility = Visibility.Visible;

                else
                    this.pnlPopular.Visibility = System.Windows.Visibility.Collapsed;

                this.imgThumb.DataContext = this.Context.FolderId;
                this.pnlPopular.DataContext = this.Context.FolderId;

                if (a == null)
                    a = new Action(() =>
                    {
                        // The parent lookup is a service call, so it runs on a worker thread. Only
                        // the visibility change goes back to the UI.
                        ParentFolderData[] parentFolder = SilverServices.FolderService.GetParentFolders(Context.UserContext, FolderID);

                        SilverDispatcher.Send(new Action(() =>
                        {
                            // The button is hidden at the root folder "SYSTEM/KNOWLEDGE BASE",
                            // which is also FolderID's fallback, or when the folder has no
                            // parents.
                            if ((FolderID == "SYSTEM/KNOWLEDGE BASE") || (parentFolder.Count() == 0))
                                this.bnGoToParent.Visibility = System.Windows.Visibility.Collapsed;

                            else
                            {
                                this.bnGoToParent.Visibility = System.Windows.Visibility.Visible;
                            }
                        }));
                    });

                SilverDispatcher.StartThread(a);
            }
        }

        /// <summary>
        /// A tree selection with a non-empty folder ID becomes the current folder and reloads the
        /// list. A null or empty selection is ignored.
        /// </summary>
        private void selReport_SelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            if ((selReport.SelectedFolder != null) && (!string.IsNullOrEmpty(selReport.SelectedFolder.FolderID)))
            {
                this.FolderID = this.selReport.SelectedFolder.FolderID;
                this.GetKnowledgeBaseData(this.FolderID);
            }
        }

        /// <summary>
        /// If called on the UI thread, it restarts itself on a worker thread with the same ID. The
        /// service call therefore never blocks the UI.
        /// </summary>
        private void GetKnowledgeBaseData(string id)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<string>(GetKnowledgeBaseData, id);
            }

            else
            {
                try
                {
                    // The busy flag is set before the call and cleared in finally, so a failed
                    // load, handled by HandleException, never leaves the part busy.
                    SetIsBusy(true);
                    KnowledgeBaseResult[] items = SilverServices.KnowledgeBaseService.GetKnowledgeBaseItemsByFolder(Context.UserContext, id);
                    this.Items = items;
                    // Items is set on the worker thread, and only the binding and panel refresh
                    // are sent to the UI.
                    SilverDispatcher.Send(() => showItems(items));
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
                finally
                {
                    SetIsBusy(false);
                }
            }
        }

        /// <summary>
        /// Binds the list and moves both panels to the current folder. This must run on the UI
        /// thread.
        /// </summary>
        private void showItems(KnowledgeBaseResult[] items)
        {
            this.lstArticles.ItemsSource = items;
            this.imgThumb.DataContext = this.FolderID;
            this.imgThumb.RefreshKBTutorial();
            this.pnlPopular.DataContext = this.FolderID;
            this.pnlPopular.RefreshPopularPanel();
        }

        /// <summary>
        /// In Runtime and Preview, the part picks its folder and loads. In Design, and in any other
        /// state, it stays inert.
        /// </summary>
        public override void InitializePart(PageContext context)
        {
            base.InitializePart(context);

            switch (this.EnvironmentState)
            {
                case SilverEnvironmentState.Runtime:
                case SilverEnvironmentState.Preview:
                    // The context folder replaces FolderID only when SetCurrentFolder is on and
                    // the context has a non-empty folder. Otherwise the configured folder, or its
                    // fallback, is used.
                    if (this.SetCurrentFolder)
                    {
                        if (!string.IsNullOrEmpty(this.Context.FolderId))
                            this.FolderID = this.Context.FolderId;
                    }
                    InitializeKnowledgeBasePart();

                    break;

                case SilverEnvironmentState.Design:
                default:
                    // The layout is not hit-testable, so clicks in the designer never reach the
                    // list, buttons or popups.
                    this.LayoutRoot.IsHitTestVisible = false;
                    break;
            }
        }

        /// <summary>
        /// Loads the current folder's items and name on a worker thread, then binds the list, sets
        /// up the panels and selects the folder in the tree.
        /// </summary>
        private void InitializeKnowledgeBasePart()
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(InitializeKnowledgeBasePart);
            }

            else
            {
                try
                {
                    SetIsBusy(true);

                    // FolderID falls back to the root folder when null, so this check fails only
                    // for an empty string. The exception goes to HandleException in the catch.
                    if (string.IsNullOrEmpty(FolderID))
                        throw new ArgumentNullException("FolderID", "FolderID has not been provided");

                    KnowledgeBaseResult[] items = SilverServices.KnowledgeBaseService.GetKnowledgeBaseItemsByFolder(Context.UserContext, FolderID);
                    this.Items = items;
                    // The folder's display name is fetched here. The tree node is matched by this
                    // label, not by folder ID.
                    string label = SilverServices.FolderService.GetByID(Context.UserContext, FolderID).EntityName;
                    SilverDispatcher.Send(() =>
                    {
                        this.lstArticles.DataContext = this.Items;
                        this.lstArticles.ItemsSource = this.Items;

                        if (this.imgThumb.IsVisible)
                            this.imgThumb.Visibility = System.Windows.Visibility.Visible;

                        else
                            this.imgThumb.Visibility = System.Windows.Visibility.Collapsed;

                        if (this.pnlPopular.IsVisible)
                            this.pnlPopular.Visibility = System.Windows.Visibility.Visible;

                        else
                            this.pnlPopular.Visibility = System.Windows.Visibility.Collapsed;

                        this.imgThumb.DataContext = this.FolderID;
                        this.pnlPopular.DataContext = this.FolderID;
                        // Selecting the node by label keeps the tree in step with a folder that
                        // was set some other way than through the tree.
                        this.selReport.tree.SelectedNode = this.selReport.tree.FindNode(f => f.Label == label);
                    });
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
                finally
                {
                    SetIsBusy(false);
                }
            }
        }

        /// <summary>
        /// Reads the current folder's parent on a worker thread, makes it the current folder on the
        /// UI thread, and asks the navigation service to open it.
        /// </summary>
        private void bnGoToParent_Click(object sender, RoutedEventArgs e)
        {
            string parentID = string.Empty;

            SilverDispatcher.StartThread(() =>
            {
                parentID = SilverServices.FolderService.GetByID(Context.UserContext, FolderID).EntityFolderID;
                SilverDispatcher.Send((() => this.FolderID = parentID));
                // Navigation is requested from the worker thread right after the UI update is
                // sent. It is not sent through the dispatcher.
                LocalServicesHelper.NavigationService.OpenFolder(parentID);
            });
        }

        /// <summary>
        /// Opens a new search popup at a fixed offset from the button, hosting the shared search
        /// panel.
        /// </summary>
        private void bnSearch_Click(object sender, RoutedEventArgs e)
        {
            Button senderButton = sender as Button;

            // The old popup is closed and its Child cleared, because an element can have only one
            // parent and the panel is reused next.
            if (this.searchPopup != null)
            {
                this.searchPopup.IsOpen = false;
                this.searchPopup.Child = null;
            }

            this.searchPopup = new Popup();
            // The last argument, handledEventsToo = true, means any left-button press in the app
            // closes the popup, even one that a control has already handled.
            Application.Current.RootVisual.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(searchPopup_LostFocus), true);

            // The popup is placed 275 units left of and 5 above the button's origin, converted to
            // root-visual coordinates.
            GlobalPoint popupLocation = GlobalRelativePoint.Create(senderButton, -275, -5);
            Point childPopupLocation = popupLocation.GetPoint(Application.Current.RootVisual);

            // On WPF a popup is placed against its target (else the screen): the root visual, as in Silverlight.
            searchPopup.Placement = PlacementMode.Relative;
            searchPopup.PlacementTarget = Application.Current.RootVisual;
            searchPopup.HorizontalOffset = childPopupLocation.X;
            searchPopup.VerticalOffset = childPopupLocation.Y;
            searchPopup.Child = this.searchPanel;
            searchPopup.IsOpen = true;

            // Removing the handler before adding it keeps exactly one subscription on the shared
            // panel, however many times the popup opens.
            searchPanel.SearchArgsChanged -= new KnowledgeBaseSearchPanel.SearchSelectionChanged(searchPanel_SearchArgsChanged);
            searchPanel.SearchArgsChanged += new KnowledgeBaseSearchPanel.SearchSelectionChanged(searchPanel_SearchArgsChanged);
            searchPopup.Closed += new EventHandler(searchPopup_Closed);
        }

        /// <summary>
        /// Removes the root-level press handler added when the popup opened. The new delegate
        /// matches the old one by target and method.
        /// </summary>
        private void searchPopup_Closed(object sender, EventArgs e)
        {
            Application.Current.RootVisual.RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(searchPopup_LostFocus));
        }

        /// <summary>
        /// Closes the popup on any press and detaches the shared panel from it.
        /// </summary>
        private void searchPopup_LostFocus(object sender, MouseButtonEventArgs e)
        {
            if (this.searchPopup != null)
            {
                this.searchPopup.IsOpen = false;
                this.searchPopup.Child = null;
            }
        }

        /// <summary>
        /// Runs the search off the UI thread with the panel's criteria, limited to the page
        /// context's folder. The results replace Items, so later filtering works on search results.
        /// </summary>
        private void searchPanel_SearchArgsChanged(object sender, KnowledgeBaseSearchPanel.SearchEventArgs args)
        {
            SilverInvoker.SafeExecuteAsync(new Action(() =>
                {
                    KnowledgeBaseResult[] results = SilverServices.KnowledgeBaseService.SearchKnowledeBaseItemsByType(Context.UserContext, args.SearchText, args.PostedBy, args.KnowledgeBaseType, args.PostedAfter, args.PostedBefore, Context.FolderId);
                    this.Items = results;

                    SilverInvoker.SafeExecuteUI(() =>
                    {
                        this.lstArticles.ItemsSource = this.Items;

                        // The popup closes once results are shown. If the press handler has
                        // already closed it, nothing changes.
                        if (this.searchPopup.IsOpen)
                            this.searchPopup.IsOpen = false;
                    });
                }));
        }

        /// <summary>
        /// Opens the type-filter popup at a fixed offset from the button. A left-button release
        /// anywhere in the app closes it again.
        /// </summary>
        private void bnFilter_Click(object sender, RoutedEventArgs e)
        {
            Button senderButton = sender as Button;
            GlobalPoint popupLocation = GlobalRelativePoint.Create(senderButton, -363, -138);
            Point childPopupLocation = popupLocation.GetPoint(Application.Current.RootVisual);

            this.filterPopUp.Placement = PlacementMode.Relative;
            this.filterPopUp.PlacementTarget = Application.Current.RootVisual;
            this.filterPopUp.HorizontalOffset = childPopupLocation.X;
            this.filterPopUp.VerticalOffset = childPopupLocation.Y;
            // It listens for release, not press, so clicking a checkbox inside the popup still
            // reaches that checkbox.
            Application.Current.RootVisual.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(filterPopup_LostFocus), true);
            filterPopUp.IsOpen = true;
            filterPopUp.Closed += new EventHandler(filterPopUp_Closed);
        }

        private void filterPopUp_Closed(object sender, EventArgs e)
        {
            Application.Current.RootVisual.RemoveHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(filterPopup_LostFocus));
        }

        private void filterPopup_LostFocus(object sender, MouseButtonEventArgs e)
        {
            if (this.filterPopUp != null)
            {
                this.filterPopUp.IsOpen = false;
            }
        }

        /// <summary>
        /// Keeps the items whose type checkbox is ticked. The links box covers both external and
        /// internal links. For example, with 2 alerts and 3 articles and only the alert box ticked,
        /// the list shows 2 items.
        /// </summary>
        private void filterCheck_Click(object sender, RoutedEventArgs e)
        {
            result = this.Items;

            if ((result != null) && (result.Length > 0))
            {
                // This is an OR across the ticked types. An item with no Is* flag set never passes
                // the filter.
                IEnumerable<KnowledgeBaseResult> query = from item in result
                                                        where (item.IsAlert && alertChk.IsChecked.Value)
                                                        || (item.IsArticle && chkArticle.IsChecked.Value)
                                                        || (item.IsDocument && chkDocument.IsChecked.Value)
                                                        || (item.IsFAQ && chkFaq.IsChecked.Value)
                                                        || ((item.IsExternalLink && chkLinks.IsChecked.Value) || (item.IsInternalLink && chkLinks.IsChecked.Value)) 
                                                        select item;

                result = query.ToArray();
            }

            SilverInvoker.SafeExecuteUI(() =>
            {
                // With no box ticked, the full Items set is shown instead of an empty list.
                if (!alertChk.IsChecked.Value && !chkArticle.IsChecked.Value && !chkDocument.IsChecked.Value &&
                   !chkFaq.IsChecked.Value && !chkLinks.IsChecked.Value)
                {
                    this.lstArticles.ItemsSource = this.Items;
                }

                else
                    this.lstArticles.ItemsSource = result;
            });
        }

        /// <summary>
        /// When true, InitializePart uses the page context's folder instead of the configured
        /// FolderID.
        /// </summary>
        [PropertyClassificationAttribute(new string[] { "Default Folder" }, "Set Current Folder", 0)]
        [WritableValue]
        public bool SetCurrentFolder
        {
            get
            {
                return this.setCurrentFolder;
            }

            set
            {
                this.setCurrentFolder = value;
                this.OnPropertyChanged("SetCurrentFolder");
            }
        }

        [PropertyClassification(new string[] { "Default Folder" }, "Select Default Folder", 1)]
        [FolderPickerEditor]
        [WritableValue]
        [BooleanPropertyHidden("SetCurrentFolder")]
        public string FolderID
        {
            // Never returns null: an unset folder reads as "SYSTEM/KNOWLEDGE BASE", which is also
            // the root where the parent button hides.
            get
            {
                return this.folderId ?? "SYSTEM/KNOWLEDGE BASE";
            }

            set
            {
                this.folderId = value;
                this.OnPropertyChanged("FolderID");
            }
        }

        /// <summary>
        /// Reports the folder as this part's one usage. Because of the getter's fallback, a
        /// whitespace-only ID is the only value that returns null.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            return String.IsNullOrWhiteSpace(FolderID) ? null : new[] { new ElementUsageData { ToEntityId = FolderID, Role = "Folder" } };
        }

        /// <summary>
        /// Hidden from the property editor. The reload, search and filter code reads and writes it
        /// as the unfiltered data set.
        /// </summary>
        [PropertyHidden]
        public KnowledgeBaseResult[] Items
        {
            get
            {
                return this.items;
            }

            set
            {
                this.items = value;
            }
        }
    }
}
