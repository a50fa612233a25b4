/*
 * Shows one designer element (the DesignerFolderItem in DataContext) as a templated tile with a
 * thumbnail, tags, edit and preview buttons and a context menu of actions. When loaded, the
 * thumbnail is taken from the local cache or fetched on a background thread from
 * ConfigurationStorageServiceClient, then decoded as PNG on the UI thread. Hover and menu
 * visibility together drive the Normal/Hover visual states and AreActionsVisible. The action
 * service is always called on a background thread, and results are marshalled back through
 * SilverDispatcher before any UI object is touched. OnApplyTemplate must run before mouse, tag or
 * button events reach the view, because it attaches every template-part handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using ImageTools;
using ImageTools.IO.Png;
using NorbeTix.UI.Actions;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// Represents a control view for the common application types - flows, rules, etc.
    /// </summary>
    [TemplatePart(Name = "PreviewButton", Type = typeof(Button))]
    [TemplateVisualState(GroupName = "Common", Name = VisualState_Normal)]
    [TemplateVisualState(GroupName = "Common", Name = VisualState_Hover)]
    [TemplatePart(Name = "Top", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "Tags", Type = typeof(CompactTagsView))]
    [TemplatePart(Name = "EditButton", Type = typeof(Button))]
    [TemplatePart(Name = "LayoutRoot", Type = typeof(FrameworkElement))]
    public sealed class DesignerElementView : ContentControl, INotifyPropertyChanged
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public DesignerElementView()
        {
            // Starts with the large style, which matches the initial showThumbnail value of true,
            // so the two stay consistent until ShowThumbnail is changed.
            ThemeManager.SetStyleKey(this, "DefaultDesignerElementViewStyle");

            // Thumbnail loading is tied to Loaded and released on Unloaded, so a view that is
            // removed and added again reloads its thumbnail from the cache.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Chooses between the large and the small tile style, and the menu anchor offset in
        /// ShowMenu also depends on this value.
        /// </summary>
        public bool ShowThumbnail
        {
            get
            {
                return showThumbnail;
            }
            set
            {
                // Setting the current value again does nothing, so the style is not reapplied and
                // no change is raised.
                if (showThumbnail == value) return;

                // The assignment runs first and its new value is then tested: true selects the
                // default style, and false selects the small one.
                if (showThumbnail = value) ThemeManager.SetStyleKey(this, "DefaultDesignerElementViewStyle");
                else ThemeManager.SetStyleKey(this, "SmallDesignerElementViewStyle");

                OnPropertyChanged("ShowThumbnail");
            }
        }

        #region Event Handlers

        /// <summary>
        /// Handles the view's Loaded event - raised after the view is loaded.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // DataContext can be unset when the view loads, and then no thumbnail is requested at
            // all.
            DesignerFolderItem folderItem = DesignerItem;
            if (folderItem == null) return;

            // The key format must match the one in LoadThumbnail so both read and write the same
            // cache entry; EntityId 42 gives "thumb_42".
            string cacheKey = string.Format("thumb_{0}", folderItem.EntityId);
            byte[] thumbData = LocalServicesHelper.CachingService.GetData<byte[]>(cacheKey);
            // Only a cache miss or an empty entry goes to the background thread; a hit is decoded
            // right away on this UI thread.
            if (thumbData == null || thumbData.Length == 0) SilverDispatcher.StartSafeThread(LoadThumbnail);
            else SetThumbnail(thumbData);
        }

        /// <summary>
        /// Decodes PNG bytes into the Thumbnail bitmap, and may be called from any thread.
        /// </summary>
        private void SetThumbnail(byte[] data)
        {
            // Null or empty data leaves the current thumbnail unchanged, including one already
            // shown.
            if (data == null || data.Length == 0) return;

            // Background callers such as LoadThumbnail are sent back to the UI thread, because
            // creating the bitmap and raising the bound property must happen there.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(SetThumbnail, data);
                return;
            }

            PngDecoder decoder = new PngDecoder();
            ExtendedImage image = new ExtendedImage();

            using (MemoryStream mstr = new MemoryStream(data, false))
            {
                try
                {
                    decoder.Decode(image, mstr);
                }
                catch (Exception)
                {
                    // Image data that cannot be decoded is ignored and no thumbnail is shown.
                    image = null;
                }
            }

            // ToBitmap converts the ImageTools image into the BitmapSource the template binds to.
            Thumbnail = image != null ? image.ToBitmap() : null;
        }

        /// <summary>
        /// Handles the view's Unloaded event - raised after the view is unloaded.
        /// </summary>
        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Drops the bitmap while the view is off screen; the cached bytes remain for the next
            // Loaded.
            Thumbnail = null;
        }

        #endregion

        /// <summary>
        /// Gets the element represented by the view.
        /// </summary>
        public DesignerFolderItem DesignerItem
        {
            get
            {
                // Returns null whenever DataContext is not a DesignerFolderItem, and most members
                // check for that null.
                return DataContext as DesignerFolderItem;
            }
        }

        /// <summary>
        /// Gets the type of the view's designer element in a string form.
        /// </summary>
        public string DesignerItemType
        {
            get
            {
                // For example, ElementType ["Flow", "Rule"] gives "Flow, Rule".
                return DesignerItem == null ? string.Empty : GetDesignerItemType(DesignerItem.ElementType);
            }
        }

        public static string GetDesignerItemType(string[] types)
        {
            // A null or empty array gives an empty string rather than null.
            return types == null || types.Length == 0 ? string.Empty : string.Join(", ", types);
        }

        /// <summary>
        /// Gets or sets the thumbnail of the view's designer element (for supported element types only - flows, rules, etc.).
        /// </summary>
        public BitmapSource Thumbnail
        {
            get
            {
                return thumbnail;
            }
            set
            {
                // No equality check: every assignment raises the change, even for the same bitmap.
                thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Attempts to load the view's designer element thumbnail (for supported element types only - flows, rules, etc.).
        /// </summary>
        private void LoadThumbnail()
        {
            // Runs on a background thread, and DataContext may only be read on the UI thread, so
            // the item is fetched through a synchronous Send.
            DesignerFolderItem designerItem = null;
            SilverDispatcher.Send(() => designerItem = DesignerItem);

            // Items without a thumbnail never reach the service.
            if (designerItem == null || !designerItem.HasThumbnail)
                return;

            string cacheKey = string.Format("thumb_{0}", designerItem.EntityId);
            // The cache is checked again because another view or an earlier load may have stored
            // the entry after OnLoaded checked it.
            byte[] thumbData = LocalServicesHelper.CachingService.GetData<byte[]>(cacheKey);
            if (thumbData == null || thumbData.Length == 0)
            {
                ConfigurationStorageServiceClient client = new ConfigurationStorageServiceClient();
                // This is a blocking service call, which is the reason the method runs off the UI
                // thread.
                thumbData = client.GetThumbnail(SilverServices.Context, designerItem.EntityId);

                // Whatever the service returned is cached under the same key OnLoaded reads.
                LocalServicesHelper.CachingService.StoreData(cacheKey, thumbData);
            }

            SetThumbnail(thumbData);
        }

        #endregion

        #region ControlState Management: IsMouseOver/IsMenuVisible...

        public bool IsMouseOver
        {
            get
            {
                return mouseOver;
            }
            set
            {
                // Only real changes notify and update the visual state, so repeated MouseEnter
                // events cost nothing.
                if (mouseOver == value) return;

                mouseOver = value;
                OnPropertyChanged("IsMouseOver");
                // AreActionsVisible is derived from this flag, so its binding must be told as
                // well.
                OnPropertyChanged("AreActionsVisible");

                UpdateVisualState();
            }
        }

        public bool IsMenuVisible
        {
            get
            {
                return menuVisible;
            }
            set
            {
                if (menuVisible == value) return;

                menuVisible = value;
                OnPropertyChanged("IsMenuVisible");
                // Shares AreActionsVisible with IsMouseOver: actions stay visible while the menu
                // is open, even after the pointer leaves.
                OnPropertyChanged("AreActionsVisible");

                UpdateVisualState();
            }
        }

        public bool HasThumbnail
        {
            get
            {
                return DesignerItem != null && DesignerItem.HasThumbnail;
            }
        }
        public bool AreActionsVisible
        {
            get
            {
                return IsMouseOver || IsMenuVisible;
            }
        }

        public bool HasEditAction
        {
            get
            {
                // Reads DesignerItem directly, so this is only meaningful while DataContext holds
                // a DesignerFolderItem.
                return DesignerItem.EditAction != null;
            }
        }

        /// <summary>Raised when a property on this object has a new value.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event, if needed.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        void OnPropertyChanged(string propertyName)
        {
            // Copying is not needed for correctness on a single UI thread; the null check skips
            // raising when nobody listens.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Shows or collapses the view by a case-insensitive substring match on the item name.
        /// </summary>
        internal void Filter(string nameFilter)
        {
            bool match = false;

            // A null, empty or whitespace filter matches everything. Otherwise both sides are
            // lower-cased, so "Flow" matches "MyFlowRule", and a null name counts as empty.
            if (String.IsNullOrWhiteSpace(nameFilter) ||
                (DesignerItem != null && (DesignerItem.Name ?? String.Empty).ToLowerInvariant().Contains(nameFilter.ToLowerInvariant())))
                match = true;

            // Visibility is assigned only when it differs, which avoids needless layout updates
            // when filtering many views.
            if (match && Visibility != Visibility.Visible) Visibility = Visibility.Visible;
            else if (!match && Visibility != Visibility.Collapsed) Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Layout Management: LayoutRoot/Top/EditButton/PreviewButton...

        public override void OnApplyTemplate()
        {
            // Each template part below is detached from the old instance before the new one is
            // attached, so applying a template again does not leave duplicate handlers.
            base.OnApplyTemplate();

            // Handle mouse events for the view.
            FrameworkElement lyRoot = GetTemplateChild("LayoutRoot") as FrameworkElement;
            // Handlers are rewired only when the LayoutRoot instance actually changes.
            if (lyRoot != layoutRoot)
            {
                if (layoutRoot != null)
                {
                    // Remove event handlers from the previous instance of the control.
                    layoutRoot.MouseEnter -= OnLayoutRootMouseEnter;
                    layoutRoot.MouseLeftButtonUp -= OnMouseLeftButtonUp;
                    layoutRoot.MouseLeftButtonDown -= OnMouseLeftButtonDown;
                    layoutRoot.MouseRightButtonDown -= OnMouseRightButtonDown;
                    layoutRoot.MouseRightButtonUp -= OnMouseRightButtonUp;
                    layoutRoot.MouseLeave -= OnLayoutRootMouseLeave;
                }

                layoutRoot = lyRoot;

                if (layoutRoot != null)
                {
                    layoutRoot.MouseEnter += OnLayoutRootMouseEnter;
                    layoutRoot.MouseLeftButtonDown += OnMouseLeftButtonDown;
                    layoutRoot.MouseLeftButtonUp += OnMouseLeftButtonUp;
                    layoutRoot.MouseRightButtonUp += OnMouseRightButtonUp;
                    layoutRoot.MouseRightButtonDown += OnMouseRightButtonDown;
                    layoutRoot.MouseLeave += OnLayoutRootMouseLeave;
                }
            }

            // Top is only used as the preferred anchor of the default context menu, so it needs no
            // handlers.
            top = GetTemplateChild("Top") as FrameworkElement;

            CompactTagsView tagsView = GetTemplateChild("Tags") as CompactTagsView;
            // The tags view is initialized from the current item only when a new tags part
            // appears; without an item it gets no data but still receives the handler.
            if (tags != tagsView)
            {
                if (tags != null)
                {
                    tags.TagsChanged -= OnTagsChanged;
                }

                tags = tagsView;
                if (tags != null)
                {
                    DesignerFolderItem folderItem = DesignerItem;
                    if (folderItem != null)
                        tags.Initialize(folderItem.EntityId, folderItem.EntityTypeName, folderItem.EntityShortTypeName, folderItem.Tags);

                    tags.TagsChanged += OnTagsChanged;
                }
            }

            if (editButton != null)
                editButton.Click -= OnEditButtonClick;

            editButton = GetTemplateChild("EditButton") as Button;
            if (editButton != null)
                editButton.Click += OnEditButtonClick;

            if (previewButton != null)
                previewButton.Click -= OnPreviewButtonClick;

            previewButton = GetTemplateChild("PreviewButton") as Button;
            if (previewButton != null)
                previewButton.Click += OnPreviewButtonClick;

            // Clearing the remembered state forces UpdateVisualState to apply the current state to
            // the new template, even when it equals the old one.
            lastVisualState = String.Empty;
            UpdateVisualState();
        }

        /// <summary>
        /// Writes the edited tags back to the item and, if an IDesignerElementContainer is found
        /// through GetProvidedStuff, passes the change on to it.
        /// </summary>
        private void OnTagsChanged(CompactTagsView sender, CompactTagsViewEventArgs args)
        {
            DesignerItem.Tags = args.NewTags;
            var tagsContainer = this.GetProvidedStuff<IDesignerElementContainer>();

            if (tagsContainer != null)
                tagsContainer.ElementTagsChanged(this, args);
        }

        /// <summary>
        /// Handles the LayoutRoot control's MouseEnter event.
        /// </summary>
        void OnLayoutRootMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOver = true;
        }

        /// <summary>
        /// Handles the LayoutRoot control's MouseLeave event.
        /// </summary>
        void OnLayoutRootMouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOver = false;
        }

        /// <summary>
        /// Handles the LayoutRoot control's MouseLeftButtonDown event when the mouse button is down.
        /// </summary>
        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press is kept until release; a null field means no left press is pending on this
            // view.
            mouseDownLocation = e;
        }
        /// <summary>
        /// Handles the LayoutRoot control's MouseLeftButtonUp event when the mouse button is up.
        /// </summary>
        void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release without a matching press on this view, for example after a drag that began
            // elsewhere, is ignored.
            if (mouseDownLocation == null) return;

            Point downLoc = mouseDownLocation.GetPoint(this);
            Point upLoc = e.GetPosition(this);

            // The field is cleared before the comparison so each press yields at most one click.
            mouseDownLocation = null;
            // Only a release at exactly the press position counts as a click; down at (10,4) and
            // up at (11,4) opens no menu.
            if (downLoc.X == upLoc.X && downLoc.Y == upLoc.Y)
            {
                ShowMenu();
            }
        }

        void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseRightDownLocation = e;
            // Marks the right press handled so it does not route further up the tree.
            e.Handled = true;
        }

        void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mouseRightDownLocation == null) return;

            Point downLoc = mouseRightDownLocation.GetPoint(this);
            Point upLoc = e.GetPosition(this);

            mouseRightDownLocation = null;
            if (downLoc.X == upLoc.X && downLoc.Y == upLoc.Y)
            {
                // The right-click menu opens at the pointer, top-left aligned, instead of at the
                // default anchor used for left clicks.
                ShowMenu(DesignerItem, x =>
                {
                    x.StickTo = e;
                    x.HorizontalAlignment = HorizontalAlignment.Left;
                    x.VerticalAlignment = VerticalAlignment.Top;
                });
                e.Handled = true;
            }
        }

        void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            // Runs the item's edit action for its entity type, id and folder.
            ActionHelper.ExecuteCommand(DesignerItem.EditAction, SilverServices.Context, DesignerItem.EntityTypeName, DesignerItem.EntityId, DesignerItem.EntityFolderId);
        }

        void OnPreviewButtonClick(object sender, RoutedEventArgs e)
        {
            ShowPreview(DesignerItem);
        }

        /// <summary>
        /// Runs the item's preview action, if one exists, and does nothing when none does.
        /// </summary>
        void ShowPreview(DesignerFolderItem folderItem)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                // On the UI thread this only restarts itself on a background thread, so the
                // service call below never blocks the UI.
                SilverDispatcher.StartSafeThread<DesignerFolderItem>(ShowPreview, folderItem);
            }
            else
            {
                CommonActionServiceClient client = SilverServices.CommonActionService;
                AbstractUserContext context = SilverServices.Context;

                // The service is passed a one-element array holding the default EntityActionType,
                // and a null result is treated as no actions.
                ActionHeader action = (client.GetActionHeadersForAnyEntity(context, new EntityActionType[1], folderItem.EntityTypeName, folderItem.EntityId) ?? new ActionHeader[] {}).
                                        FirstOrDefault(a => a.IsViewElementPreviewAction);
                if (action != null)
                {
                    // The command runs back on the UI thread through Send.
                    SilverDispatcher.Send(ActionHelper.ExecuteCommand, action, SilverServices.Context, folderItem.EntityTypeName, folderItem.EntityId, folderItem.EntityFolderId);
                }
            }
        }

        #region Menu Management

        /// <summary>
        /// Entry point for left clicks; it moves to the UI thread so DesignerItem can be read
        /// there.
        /// </summary>
        void ShowMenu()
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.SafeSend(ShowMenu);
                return;
            }

            ShowMenu(DesignerItem, null);
        }

        /// <summary>
        /// Fetches the entity's actions on a background thread, starting that thread itself when
        /// called on the UI thread.
        /// </summary>
        void ShowMenu(DesignerFolderItem folderItem, Action<ContextMenuView> menuSetupCallback)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<DesignerFolderItem, Action<ContextMenuView>>(ShowMenu, folderItem, menuSetupCallback);
            }
            else
            {
                CommonActionServiceClient client = SilverServices.CommonActionService;

                ActionHeader[] actions = (client.GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[1], folderItem.EntityTypeName, folderItem.EntityId) ?? new ActionHeader[] {});

                // Called from the background thread, so this overload sends itself back to the UI
                // thread to build the menu.
                ShowMenu(actions, menuSetupCallback);
            }
        }

        /// <summary>
        /// Builds and shows the menu on the UI thread from actions already fetched.
        /// </summary>
        void ShowMenu(ActionHeader[] actions, Action<ContextMenuView> menuSetupCallback)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.SafeSend(ShowMenu, actions, menuSetupCallback);
                return;
            }

            var itemSource = new List<ContextMenuItem>();

            // The preview action is listed first with a separator after it; actions [Edit,
            // Preview, Delete] give Preview, separator, Edit, Delete.
            var previewAction = actions.FirstOrDefault(a => a.IsViewElementPreviewAction);
            if (previewAction != null)
            {
                itemSource.AddRange(ContextMenuItemsBuilder.BuildActions(new[] { previewAction },
                                                                            DesignerItem.EntityTypeName,
                                                                            DesignerItem.EntityId,
                                                                            DesignerItem.EntityFolderId,
                                                                            true));
                itemSource.Add(ContextMenuItem.SeparatorItem);
            }

            // The preview action is excluded here so it is not listed twice.
            itemSource.AddRange(ContextMenuItemsBuilder.BuildActions(actions.Where(a => !a.IsViewElementPreviewAction),
                                                                        DesignerItem.EntityTypeName,
                                                                        DesignerItem.EntityId,
                                                                        DesignerItem.EntityFolderId,
                                                                        DesignerItem == null));

            ContextMenuView menuView = new ContextMenuView(itemSource)
            {
                AutoCloseMenu = true,
                AutoHideMenu = true
            };
            // The handler resets IsMenuVisible when this menu hides and then unsubscribes itself.
            menuView.MenuHidden += OnContextMenuHidden;
            menuView.Highlighted = true;

            if (menuSetupCallback == null)
            {
                // Anchors to Top, else LayoutRoot, else the view itself, so a template lacking
                // those parts still positions the menu; one offset argument is 5 with thumbnails
                // and -1 without.
                menuView.StickTo = GlobalRelativePoint.Create(top ?? layoutRoot ?? this, double.NaN, double.NaN, ShowThumbnail ? 5 : -1, double.NaN);
                menuView.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                menuView.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                menuView.HasLeftConnector = true;
            }
            else
                menuSetupCallback(menuView);

            // Set before showing so the view stays in the Hover state while the menu is open.
            IsMenuVisible = true;
            menuView.Show();
        }

        void OnContextMenuHidden(object sender, EventArgs e)
        {
            // Unsubscribing keeps the hidden menu from holding a reference to this view.
            if (sender is ContextMenuView) ((ContextMenuView) sender).MenuHidden -= OnContextMenuHidden;
            IsMenuVisible = false;
        }

        #endregion

        /// <summary>
        /// Maps the two flags to a visual state: Hover while the pointer is over the view or the
        /// menu is open, Normal otherwise.
        /// </summary>
        void UpdateVisualState()
        {
            string nextState = String.Empty;
            if (IsMouseOver || IsMenuVisible)
                nextState = VisualState_Hover;
            else
                nextState = VisualState_Normal;

            // GoToState runs only when the state changes, and the chosen state is remembered in
            // the same step.
            if (lastVisualState != nextState)
            {
                VisualStateManager.GoToState(this, lastVisualState = nextState, true);
            }
        }

        #endregion

        #region Fields

        private const string VisualState_Normal = "Normal";
        private const string VisualState_Hover  = "Hover";

        /// <summary>
        /// Empty means no state has been applied to the current template yet.
        /// </summary>
        private string lastVisualState = string.Empty;
        private BitmapSource thumbnail;
        private bool mouseOver = false;
        private bool menuVisible = false;
        private bool showThumbnail = true;

        private FrameworkElement layoutRoot;
        private FrameworkElement top;
        private CompactTagsView tags;
        private Button editButton;
        private Button previewButton;
        /// <summary>
        /// Null when no left press is pending; set on press and cleared on each release.
        /// </summary>
        private GlobalPoint mouseDownLocation = null;
        /// <summary>
        /// Same role as mouseDownLocation, for the right button.
        /// </summary>
        private GlobalPoint mouseRightDownLocation = null;

        #endregion
    }
}
