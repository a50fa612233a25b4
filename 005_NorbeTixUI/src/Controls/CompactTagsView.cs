/*
 * Shows the tags on one entity, or on a set of entities, as removable chips in front of a text box
 * where new tags are typed, with suggestions and a drop-down tag picker. Typed text is matched
 * against a cached list of available tags. Adding, removing and editing notes call the tagging
 * service on a worker thread, then update the chips and the tags and tagDatas arrays on the UI
 * thread. GetCurrentTags reads tagDatas first and falls back to tags, so most paths keep tagDatas
 * current. A static notification-bus subscription keeps the suggestion cache in step with tag
 * creation and deletion, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Tagging;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;

namespace NorbeTix.UI.Controls
{
    [TemplatePart(Name = "TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "Toggle_DropDownButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "TagContainer", Type = typeof(Panel))]
    [TemplateVisualState(Name = "DropDownClosed", GroupName = "DropDownStates")]
    [TemplateVisualState(Name = "DropDownOpened", GroupName = "DropDownStates")]
    public partial class CompactTagsView : ContentControl, INotifyPropertyChanged, IDisposable
    {

        #region Declarations

        /// <summary>
        /// Event id and bus name are passed together to ClientEventsHandler.Register. Dispose uses
        /// them again to unregister and to find the bus whose listener is removed.
        /// </summary>
        private const string TAGS_EVENT_ID = "TAGS_EVENT_ID";
        private const string TAGS_NOTIFICATION_BUS = "Tags Notification Bus";

        /// <summary>
        /// Suggestion list attached to the new-tag text box in OnApplyTemplate. Its items are
        /// rebuilt on each text change, and its selection and click callbacks feed SetTextBox.
        /// </summary>
        readonly SilverSuggestionBox suggestionBox = new SilverSuggestionBox();
        private Panel tagContainer;
        private TextBox txtNewTag;
        /// <summary>
        /// The suggestion the user picked last, which SetTextBox prefers over the typed text. It is
        /// reset on every text change and after a picked tag is added, so Enter uses the typed text
        /// unless a pick came after the last keystroke.
        /// </summary>
        private SuggestionEntity lastSuggestionEntity;
        /// <summary>
        /// Cache of tags that can be suggested. InitializeTagList fills it and bus events change it
        /// on other threads, so every access locks the list itself.
        /// </summary>
        List<SuggestionEntity> CollectionEntity = new List<SuggestionEntity>();

        /// <summary>
        /// Static, so UpdateTagViews calls from every instance share this lock, though only the
        /// start of the worker thread is inside it.
        /// </summary>
        private static object lockObject = new object();
        private ToggleButton dropDownButton;
        private Grid tagGrid;
        private SilverDropDownLayer layer;
        private TagSelectorDialog tagSelectorDialog;
        private Border middleBorder;
        /// <summary>
        /// Shared by all instances. It holds the id of the single bus listener while that listener
        /// is registered, and Dispose resets it to null so a later instance registers again.
        /// </summary>
        private static string listenerId;
        /// <summary>
        /// Refreshed by every InitializeTagList run and read by SetTextBox to decide whether an
        /// unknown tag may be offered for creation. Being static, the last check by any instance
        /// wins.
        /// </summary>
        private static bool userCanCreateTags;
        /// <summary>
        /// When set, suggestions come from the restricted list for retrictByTypeName, and
        /// SetTextBox checks new tags against that type instead of the entity's own type.
        /// </summary>
        private bool restrictedTagsOnly = false;
        private string retrictByTypeName;
	    /// <summary>
	    /// True only on the instance that created the bus listener while a service context was
	    /// present, and only that instance unregisters in Dispose.
	    /// </summary>
	    private bool haveToUnregister;

        /// <summary>
        /// When true, the text box takes focus as soon as the template supplies it.
        /// </summary>
        public bool SetFocus;

        #endregion

        #region Property: Tags

        /// <summary>
        /// Plain tag names and full tag records. Readers go through GetCurrentTags, which uses
        /// tagDatas whenever it is not null, so tags only matters while tagDatas is null.
        /// </summary>
        private string[] tags;
        private TagData[] tagDatas;

        #region script filtering defaults
        protected string entityId;
        protected string entityTypeName;
        protected string entityShortTypeName;
        #endregion

        internal string EntityId
        {
            get { return this.entityId; }
            set { this.entityId = value; }
        }

        internal string EntityTypeName
        {
            get { return this.entityTypeName; }
            set { this.entityTypeName = value; }
        }

        internal string EntityShortTypeName
        {
            get { return this.entityShortTypeName; }
            set { this.entityShortTypeName = value; }
        }

        /// <summary>
        /// Multi-entity mode, set by the first Initialize overload. AddTag and RemoveTag pass Item1
        /// to Item3 to the service in the places where EntityId, EntityTypeName and
        /// EntityShortTypeName go in single-entity mode. Item4 lists the tags that entity already
        /// has and is updated as tags are added and removed.
        /// </summary>
        protected List<Tuple<string, string, string, List<string>>> entities;

        #region Constructor

        public CompactTagsView()
        {
            this.InitializeComponent();
            // The hint text is fetched on a worker thread and assigned back through the
            // dispatcher, so construction does not wait for it.
            DecisionsFramework.SL.SilverDispatcher.StartThread(() =>
            {
                string hintText = TagsHelper.GetHintText();
                SilverDispatcher.Send(() => { Hint = hintText; });
            });
            // Picking a suggestion only records it in lastSuggestionEntity; clicking one adds it
            // through SetTextBox.
            suggestionBox.IgnoreTextBoxEvents = false;
            suggestionBox.SelectionAction = SilverSuggestionBoxLayer;
            this.suggestionBox.Clicked = SilverSuggestionBoxClicked;

            // The listener id is static, so only one instance at a time subscribes to the tags
            // bus. Later instances find it set and share that one subscription.
            if (string.IsNullOrEmpty(listenerId))
            {
                listenerId = NotificationBusRepository.GetBus(TAGS_NOTIFICATION_BUS).AddListener<TagEvent>(ServerMessageListener, MessageThreadOption.AnySeparateThread);
                // The client event registration, and with it the duty to unregister later, depends
                // on a service context. Without one, only the bus listener is added.
                if (SilverServices.Context != null)
                {
                    ClientEventsHandler.Register(TAGS_EVENT_ID, TAGS_NOTIFICATION_BUS);
	                haveToUnregister = true;
                }
            }

            // Clears the typed text when the control loses focus, unless a creation prompt is
            // open. OnNewTagTextChanged detaches this handler and OnLostMouseCapture attaches it
            // again.
            this.LostFocus += CompactTagsView_LostFocus;
        }

        /// <summary>
        /// Detaching before the base call and attaching after it leaves exactly one LostFocus
        /// subscription, whether or not OnNewTagTextChanged removed it earlier.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            this.LostFocus -= CompactTagsView_LostFocus;

            base.OnLostMouseCapture(e);

            this.LostFocus += CompactTagsView_LostFocus;
        }

        /// <summary>
        /// A suggestion click adds the clicked or typed tag in the same way Enter does.
        /// </summary>
        private void SilverSuggestionBoxClicked()
        {
            SetTextBox();
        }

        #endregion //Constructor

        #region disposing

        ~CompactTagsView()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool isDisposed;

        /// <summary>
        /// the dispose behavior
        /// </summary>
        /// <param name="disposing">disposing or not</param>
        private void Dispose(bool disposing)
        {
            // Called from the finalizer, this returns at the second check without releasing
            // anything. Only an explicit Dispose detaches the focus handler, unregisters, and
            // marks the instance disposed so that repeat calls do nothing.
            if (this.isDisposed)
            {
                return;
            }

            if (!disposing)
            {
                return;
            }

            this.LostFocus -= CompactTagsView_LostFocus;

            // Only the registering instance gets here. Clearing listenerId lets the next
            // constructed instance subscribe again.
            if (this.haveToUnregister)
            {
	            ClientEventsHandler.UnRegister(TAGS_EVENT_ID);
                NotificationBusRepository.GetBus(TAGS_NOTIFICATION_BUS).RemoveListener(listenerId);
                listenerId = null;
                System.Diagnostics.Debug.WriteLine("CompactTagsView removed registration and listeners.");
            }

            this.isDisposed = true;
        }

        #endregion

        #region Obsolete

        /// <summary>
        /// Replaces the tag names and rebuilds the chips. Because tagDatas takes precedence in
        /// GetCurrentTags, names passed here show only while tagDatas is null.
        /// </summary>
        public void SetTags(string[] tags)
        {
            this.tags = tags;
            this.OnPropertyChanged("ShowHint");
            UpdateTagViews();
        }

        public void SetTagsData(TagData[] tags)
	    {
			tagDatas = tags;
			this.OnPropertyChanged("ShowHint");
			UpdateTagViews();
	    }		

        public void SetTagsData(TagData[] tags, bool restrictedTagsOnly, string restrictByEntityName)
        {
            this.tagDatas = tags;
            this.OnPropertyChanged("ShowHint");
            this.restrictedTagsOnly = restrictedTagsOnly;
            this.retrictByTypeName = restrictByEntityName;
            UpdateTagViews();
        }

        /// <summary>
        /// This overload stores the names and the restriction but does not rebuild the chips. The
        /// restriction is read when the picker dialog is first created, and by SetTextBox and
        /// InitializeTagList.
        /// </summary>
        public void SetTags(string[] tags, bool restrictedTagsOnly, string restrictByEntityName)
        {
            this.tags = tags;
            this.restrictedTagsOnly = restrictedTagsOnly;
            this.retrictByTypeName = restrictByEntityName;
            this.OnPropertyChanged("ShowHint");
        }

        #endregion

        /// <summary>
        /// Example: tags = ["x"] with tagDatas = [{Tag = "y"}] returns ["y"]. With both null it
        /// returns an empty array, so callers need no null checks.
        /// </summary>
        public string[] GetCurrentTags()
        {
            if (this.tagDatas == null)
                return this.tags ?? new string[0];
            return this.tagDatas.Select(s => s.Tag).ToArray();
        }

        public TagData[] GetCurrentTagDatas()
        {
            return this.tagDatas ?? new TagData[0];
        }

        #endregion

        #region Property: Collection

        /// <summary>
        /// Adds a name to the suggestion cache unless an entry with exactly that name is already
        /// there, so repeated bus events do not duplicate it.
        /// </summary>
        private void AddNewTagToAvailable(string tagName)
        {
            lock (this.CollectionEntity)
            {
                if(!this.CollectionEntity.Any(s => s.EntityName == tagName))
                {
                    this.CollectionEntity.Add(new SuggestionEntity() {EntityName = tagName});
                }
            }
        }

        /// <summary>
        /// Drops every cache entry with this name; a name that is not cached leaves the cache
        /// unchanged.
        /// </summary>
        private void RemoveTagFromAvailable(string tagName)
        {
            lock (this.CollectionEntity)
            {
                if (this.CollectionEntity.Any(s=>s.EntityName==tagName))
                {
                    CollectionEntity.Remove(CollectionEntity.Where(s => s.EntityName == tagName).FirstOrDefault());

                    this.CollectionEntity = this.CollectionEntity.Where(entity => entity.EntityName != tagName).ToList();
                }
            }
        }

        private void ClearTagCache()
        {
            lock (this.CollectionEntity)
            {
                this.CollectionEntity.Clear();
            }
        }

        /// <summary>
        /// The lock stays held while the caller enumerates. It is released when the enumerator
        /// finishes or is disposed, for example right after FirstOrDefault finds a match.
        /// </summary>
        protected virtual IEnumerable<SuggestionEntity> AvailableTags
        {
            get
            {
                lock (this.CollectionEntity)
                {
                    foreach (SuggestionEntity entity in this.CollectionEntity)
                    {
                        // getting the tag to show as an available option
                        yield return entity;
                    }
                }
            }
        }

        #endregion

        #region Event: LostFocus

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// clearNewTagText is false while the create-tag prompt is open, so the text the prompt's
        /// callback reads survives focus moving to the prompt.
        /// </summary>
        private void CompactTagsView_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.clearNewTagText)
                this.txtNewTag.Text = string.Empty;

            isFocused = false;
        }

        #endregion

        #region Methods (Non-Action)

        /// <summary>
        /// Runs on a separate bus thread for each message. NewTag adds to both the TagsHelper cache
        /// and this instance's suggestions, DeleteAll empties both, and Deleted removes from this
        /// instance's suggestions only; other event types are ignored. Only the instance whose
        /// method was registered in the constructor receives these calls.
        /// </summary>
        private void ServerMessageListener(TagEvent message)
        {
            if (message.EventType == TagEventType.NewTag)
            {
                TagsHelper.AddBrowsableTagsToCache(message.Tag);
                AddNewTagToAvailable(message.Tag);
            }
            if (message.EventType == TagEventType.DeleteAll)
            {
                ClearTagCache();
                TagsHelper.ClearTagCaches();
            }
            if (message.EventType == TagEventType.Deleted)
                RemoveTagFromAvailable(message.Tag);
        }

        /// <summary>
        /// Multi-entity mode. Clearing EntityId makes AddTag, RemoveTag and AddTagNoteAction work
        /// through the entities list instead of a single entity.
        /// </summary>
        public void Initialize(List<Tuple<string, string, string, List<string>>> entities, string[] tags)
        {
            this.entities = entities;
            this.EntityId = null;
            this.tags = tags;
            this.OnPropertyChanged("ShowHint");
        }

        /// <summary>
        /// Single-entity mode; blank identifiers throw. tagDatas is cleared, so once the template
        /// has supplied the container, UpdateTagViews reloads this entity's records from the
        /// tagging service on its worker thread.
        /// </summary>
        public void Initialize(string entityId, string entityTypeName, string entityShortTypeName, string[] tags)
        {
            if (string.IsNullOrWhiteSpace(entityId))
                throw new ArgumentNullException("entityId");
            if (string.IsNullOrWhiteSpace(entityTypeName))	
                throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrWhiteSpace(entityShortTypeName))
                throw new ArgumentNullException("entityShortTypeName");


           
            this.EntityId = entityId;
            this.EntityTypeName = entityTypeName;
            this.EntityShortTypeName = entityShortTypeName;
            this.tags = tags;
            this.tagDatas = null;
            this.OnPropertyChanged("ShowHint");

            UpdateTagViews();
        }

        /// <summary>
        /// Item1 switches the restriction on and Item2 names its type. Both are set before the main
        /// overload rebuilds the chips.
        /// </summary>
        public void Initialize(string entityId, string entityTypeName, string entityShortTypeName, string[] tags, Tuple<bool, string> restrictTags)
        {
            restrictedTagsOnly = restrictTags.Item1;
            retrictByTypeName = restrictTags.Item2;
            Initialize(entityId, entityTypeName, entityShortTypeName, tags);
        }

        public void Initialize(string entityId, string entityTypeName, string entityShortTypeName, TagData[] tags)
        {
            if (string.IsNullOrWhiteSpace(entityId))
                throw new ArgumentNullException("entityId");
            if (string.IsNullOrWhiteSpace(entityTypeName))
                throw new ArgumentNullException("entityTypeName");
            if (string.IsNullOrWhiteSpace(entityShortTypeName))
                throw new ArgumentNullException("entityShortTypeName");

            this.EntityId = entityId;
            this.EntityTypeName = entityTypeName;
            this.EntityShortTypeName = entityShortTypeName;

            // Both the names and the full tag data are kept in step here. The other overloads set
            // only the names; the single-entity one also clears tagDatas so it is loaded again.
            this.tags = tags.Select(t => t.Tag).ToArray();
            this.tagDatas = tags;
            this.OnPropertyChanged("ShowHint");

            UpdateTagViews();
        }

        /// <summary>
        /// Here the restriction type is the entity's own type name.
        /// </summary>
        public void Initialize(string entityId, string entityTypeName, string entityShortTypeName, TagData[] tags, bool restrictedTagsOnly)
        {
            this.restrictedTagsOnly = restrictedTagsOnly;
            this.retrictByTypeName = entityTypeName;
            Initialize(entityId, entityTypeName, entityShortTypeName, tags);
        }

        /// <summary>
        /// Does nothing until the template has supplied the tag container; OnApplyTemplate calls
        /// this again once it has, so data set earlier still shows. After that, missing tag records
        /// are loaded on a worker thread, then the UI thread removes all chips and adds one per
        /// non-blank tag. Example: with tags = ["a", " "], tagDatas null and no EntityId, only an
        /// "a" chip is made, and AddTagView sets tagDatas to [{Tag = "a"}].
        /// </summary>
        private void UpdateTagViews()
        {
            lock (lockObject)
            {
                if (tagContainer == null)
                    return;

                DecisionsFramework.SL.SilverDispatcher.StartSafeThread(() =>
                {
                    if (tagDatas == null && !string.IsNullOrEmpty(EntityId) && !string.IsNullOrEmpty(EntityTypeName))
                        tagDatas = SilverServices.TaggingService.GetTagsByObjectID(SilverServices.Context, EntityId,
                            EntityTypeName);

                    DecisionsFramework.SL.SilverDispatcher.SafeSend(() =>
                    {
                        // Only chips are removed; the text box and any other children of the
                        // container stay in place.
                        foreach (CompactTagView view in tagContainer.Children.OfType<CompactTagView>().ToArray())
                            tagContainer.Children.Remove(view);

                        // When no tag data is held, the supplied names are shown instead.
                        if (tagDatas == null)
                        {
                            foreach (string tag in GetCurrentTags())
                            {
                                if (string.IsNullOrWhiteSpace(tag))
                                    continue;
                                AddTagView(tag);
                            }
                        }
                        else
                        {
                            foreach (TagData tag in GetCurrentTagDatas())
                            {
                                if (string.IsNullOrWhiteSpace(tag.Tag))
                                    continue;
                                AddTagView(tag.Tag);
                            }
                        }
                    });
                });
            }
        }

        internal void SetFocusToTextBox()
        {
            this.txtNewTag.Focus();
        }

        #endregion

        #region Methods: Template

        /// <summary>
        /// Each template part is swapped the same way: handlers come off the old element and go
        /// onto the new one. A reapplied template therefore leaves no handlers on discarded
        /// elements and attaches none twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Grid g = this.GetTemplateChild("TagGrid") as Grid;
            if (tagGrid != g)
                tagGrid = g;

            TextBox t = this.GetTemplateChild("TextBox") as TextBox;
            if (this.txtNewTag != t)
            {
                if (this.txtNewTag != null)
                {
                    this.txtNewTag.ClearValue(SilverSuggestionBox.AttachedSuggestionBoxProperty);
                    this.txtNewTag.TextChanged -= this.OnNewTagTextChanged;
                    this.txtNewTag.KeyUp -= this.OnNewTagTextBoxKeyUp;
                    this.txtNewTag.GotFocus -= this.OnNewTagTextBoxGotFocus;
                    this.txtNewTag.LostFocus -= this.OnNewTagTextBoxLostFocus;
                    if (SetFocus)
                        this.txtNewTag.Focus();
                }

                this.txtNewTag = t;

                if (this.txtNewTag != null)
                {
                    this.txtNewTag.SetValue(SilverSuggestionBox.AttachedSuggestionBoxProperty, this.suggestionBox);
                    this.txtNewTag.TextChanged += this.OnNewTagTextChanged;
                    this.txtNewTag.KeyUp += this.OnNewTagTextBoxKeyUp;
                    this.txtNewTag.GotFocus += this.OnNewTagTextBoxGotFocus;
                    this.txtNewTag.LostFocus += this.OnNewTagTextBoxLostFocus;
                    if (SetFocus)
                        this.txtNewTag.Focus();
                }
            }

            Panel p = this.GetTemplateChild("TagContainer") as Panel;
            // Chips are removed from the old container and rebuilt in the new one.
            if (this.tagContainer != p)
            {
                if (this.tagContainer != null)
                {
                    foreach (CompactTagView view in this.tagContainer.Children.OfType<CompactTagView>().ToArray())
                        this.tagContainer.Children.Remove(view);
                }

                this.tagContainer = p;
                UpdateTagViews();
            }

            ToggleButton tb = this.GetTemplateChild("Toggle_DropDownButton") as ToggleButton;
            if (dropDownButton != tb)
            {
                if (dropDownButton != null)
                    dropDownButton.Click -= OnDropDownButtonClick;

                dropDownButton = tb;

                if (dropDownButton != null)
                    dropDownButton.Click += OnDropDownButtonClick;
            }

            Border b = this.GetTemplateChild("MiddleBorder") as Border;
            if (middleBorder != b)
            {
                if (middleBorder != null)
                {
                    middleBorder.MouseEnter -= OnMouseEnterHandler;
                    middleBorder.MouseLeave -= OnMouseLeaveHandler;
                }

                middleBorder = b;

                if (middleBorder != null)
                {
                    middleBorder.MouseEnter += OnMouseEnterHandler;
                    middleBorder.MouseLeave += OnMouseLeaveHandler;
                }
            }
        }

        /// <summary>
        /// Toggles the picker: it opens a new drop-down layer when none is showing, and otherwise
        /// closes the current one.
        /// </summary>
        private void OnDropDownButtonClick(object sender, RoutedEventArgs e)
        {
            if (layer == null || layer.IsShown == false)
            {
                OnBeforeShowDialog();

                OpenDropDown();
            }
            else
            {
                CloseDropDown();
            }
        }

        /// <summary>
        /// The picker dialog is created once, with the restriction values in effect at that moment,
        /// and then reused. Later opens only ask it to ensure a selection.
        /// </summary>
        private void OnBeforeShowDialog()
        {
            if (tagSelectorDialog == null)
            {
                tagSelectorDialog = new TagSelectorDialog()
                {
                    Owner = this,
                    RestrictedTags = this.restrictedTagsOnly,
                    RestrictByEntityName = this.retrictByTypeName
                };

                tagSelectorDialog.Style = this.Resources["TagSelectorDialogStyle"] as Style;
            }
            else
            {
                tagSelectorDialog.EnsureSelection();
            }
        }

        /// <summary>
        /// A fresh layer is made on each open and anchored to the tag grid. Its close handler
        /// clears the layer's content, which detaches the dialog before the same instance is placed
        /// in the next layer.
        /// </summary>
        private void OpenDropDown()
        {
            layer = new SilverDropDownLayer();
            layer.AutoClose = true;
            layer.Content = tagSelectorDialog;
            layer.AfterShow += this.OnAfterShowLayer;
            layer.AfterClose += this.OnAfterCloseLayer;
            layer.Show(tagGrid, double.NaN, double.NaN, 0, 1, true, false, HorizontalAlignment.Right, VerticalAlignment.Top);
        }

        private void SelectFirstTreeNode()
        {
            if (tagSelectorDialog != null)
                tagSelectorDialog.SelectFirstNode();
        }

        /// <summary>
        /// The visual state follows the layer's own show and close events, not the button click, so
        /// an auto-close also returns the control to DropDownClosed.
        /// </summary>
        private void OnAfterShowLayer(object sender, SilverLayerEventArgs args)
        {
            VisualStateManager.GoToState(this, "DropDownOpened", true);
        }

        private void OnAfterCloseLayer(object sender, SilverLayerEventArgs args)
        {
            args.Layer.Content = null;
            VisualStateManager.GoToState(this, "DropDownClosed", true);
        }

        internal void CloseDropDown()
        {
            if (layer != null)
            {
                layer.Close();
            }
        }

        #endregion

        #region Methods: Event Handling

        /// <summary>
        /// Enter adds a tag when a suggestion was picked or text was typed. Down with an empty box
        /// opens the picker, or, if it is already open, moves the selection to its first node.
        /// </summary>
        private void OnNewTagTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && (lastSuggestionEntity != null || !string.IsNullOrWhiteSpace(this.txtNewTag.Text)))
            {
                SetTextBox();
            }
            else if (e.Key == Key.Down && string.IsNullOrWhiteSpace(this.txtNewTag.Text))
            {
                if (layer == null || layer.IsShown == false)
                {
                    OnBeforeShowDialog();

                    OpenDropDown();
                }
                else if (this.layer != null && this.layer.IsShown)
                {
                    SelectFirstTreeNode();
                }
            }
        }

        /// <summary>
        /// Resolves the tag to add, checks on a worker thread that it may be added, then finishes
        /// on the UI thread. Example: typing " Urgent " while "urgent" is available finds that
        /// entry ignoring case, so "urgent" is added rather than a new tag. Unknown text leads to a
        /// create prompt when creation is allowed. WindowClosed is raised afterwards only when
        /// SetUnconfirmedTag started the run.
        /// </summary>
        private void SetTextBox()
        {
            SuggestionEntity suggestedEntity = this.lastSuggestionEntity;
            suggestionBox.HideSuggestions();
            string tagName;

            if (suggestedEntity == null)
            {
                suggestedEntity = AvailableTags.FirstOrDefault(se => string.Compare(se.EntityName,
                    this.txtNewTag.Text.Trim(), StringComparison.OrdinalIgnoreCase) == 0);
                tagName = this.txtNewTag.Text.Trim();
            }
            else
                tagName = suggestedEntity.EntityName;

            // Only an exception from CanAddTag stops the add; it shows the error and clears the
            // text. With the restriction on but no restriction type, no check is made.
            DecisionsFramework.SL.SilverDispatcher.StartThread(() =>
            {
                try
                {
                    if (restrictedTagsOnly)
                    {
                        if (retrictByTypeName != null)
                            SilverServices.TaggingService.CanAddTag(SilverServices.Context, retrictByTypeName,
                                tagName,
                                DecisionsFramework.Utilities.TypeUtilities.FindTypeByFullName(retrictByTypeName).Name);
                    }
                    else
                        SilverServices.TaggingService.CanAddTag(SilverServices.Context, EntityTypeName, tagName,
                            EntityShortTypeName);
                }
                catch (Exception e)
                {
                    SilverDispatcher.Send(() =>
                    {
                        SilverErrorPopup.ShowExeption(e);
                        this.txtNewTag.Text = string.Empty;
                    });
                    return;
                }

                SilverDispatcher.Send(() =>
                {
                    // No known tag matched. While the prompt is open, the text box is disabled and
                    // clearNewTagText is off; the callback restores both whatever the answer.
                    if (suggestedEntity == null)
                    {
                        if (userCanCreateTags && !DenyCreateNewTags)
                        {
                            clearNewTagText = false;
                            txtNewTag.IsEnabled = false;
                            MessagePopup.Show(txtNewTag, 
                                "Do you want to create new tag:", 
                                this.txtNewTag.Text.Trim(),
                                MessageDialogButton.YesNo,
                                (popup, args)=> {
                                    if (args.MessageDialogResult == MessageDialogButton.Yes)
                                    {
                                        this.AddTag(null, this.txtNewTag.Text.Trim());
                                        this.txtNewTag.Text = string.Empty;
                                    }
                                    txtNewTag.IsEnabled = true;
                                    txtNewTag.Focus();
                                    clearNewTagText = true;
                                    if (WindowClosed != null && this.isUnconfirmedTag)
                                        WindowClosed(txtNewTag.Text);
                                    isUnconfirmedTag = false;
                                });
                        }
                        else
                        {
                            if (WindowClosed != null && this.isUnconfirmedTag)
                                WindowClosed(txtNewTag.Text);
                            isUnconfirmedTag = false;
                        }
                    }
                    else
                    {
                        // A picked tag that is already current is not added again, and its text
                        // stays in the box.
                        if (!this.GetCurrentTags().Contains(suggestedEntity.EntityName))
                        {
                            this.AddTag(suggestedEntity.EntityId, suggestedEntity.EntityName);
                            this.lastSuggestionEntity = null;
                            this.txtNewTag.Text = string.Empty;
                            this.txtNewTag.Focus();
                        }
                        if (WindowClosed != null && this.isUnconfirmedTag)
                            WindowClosed(txtNewTag.Text);
                        isUnconfirmedTag = false;
                    }
                });
            });
        }

        /// <summary>
        /// Suggestions are rebuilt on each keystroke from the available tags that are not already
        /// current and whose names contain the typed text, ignoring case, sorted by name. Example:
        /// typing "rg" offers "Urgent" unless it is already a current tag. The control's LostFocus
        /// handler is detached, so losing focus does not clear the text until OnLostMouseCapture
        /// attaches it again.
        /// </summary>
        private void OnNewTagTextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.txtNewTag != null)
            {
                this.OnPropertyChanged("ShowHint");

                this.suggestionBox.DataItems.Clear();

                foreach (SuggestionEntity entity in AvailableTags.Where((t) => !GetCurrentTags().Contains(t.EntityName) &&
                                                                               t.EntityName.ToUpper()
                                                                                   .Contains(this.txtNewTag.Text
                                                                                       .ToUpper()))
                             .OrderBy(t => t.EntityName))
                    if (!this.suggestionBox.DataItems.Contains(entity))
                        this.suggestionBox.DataItems.Add(entity);

                this.lastSuggestionEntity = null;
                this.suggestionBox.ShowSuggestions();
                this.LostFocus -= CompactTagsView_LostFocus;
            }
        }

        /// <summary>
        /// Used by SetTextBox on the next Enter or click.
        /// </summary>
        private void SilverSuggestionBoxLayer(SilverLayer layer, SuggestionEntity entity)
        {
            this.lastSuggestionEntity = entity;
        }

        #endregion // Event Handling

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Adding

        public string Hint{ get; set; }
        public bool DenyCreateNewTags { get; set; }

        /// <summary>
        /// Runs in two passes. Called on the UI thread, it restarts itself on a worker thread with
        /// the same arguments and saves the tag there. In multi-entity mode, entities that already
        /// list the tag are skipped, and the record kept is the one returned for the last entity
        /// saved. The chip and arrays are then updated on the UI thread, and the tag goes into both
        /// suggestion caches. Service errors show a popup and skip the UI update.
        /// </summary>
        internal void AddTag(string tagId, string tagName)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(this.AddTag, tagId, tagName);
            }
            else
            {
                try
                {
                    TagData newTagData = null;

                    if (!string.IsNullOrEmpty(EntityId))
                    {
                        newTagData = SilverServices.TaggingService.AddTag(SilverServices.Context, EntityId, EntityTypeName,
                            EntityShortTypeName, tagName);
                    }
                    else if (entities != null)
                    {
                        foreach (Tuple<string, string, string, List<string>> item in entities)
                        {
                            if (item.Item4.Contains(tagName))
                                continue;
                            newTagData = SilverServices.TaggingService.AddTag(SilverServices.Context, item.Item1, item.Item2, item.Item3,
                                tagName);
                            item.Item4.Add(tagName);
                        }
                    }

                    SilverDispatcher.Send(() =>
                    {
                        AddTagView(tagName);

                        var oldTags = GetCurrentTags();

                        this.tags = GetCurrentTags().Concat(new string[] { tagName }).ToArray();

                        // AddTagView has already put a bare record with this name into tagDatas;
                        // here it is replaced by the record the service returned.
                        if (newTagData != null)
                            this.tagDatas = GetCurrentTagDatas().Where(t => t.Tag != tagName).Concat(new TagData[] { newTagData }).ToArray();


                        this.OnPropertyChanged("ShowHint");

                        OnTagsChanged(oldTags, GetCurrentTags());
                        OnTagDataChanged();
                    });
                    TagsHelper.AddBrowsableTagsToCache(tagName);
                    AddNewTagToAvailable(tagName);
                }
                catch (Exception e)
                {
                    SilverErrorPopup.ShowExeption(e);
                }
            }
        }

        /// <summary>
        /// Makes sure tagDatas holds a record for the name, then builds the chip. The note lookup
        /// runs on a worker thread because it can call the tagging service, and the chip is
        /// inserted on the UI thread. Read-only chips get no delete or note handlers.
        /// </summary>
        private void AddTagView(string tagName)
        {
            if (tagContainer == null)
                return;

            if (tagDatas == null || !tagDatas.Any(a => a.Tag == tagName))
            {
                if (tagDatas == null)
                    tagDatas = new TagData[0];

                var newList = new List<TagData>(tagDatas);

                newList.Add(new TagData() { Tag = tagName });
                this.tagDatas = newList.ToArray();
            }

            DecisionsFramework.SL.SilverDispatcher.StartSafeThread(() =>
            {
                string tagNote = null;

                if (GetCurrentTags().Contains(tagName))
                {
                    var tag = GetCurrentTagDatas().FirstOrDefault(t => t.Tag == tagName);
                    if (tag != null)
                    {
                        tagNote = tag.TagNote;
                    }
                    else
                    {
                        tagNote = SilverServices.TaggingService.GetNoteForTag(SilverServices.Context, tagName, EntityId);
                    }
                }


                if (String.IsNullOrEmpty(tagNote))
                {
                    var tag = GetCurrentTagDatas().FirstOrDefault(t => t.Tag == tagName);
                    if (tag != null)
                    {
                        tagNote = tag.TagNote;
                    }
                }

                bool hasNote = !string.IsNullOrEmpty(tagNote);

                SilverDispatcher.Send(() =>
                {
                    CompactTagView view = new CompactTagView(tagName)
                    {
                        TagNote = tagNote,
                        HasNote = hasNote,
                        ReadOnly = !Editable,
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    if (Editable)
                    {
                        view.DeleteTag += this.OnDeleteTagButtonClick;
                        view.AddTagNote += this.OnAddTagNote;
                        view.DeleteTagNote += this.view_DeleteTagNote;
                    }

                    // adding this before the newTag box
                    int index = this.tagContainer.Children.IndexOf(this.txtNewTag);
                    // Example: children [chip, TextBox] give index 1, so the new chip goes between
                    // them. If the text box is not in this container, the chip is appended.
                    if (index == -1)
                        index = this.tagContainer.Children.Count;

                    this.tagContainer.Children.Insert(index, view);
                });
            });
        }

        private void OnDeleteTagButtonClick(CompactTagView tagView)
        {
            this.RemoveTagAction(tagView.TagName);
        }

        private void OnAddTagNote(CompactTagView tagView, string note)
        {
            this.AddTagNoteAction(tagView, note);
        }

        /// <summary>
        /// Deleting a note stores an empty note for the tag.
        /// </summary>
        private void view_DeleteTagNote(CompactTagView tagView)
        {
            this.AddTagNoteAction(tagView, string.Empty);
        }

        #endregion

        #region Deleting

        /// <summary>
        /// Uses the same two-pass pattern as AddTag. The tag record is first removed on the UI
        /// thread and the change events raised. Then RemoveTag saves the change, and only if it
        /// returns true are the chips removed, tags trimmed, TagsChanged raised again and the
        /// suggestion list reloaded. A blank name throws before any work.
        /// </summary>
        private void RemoveTagAction(string tagName)
        {
            if (string.IsNullOrWhiteSpace(tagName))
                throw new ArgumentNullException("tagName");

			if(SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(RemoveTagAction, tagName);
			}
			else
			{
				try
				{
					SilverDispatcher.Send(() =>
					{
						if (this.tagDatas != null && this.tagDatas.Any(a => a.Tag == tagName))
						{
							var tagData = this.tagDatas.ToList();
							tagData.Remove(this.tagDatas.Where(a => a.Tag == tagName).FirstOrDefault());
							this.tagDatas = tagData.ToArray();
							this.OnPropertyChanged("ShowHint");
							OnTagsChanged(tagData.Select(s => s.Tag).ToArray(), GetCurrentTags());
							OnTagDataChanged();
						}
					});

					// RemoveTag is virtual; an override that returns false leaves the chips and
					// the tags array as they are.
					if (RemoveTag(tagName))
					{
						SilverDispatcher.Send(() =>
						{
							if (this.tagContainer != null)
							{
								foreach (CompactTagView view in this.tagContainer.Children.OfType<CompactTagView>().Where((v) => v.TagName == tagName).ToArray())
									this.tagContainer.Children.Remove(view);
							}
						});

						var oldTags = GetCurrentTags();
						this.tags = GetCurrentTags().Where((t) => t != tagName).ToArray();

						this.tagDatas = GetCurrentTagDatas().Where(t => t.Tag != tagName).ToArray();

						SilverDispatcher.Send(() =>
						{
							this.OnPropertyChanged("ShowHint");
							OnTagsChanged(oldTags, GetCurrentTags());
						});
						InitializeTagList(EntityTypeName);
					}

				}
				catch (Exception e)
				{
					SilverErrorPopup.ShowExeption(e);
				}

			}
        }

        #endregion

        #region Virtual Removing

        /// <summary>
        /// Removes the tag on the service side: once for the single entity, or for each listed
        /// entity whose tag list contains it, dropping it from that list as well. Any local record
        /// is removed and TagDataChanged is raised on the UI thread. This base version returns true
        /// whenever it completes.
        /// </summary>
        public virtual bool RemoveTag(string tagName)
        {
            if (!string.IsNullOrEmpty(EntityId))
            {
                SilverServices.TaggingService.RemoveTag(SilverServices.Context, EntityId, EntityTypeName, tagName);
            }
            else if (entities != null)
            {
                foreach (Tuple<string, string, string, List<string>> item in entities)
                {
                    if (item.Item4.Contains(tagName))
                    {
                        SilverServices.TaggingService.RemoveTag(SilverServices.Context, item.Item1, item.Item2, tagName);
                        item.Item4.Remove(tagName);
                    }
                }
            }

            if (this.tagDatas != null && this.tagDatas.Any(a => a.Tag == tagName))
            {
                if (tagDatas == null)
                    tagDatas = new TagData[0];

                var newList = new List<TagData>(tagDatas);

                newList.Remove(tagDatas.Where(a => a.Tag == tagName).FirstOrDefault());
                this.tagDatas = newList.ToArray();

                DecisionsFramework.SL.SilverDispatcher.Send(() =>
                {
                    OnTagDataChanged();
                });
            }



            return true;
        }

        #endregion

        #region Event: TagsChanges

        public event CompactTagsViewEventHandler TagsChanged;

        public event CompactTagDataViewEventHandler TagDataChanged;

        /// <summary>
        /// Both callers raise this from inside a dispatcher send, so handlers run on the UI thread.
        /// </summary>
        private void OnTagsChanged(string[] oldTags, string[] newTags)
        {
            CompactTagsViewEventHandler handler = this.TagsChanged;

            if (handler != null)
            {
                handler(this, new CompactTagsViewEventArgs(oldTags, newTags));
            }
        }

        private void OnTagDataChanged()
        {
            CompactTagDataViewEventHandler handler = this.TagDataChanged;

            if (handler != null)
            {
                handler(this, new CompactTagDataViewEventArgs());
            }
        }

        #endregion

        #region Property: Editable
        private bool editable = true;
        /// <summary>
        /// AddTagView reads this when each chip is made, so a change affects only chips built
        /// afterwards. The ShowHint notice goes through the dispatcher so it is raised on the UI
        /// thread.
        /// </summary>
        public bool Editable
        {
            get { return this.editable; }
            set
            {
                if (this.editable == value)
                    return;

                this.editable = value;

                DecisionsFramework.SL.SilverDispatcher.Send(() => this.OnPropertyChanged("ShowHint"));
            }
        }

        /// <summary>
        /// True only when the control is editable, the text box is empty or whitespace, and there
        /// are no current tags. Changes to these inputs raise ShowHint notices so bindings read it
        /// again.
        /// </summary>
        public bool ShowHint
        {
            get
            {
                if (!this.editable)
                    return false;
                if (this.txtNewTag != null && !string.IsNullOrWhiteSpace(this.txtNewTag.Text))
                    return false;
                return GetCurrentTags().Length == 0;
            }
        }

        #endregion

        #region Property: EnableBrowsingFeature
        private bool enableBrowsingFeature = true;
        /// <summary>
        /// Read on mouse enter and on text box focus. When it is false, the MouseOver and Focused
        /// states are not entered.
        /// </summary>
        public bool EnableBrowsingFeature
        {
            get { return this.enableBrowsingFeature; }
            set
            {
                this.enableBrowsingFeature = value;
            }
        }
        #endregion

        #region Event: Expand-Collapse


        private void OnMouseEnterHandler(object sender, MouseEventArgs e)
        {
            if(EnableBrowsingFeature)
                VisualStateManager.GoToState(this, "MouseOver", true);
        }

        /// <summary>
        /// Leaving the border keeps the Focused look while the text box has focus; the control's
        /// LostFocus handler clears isFocused.
        /// </summary>
        private void OnMouseLeaveHandler(object sender, MouseEventArgs e)
        {
            if(!isFocused)
                VisualStateManager.GoToState(this, "Normal", true);
        }

        /// <summary>
        /// Each focus reloads the suggestion cache and the create permission on a worker thread.
        /// </summary>
        private void OnNewTagTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            this.InitializeTagList(EntityTypeName);

            if(EnableBrowsingFeature)
            {
                VisualStateManager.GoToState(this, "Focused", true);
                isFocused = true;
            }
        }

        private void OnNewTagTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "Unfocused", true);
        }

        #endregion

        #region Event: TagNoteSubmitted

        /// <summary>
        /// On the UI thread, the local record's note is updated and TagDataChanged raised at once,
        /// before the call moves to a worker thread and runs again. On that pass the first block is
        /// skipped. The note is then saved for the single entity, or, without one, set on the chip
        /// only. In multi-entity mode it is also saved for each entity that lists the tag. Errors
        /// go to a popup.
        /// </summary>
        private void AddTagNoteAction(CompactTagView tagView, string note)
        {
            if (SilverDispatcher.IsOnUIThread && tagDatas != null && tagDatas.Any(a => a.Tag == tagView.TagName))
            {
                foreach (TagData tag in tagDatas)
                {
                    var tagfound = tag;
                    if (tagfound.Tag == tagView.TagName)
                    {
                        tagfound.TagNote = note;
                        OnTagDataChanged();
                        break;
                    }
                }
            }

            if (tagView == null)
                throw new ArgumentNullException("tagView");

            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(this.AddTagNoteAction, tagView, note);
            }
            else
            {
                try
                {
                    if (!String.IsNullOrEmpty(this.EntityId))
                    {
                        SilverServices.TaggingService.AddTagNote(SilverServices.Context, tagView.TagName, note, EntityId);
                    }
                    else
                    {
                        SilverDispatcher.Send(() => tagView.TagNote = note);
                    }

                    if (entities != null)
                    {
                        foreach (Tuple<string, string, string, List<string>> item in entities)
                        {
                            if (item.Item4.Contains(tagView.TagName))
                            {
                                SilverServices.TaggingService.AddTagNote(SilverServices.Context, tagView.TagName, note, item.Item1);
                                var tag = GetCurrentTagDatas().FirstOrDefault(t => t.Tag == tagView.TagName);
                                if (tag != null)
                                    tag.TagNote = note;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    SilverErrorPopup.ShowExeption(e);
                }
            }
        }

        #endregion

        #region Event: RequestUnconfirmedTagMessage

        /// <summary>
        /// Handles text left in the box. With text, it sets isUnconfirmedTag and runs SetTextBox,
        /// which raises WindowClosed after its check or after the create prompt is answered. With
        /// no text, WindowClosed is raised at once with null.
        /// </summary>
        public void SetUnconfirmedTag()
        {
            if (this.txtNewTag != null && !String.IsNullOrEmpty(this.txtNewTag.Text))
            {
                isUnconfirmedTag = true;
                this.SetTextBox();
            }
            else if (WindowClosed != null)
                WindowClosed(null);
        }

        /// <summary>
        /// Receives the text box contents at the end of an unconfirmed-tag run, or null when there
        /// was nothing to add.
        /// </summary>
        public event Action<string> WindowClosed;

        #endregion

        #region Private fields

        bool clearNewTagText = true;

        /// <summary>
        /// Set when the text box gets focus with browsing enabled and cleared when the whole
        /// control loses focus; OnMouseLeaveHandler reads it.
        /// </summary>
        bool isFocused = false;

        /// <summary>
        /// Set only by SetUnconfirmedTag, and reset by SetTextBox once it has reported through
        /// WindowClosed.
        /// </summary>
        bool isUnconfirmedTag = false;

        /// <summary>
        /// _contentLoaded makes repeat calls do nothing, so the markup is loaded only once per
        /// instance.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/Decisions.SL.UI;component/Controls/CompactTagsView.xaml", UriKind.Relative));
        }

        #endregion

		#region Private methods

		/// <summary>
		/// Replaces the whole suggestion cache on a worker thread. When restrictedTagsOnly is set
		/// it uses the restricted list and ignores entityType; otherwise it uses the browseable
		/// list for entityType. A null result leaves the cache empty. It also refreshes the shared
		/// create permission.
		/// </summary>
		private void InitializeTagList(string entityType)
		{
			DecisionsFramework.SL.SilverDispatcher.StartSafeThread(() =>
			{
                string[] results;

                if(restrictedTagsOnly)
                    results = TagsHelper.GetRestrictedTagsForEntity(this.retrictByTypeName);
                else
				    results = TagsHelper.GetBrowseableTagsForEntity(entityType);


				lock (this.CollectionEntity)
				{
					this.CollectionEntity.Clear();
                    this.CollectionEntity.AddRange(
                        (results ?? new string[0]).Select(t => new SuggestionEntity { EntityName = t }));
				}

				CompactTagsView.userCanCreateTags = TagsHelper.CheckUserCanCreateTags();
			});
		}
		#endregion
        private bool _contentLoaded;
    }
}
