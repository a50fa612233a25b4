/*
 * Provides the content of a picker window in which a user chooses one entity, configuration
 * element or account, either by browsing a folder tree or by typing a search. Picking a folder, or
 * an empty search with a folder selected, goes through ListEntities, which fills entities on a
 * background thread and binds its EntityIdentifiers. A text search goes through SearchEntities,
 * which fills searchEntities and binds them unless a newer search started meanwhile. A list
 * selection copies the item's ID and name into EnityID and EnityName, and the OK and Cancel
 * buttons raise OKClick and CancelClick. Service calls use a session-based context when a session
 * ID was given, otherwise the default SilverServices context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using Welnotec.Controls.General.Browser;

namespace Welnotec.Editors.Controls
{
    using System.ComponentModel;
    using DecisionsFramework;
    using DecisionsFramework.ServiceLayer;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.ServiceLayer.Services.Folder;
    using DecisionsFramework.ServiceLayer.Utilities;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows;

    public partial class EntityPickerContent : UserControl, ISilverWindowContent, INotifyPropertyChanged
    {

        /// <summary>
        /// Wraps each type name in an EntityTypeInfo and forwards with a null session ID, so
        /// service calls use the default context.
        /// </summary>
        public EntityPickerContent(string[] typesNames, string rootFolderID, String title, bool showCurrentFolderNode = false, bool showParentFolderNode = false, bool showRootFolderNode = false)
            : this(typesNames.Select(t => new EntityTypeInfo() { EntityTypeName = t }).ToArray(), rootFolderID, null, title, showCurrentFolderNode, showParentFolderNode, showRootFolderNode)
        {
        }
        /// <summary>
        /// Forwards with a null session ID.
        /// </summary>
        public EntityPickerContent(EntityTypeInfo[] types, String RootFolderID, String title, bool showCurrentFolderNode = false, bool showParentFolderNode = false, bool showRootFolderNode = false)
            : this(types, RootFolderID, null, title, showCurrentFolderNode, showParentFolderNode, showRootFolderNode)
        {
        }

        /// <summary>
        /// Set only by the tag-enabled constructors; when true, OnSearch passes the tags from
        /// tagsView to SearchEntities.
        /// </summary>
        bool useTagsToSearch = false;
        bool showCurrentFolderNode = false;
        bool showParentFolderNode = false;
        /// <summary>
        /// Also changed by SearchEntities, which sets it to true when no root folder ID is stored.
        /// </summary>
        bool showRootFolderNode = false;

        /// <summary>
        /// Builds the picker through the element-type constructor, then shows the tag input and
        /// turns on tag filtering when showTagsSearch is true.
        /// </summary>
        public EntityPickerContent(EntityTypeInfo[] types, ElementType[] elementTypes, String rootFolderID, String title, bool showTagsSearch, bool showCurrentFolderNode = false, bool showParentFolderNode = false, bool showRootFolderNode = false)
            : this(types, elementTypes, rootFolderID, title, showCurrentFolderNode, showParentFolderNode, showRootFolderNode)
        {

            if (showTagsSearch)
            {
                this.useTagsToSearch = true;
                this.tagsView.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Main constructor for configuration element types, which select the element branch in
        /// SearchEntities and ListEntities. It does not store rootFolderID in the field or set
        /// sessionID, so searches built from this path use the default context and see the root
        /// folder as unset.
        /// </summary>
        public EntityPickerContent(EntityTypeInfo[] types, ElementType[] elementTypes, String rootFolderID, String title, bool showCurrentFolderNode = false, bool showParentFolderNode = false, bool showRootFolderNode = false)
        {
            this.showCurrentFolderNode = showCurrentFolderNode;
            this.showParentFolderNode = showParentFolderNode;
            this.showRootFolderNode = showRootFolderNode;
            // InitializeComponent must run before any named control such as pickerTree or
            // searchBox is used below.
            InitializeComponent();
            this.DataContext = this;
            attachEvents();
            typesInfo = types;
            elementtypeInfo = elementTypes;
            this.Title = !string.IsNullOrEmpty(title) ? title : "Entity";

            this.cbSearchInGroup.SelectionChanged += CbSearchInGroup_OnSelectionChanged;

            this.pickerTree.SelectionChanged += entityPickerTree_SelectionChanged;
            // With element types the tree starts at rootFolderID filtered by them; otherwise the
            // root folder ID is not passed and null goes to DisplayFolders.
            if (elementTypes != null && elementTypes.Length > 0)
            {
                this.pickerTree.DisplayFolders(rootFolderID, elementTypes, showCurrentFolderNode, showParentFolderNode, showRootFolderNode);
            }
            else
            {
                this.pickerTree.DisplayFolders(null, showCurrentFolderNode, showParentFolderNode, showRootFolderNode);
            }
            windowTitle = string.Format("Select {0}", this.Title);
            this.lstEnities.SelectionChanged += lstEnities_SelectionChanged;
            this.searchBox.Search += OnSearch;
            this.OKButton.Click += OKButton_Click;
            this.CancelButton.Click += CancelButton_Click;
            // Focus is sent back to the UI thread from a started thread instead of being set
            // directly inside the constructor.
            DecisionsFramework.SL.SilverDispatcher.StartThread(() => SilverDispatcher.Send(() => { this.searchBox.Focus(); }));
            // SearchAccounts depends on typesInfo, so this check must follow its assignment.
            if (this.SearchAccounts)
            {
                this.InitSearchInGroup();
            }
        }

        public EntityPickerContent(EntityTypeInfo[] types, String RootFolderID, String sessionID, String title, bool showTagsSearch, bool showCurrentFolderNode = false, bool showParentFolderNode = false, bool showRootFolderNode = false)
            : this(types, RootFolderID, sessionID, title, showCurrentFolderNode, showParentFolderNode, showRootFolderNode)
        {
            if (showTagsSearch)
            {
                this.useTagsToSearch = true;
                this.tagsView.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Main constructor for entity types. Unlike the element-type constructor it stores the
        /// session ID, which pickerTree and every service call then use, and the root folder ID,
        /// which scopes searches.
        /// </summary>
        public EntityPickerContent(EntityTypeInfo[] types, String RootFolderID, String sessionID, String title, bool showCurrentFolderNode = false, bool showParentFolderNode = false, bool showRootFolderNode = false)
        {
            this.sessionID = sessionID;
            this.showCurrentFolderNode = showCurrentFolderNode;
            this.showParentFolderNode = showParentFolderNode;
            this.showRootFolderNode = showRootFolderNode;
            InitializeComponent();
            this.DataContext = this;
            attachEvents();
            typesInfo = types;
            this.Title = !string.IsNullOrEmpty(title) ? title : "Entity";
            rootFolderID = RootFolderID;

            this.pickerTree.SelectionChanged += entityPickerTree_SelectionChanged;
            this.pickerTree.SessionID = sessionID;
            this.pickerTree.DisplayFolders(RootFolderID, false, showCurrentFolderNode, showParentFolderNode, showRootFolderNode);
            windowTitle = string.Format("Select {0}", this.Title);
            this.lstEnities.SelectionChanged += lstEnities_SelectionChanged;
            this.searchBox.Search += OnSearch;
            this.OKButton.Click += OKButton_Click;
            this.CancelButton.Click += CancelButton_Click;
            this.cbSearchInGroup.SelectionChanged += CbSearchInGroup_OnSelectionChanged;
            DecisionsFramework.SL.SilverDispatcher.StartThread(() => SilverDispatcher.Send(() => { this.searchBox.Focus(); }));
            if (this.SearchAccounts)
            {
                this.InitSearchInGroup();
            }
            
        }

        /// <summary>
        /// Adds the key handlers that move focus between the search box and the result list; see
        /// the Keyboard Behaviour region.
        /// </summary>
        private void attachEvents()
        {
            ((Control)this.searchBox).KeyDown+=searchBox_KeyDown;
            ((Control)this.lstEnities).KeyDown += lstEnities_KeyDown;
            
        }

        protected String rootFolderID;

        protected EntityTypeInfo[] typesInfo;

        protected ElementType[] elementtypeInfo;

        /// <summary>
        /// Results of the last text search: ElementRegistration, AccountIdentifier or
        /// EntityHeaderData items depending on the branch taken in SearchEntities. A null service
        /// result leaves the previous array in place.
        /// </summary>
        protected object[] searchEntities;


        private string title;
        private string windowTitle;
        /// <summary>
        /// Results of the last folder listing; BindEntities reads its EntityIdentifiers and
        /// TotalCountAvailable.
        /// </summary>
        protected EntitySearchReturn entities;

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }

        private string entityName;

        /// <summary>
        /// Name of the chosen item, set by lstEnities_SelectionChanged from whichever type the
        /// selected item is.
        /// </summary>
        public string EnityName
        {
            get
            {
                return this.entityName;
            }
            set
            {
                this.entityName = value;
            }
        }

        private string entityID;

        /// <summary>
        /// ID of the chosen item: ComponentRegistrationId for elements, Id for accounts and other
        /// entities.
        /// </summary>
        public string EnityID
        {
            get
            {
                return this.entityID;
            }
            set
            {
                this.entityID = value;
            }
        }

        private string sessionID;

        private EventHandler okClickHandler;

        private EventHandler cancelClickHandler;

        /// <summary>
        /// The accessors update the handler field without a lock: each pass combines the new
        /// handler with the value read, and CompareExchange stores the result only if the field
        /// still holds that value; otherwise the loop retries with the newer value. This keeps
        /// concurrent subscriptions from overwriting one another.
        /// </summary>
        public event EventHandler OKClick
        {
            add
            {
                EventHandler handler = this.okClickHandler;
                EventHandler original;
                do
                {
                    original = handler;
                    EventHandler combined = (EventHandler)Delegate.Combine(original, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.okClickHandler, combined, original);
                }
                while (handler != original);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that is not
            // subscribed leaves the list unchanged.
            remove
            {
                EventHandler handler = this.okClickHandler;
                EventHandler original;
                do
                {
                    original = handler;
                    EventHandler remaining = (EventHandler)Delegate.Remove(original, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.okClickHandler, remaining, original);
                }
                while (handler != original);
            }
        }

        /// <summary>
        /// Uses the same compare-and-retry pattern as OKClick, on cancelClickHandler.
        /// </summary>
        public event EventHandler CancelClick
        {
            add
            {
                EventHandler handler = this.cancelClickHandler;
                EventHandler original;
                do
                {
                    original = handler;
                    EventHandler combined = (EventHandler)Delegate.Combine(original, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.cancelClickHandler, combined, original);
                }
                while (handler != original);
            }
            remove
            {
                EventHandler handler = this.cancelClickHandler;
                EventHandler original;
                do
                {
                    original = handler;
                    EventHandler remaining = (EventHandler)Delegate.Remove(original, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.cancelClickHandler, remaining, original);
                }
                while (handler != original);
            }
        }

        private DecisionsFramework.ServiceLayer.Services.Folder.Folder currentFolder = null;
        /// <summary>
        /// Fetches the navigation service's current folder once and caches it, so later calls
        /// return the cached folder even if navigation moves on. While no current folder ID exists
        /// it returns null and tries the fetch again on the next call.
        /// </summary>
        public DecisionsFramework.ServiceLayer.Services.Folder.Folder CurrentFolder
        {
            get
            {
                var folderId = LocalServicesHelper.NavigationService.CurrentFolderId;
                if (currentFolder == null && !String.IsNullOrEmpty(folderId))
                {

                    var ctx = string.IsNullOrEmpty(this.sessionID) ? SilverServices.Context : new SessionUserContext { SessionValue = this.sessionID };
                    currentFolder = SilverServices.FolderService.GetByID(ctx, folderId);
                }
                return currentFolder;
            }
        }

        /// <summary>
        /// Shared by the search and folder-listing paths; it touches the list control, so callers
        /// on background threads reach it through SilverDispatcher.Send.
        /// </summary>
        protected void BindToList(System.Collections.IEnumerable values, string displayMemberPath)
        {
            lstEnities.ItemsSource = values;
            lstEnities.DisplayMemberPath = displayMemberPath;
        }

        /// <summary>
        /// An empty search with a folder selected lists that folder instead of searching, and only
        /// that path shows the count line. Any other case, including an empty search with no folder
        /// selected, runs a text search, filtered by tags when tag search is on.
        /// </summary>
        private void OnSearch(object sender, SilverSearchBox.SearchEventArgs e)
        {
            string[] currentTags = null;
            if (useTagsToSearch)
            {
                currentTags = tagsView.GetCurrentTags();
            }

            DisplayTextCount.Visibility = System.Windows.Visibility.Collapsed;
            if (String.IsNullOrEmpty(e.SearchText) && this.pickerTree.SelectedFolder != null)
            {
                DisplayTextCount.Visibility = System.Windows.Visibility.Visible;
                // Assigning an empty string clears the list, since the string is an enumerable
                // holding no characters.
                lstEnities.ItemsSource = "";

                DecisionsFramework.SL.SilverDispatcher.StartSafeThread<string>(ListEntities, pickerTree.SelectedFolder.FolderID);
            }
            else {
                lstEnities.ItemsSource = "";
                DecisionsFramework.SL.SilverDispatcher.StartSafeThread<string, string[]>(SearchEntities, e.SearchText, currentTags);
            }
            
        }

        /// <summary>
        /// Start time of the most recent SearchEntities call, used to drop results of searches that
        /// were overtaken.
        /// </summary>
        DateTime lastStartCallTime;

        /// <summary>
        /// Runs on a background thread and picks one of three searches: configuration elements when
        /// element types exist, accounts under rootFolderID (at most 200, optionally within the
        /// chosen group) when SearchAccounts holds, otherwise entities of typesInfo. Accounts
        /// display by Name, the others by EntityName.
        /// </summary>
        protected virtual void SearchEntities(string searchString, String[] tags)
        {
            var ctx = SilverServices.Context;
            if (!String.IsNullOrEmpty(this.sessionID))
            {
                ctx = new DecisionsFramework.ServiceLayer.Utilities.SessionUserContext { SessionValue = this.sessionID };
            }

            var thisCallTime = DateTime.Now;
            // Recorded before the slow service call. If another search starts meanwhile it
            // overwrites this field, and the check at the end then skips binding the older
            // results; typing "ab" then "abc" quickly binds only the "abc" results, whichever
            // returns first.
            this.lastStartCallTime = thisCallTime;
            var primaryProperty = "EntityName";
            if (elementtypeInfo != null && elementtypeInfo.Length > 0)
            {
                var configSearch = SilverServices.CommonActionService.SearchConfigurations(ctx, searchString ?? string.Empty, elementtypeInfo);
                if (configSearch != null)
                {
                    this.searchEntities = configSearch.OrderBy(s => s.EntityName).ToArray();
                }
            }
            else if (this.SearchAccounts)
            {
                primaryProperty = "Name";
                var configSearch = SilverServices.AccountService.SearchAccountsInFolderAndSubFolders(ctx, searchString, rootFolderID, groupToSearchIn != null && !String.IsNullOrEmpty(groupToSearchIn.GroupId) ? groupToSearchIn.GroupId: null, 200);
                if (configSearch != null)
                {
                    this.searchEntities = configSearch.AccountIdentifiers.OrderBy(a => a.Name).ToArray();

                }
            }
            else
            {
                // With no root folder ID stored, showRootFolderNode is set and stays set for later
                // calls, and folderId is then passed as null rather than rootFolderID.
                if (String.IsNullOrEmpty(rootFolderID))
                {
                    showRootFolderNode = true;
                }
                var folderId = showRootFolderNode ? null: rootFolderID;
                DecisionsFramework.Data.ORMapper.EntityHeaderData[] result = SilverServices.CommonActionService.SearchEntities(ctx, searchString ?? string.Empty, typesInfo, true, false,
                    null, null, false, false, null, null, tags, folderId, DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.FolderSearchType.HierarchicalAsNestedTypes);
                if (result != null)
                {
                    // Results with the same name are labelled with their folder names before
                    // sorting.
                    var transformedResult = GetEHDWithFolderNameIfDuplicate(result);
                    this.searchEntities = transformedResult.OrderBy(r => r.EntityName).ToArray();
                }
            }

            if(this.lastStartCallTime == thisCallTime)
                SilverDispatcher.Send(BindToList, this.searchEntities, primaryProperty);
        }

        /// <summary>
        /// Groups results by EntityName and, for a name shared by several results, appends each
        /// one's folder name in brackets: two "Invoice" results in folders "Sales" and "Archive"
        /// become "Invoice [Sales]" and "Invoice [Archive]". Unique names pass through unchanged.
        /// The EntityHeaderData objects are changed in place, and each duplicate costs one folder
        /// lookup.
        /// </summary>
        private List<EntityHeaderData> GetEHDWithFolderNameIfDuplicate(EntityHeaderData[] result)
        {
            var groupedResults = result.GroupBy(g => g.EntityName);
            var finalResults = new List<EntityHeaderData>();
            foreach (var resultGroup in groupedResults)
            {
                if (resultGroup.Count() > 1)
                {
                    foreach (var eHD in resultGroup)
                    {
                        // A duplicate with a blank FolderID keeps its plain name but is still
                        // included.
                        if(!string.IsNullOrWhiteSpace(eHD.FolderID)){
                            var entityFolder =
                                SilverServices.FolderService.GetByID(string.IsNullOrEmpty(this.sessionID) ? SilverServices.Context : new SessionUserContext { SessionValue = this.sessionID }, eHD.FolderID);
                            eHD.EntityName = string.Format("{0} [{1}]", eHD.EntityName, entityFolder.EntityName);
                        }
                        finalResults.Add(eHD);
                    }
                }
                else
                {
                    finalResults.Add(resultGroup.FirstOrDefault());
                }
            }
            return finalResults;
        }

        /// <summary>
        /// Rebinds the last search results with EntityName as the display path, whatever branch
        /// produced them.
        /// </summary>
        public void Bind()
        {
            this.BindToList(this.searchEntities, "EntityName");
        }

        /// <summary>
        /// Copies ID and name from the selected item into SelectedName, EnityID and EnityName.
        /// Elements and accounts are matched first; anything else is treated as EntityHeaderData
        /// from a search or as an EntityIdentifier from a folder listing. A cleared selection keeps
        /// the previous values.
        /// </summary>
        void lstEnities_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lstEnities.SelectedItem != null)
            {
                var selectedItem = this.lstEnities.SelectedItem;
                if (selectedItem is ElementRegistration)
                {
                    this.SelectedName.Text = ((ElementRegistration) selectedItem).EntityName;
                    this.EnityID = ((ElementRegistration) selectedItem).ComponentRegistrationId;
                    this.EnityName = ((ElementRegistration) selectedItem).EntityName;
                }
                else if (selectedItem is AccountIdentifier)
                {
                    this.SelectedName.Text = ((AccountIdentifier)selectedItem).Name;
                    this.EnityID = ((AccountIdentifier)selectedItem).Id;
                    this.EnityName = ((AccountIdentifier)selectedItem).Name;
                }
                else
                {
                    this.SelectedName.Text = selectedItem is EntityHeaderData
                        ? ((EntityHeaderData) selectedItem).EntityName : 
                        ((DecisionsFramework.ServiceLayer.Services.Folder.EntityIdentifier)(selectedItem)).Name;
                    this.EnityID =  selectedItem is EntityHeaderData
                        ? ((EntityHeaderData)selectedItem).Id:
                        ((DecisionsFramework.ServiceLayer.Services.Folder.EntityIdentifier)(selectedItem)).Id;
                    this.EnityName = selectedItem is EntityHeaderData
                        ? ((EntityHeaderData)selectedItem).EntityName : 
                        ((DecisionsFramework.ServiceLayer.Services.Folder.EntityIdentifier)(selectedItem)).Name;
                }
            }
        }

        /// <summary>
        /// Clears the list and loads the newly selected folder on a background thread.
        /// </summary>
        void entityPickerTree_SelectionChanged(object sender, EventArgs e)
        {
            DisplayTextCount.Visibility = System.Windows.Visibility.Visible;
            lstEnities.ItemsSource = "";
            SilverDispatcher.StartThread<string>(ListEntities, pickerTree.SelectedFolder.FolderID);

        }

        /// <summary>
        /// Runs on a background thread. Favorites, Recent and a null folder ID load nothing and
        /// leave the list cleared. Placeholder IDs from the tree are replaced with real folder IDs
        /// before the service call, and each branch asks for at most 200 results.
        /// </summary>
        protected virtual void ListEntities(String selectedFolderID)
        {
            
            var ctx = SilverServices.Context;
            if (!String.IsNullOrEmpty(this.sessionID))
            {
                ctx = new DecisionsFramework.ServiceLayer.Utilities.SessionUserContext { SessionValue = this.sessionID };
            }

            if (selectedFolderID != "Favorites" && selectedFolderID != "Recent" && selectedFolderID != null)
            {
                // If CurrentFolder is null, or the current folder has no parent ID, the
                // placeholder string itself is passed on unchanged.
                if (selectedFolderID == "[Current Folder]" && this.CurrentFolder != null)
                    selectedFolderID = this.CurrentFolder.FolderID;
                else if (selectedFolderID == "[Parent Folder]" && this.CurrentFolder != null && !String.IsNullOrEmpty(this.CurrentFolder.EntityFolderID))
                    selectedFolderID = this.CurrentFolder.EntityFolderID;
                else if (selectedFolderID == "[Root Folder]")
                    selectedFolderID = null;

                if (elementtypeInfo != null && elementtypeInfo.Length > 0)
                    this.entities = SilverServices.CommonActionService.GetElementRegistrationEntitiesForFolder(ctx, selectedFolderID, typesInfo, elementtypeInfo, 200);
                else if (this.SearchAccounts)
                {
                    // Account results are converted to EntityIdentifiers so BindEntities can treat
                    // every branch the same; a null result yields an empty list.
                    var accountSearchResults = SilverServices.AccountService.SearchAccounts(ctx, null, selectedFolderID, groupToSearchIn != null && !String.IsNullOrEmpty(groupToSearchIn.GroupId) ? groupToSearchIn.GroupId : null, 200);
                    this.entities = new EntitySearchReturn();
                    this.entities.EntityIdentifiers = new EntityIdentifier[0];
                    if (accountSearchResults != null)
                    {
                        if (accountSearchResults.AccountIdentifiers != null)
                        {
                            this.entities.EntityIdentifiers =
                                accountSearchResults.AccountIdentifiers.Select(
                                    a => new EntityIdentifier() {Id = a.Id, Name = a.Name}).ToArray();
                        }
                        this.entities.TotalCountAvailable = accountSearchResults.TotalCountAvailable;
                    }
                }
                else
                    this.entities = SilverServices.CommonActionService.GetEntitiesForFolder(ctx, selectedFolderID, typesInfo, 200);

                SilverDispatcher.Send(BindEntities);
            }
        }

        /// <summary>
        /// Runs on the UI thread via Send; sorts by Name and shows how many items were bound out of
        /// the total the service reports.
        /// </summary>
        private void BindEntities()
        {
            this.BindToList(this.entities.EntityIdentifiers.OrderBy(entity => entity.Name), "Name");
            this.DisplayCountText(this.entities.TotalCountAvailable.ToString());
        }

        protected void DisplayCountText(String totalCount)
        {
            // For example, 200 items bound from a folder holding 1350 shows "Total Count 200 Out
            // Of 1350".
            this.DisplayTextCount.Text = "Total Count " + this.lstEnities.Items.Count + " Out Of " + totalCount;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.InvokeCancelClick(null);
        }


        /// <summary>
        /// Copies the handler field to a local before the null check, so a concurrent unsubscribe
        /// cannot clear it between the check and the call. Button clicks pass null EventArgs.
        /// </summary>
        public void InvokeOKClick(EventArgs e)
        {
            EventHandler handler = this.okClickHandler;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void InvokeCancelClick(EventArgs e)
        {
            EventHandler handler = this.cancelClickHandler;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.InvokeOKClick(null);
        }

        #region Search Accounts

        /// <summary>
        /// True only when exactly one type is configured and its name is the full name of Account;
        /// this switches searching, listing and the group filter to the account services.
        /// </summary>
        public bool SearchAccounts
        {
            get { return this.typesInfo != null && this.typesInfo.Length == 1 &&  typesInfo[0].EntityTypeName == typeof(DecisionsFramework.ServiceLayer.Services.Accounts.Account).FullName; }
        }

        /// <summary>
        /// Static, so the chosen group is shared by every picker instance and carries over from one
        /// to the next.
        /// </summary>
        private static DecisionsFramework.ServiceLayer.Services.Accounts.Group groupToSearchIn;

        public DecisionsFramework.ServiceLayer.Services.Accounts.Group GroupToSearchIn
        {
            get { return groupToSearchIn; }
            set
            {
                groupToSearchIn = value;
                OnPropertyChanged("GroupToSearchIn");
            }
        }

        /// <summary>
        /// Loads all groups on a background thread and adds an empty Group as an extra entry, then
        /// sorts by EntityName and shows and fills the combo box on the UI thread. The searches
        /// pass a null group ID when the chosen group's GroupId is empty.
        /// </summary>
        private void InitSearchInGroup()
        {
            DecisionsFramework.SL.SilverDispatcher.StartThread(() =>
            {
                var ctx = SilverServices.Context;
                if (!String.IsNullOrEmpty(this.sessionID))
                {
                    ctx = new DecisionsFramework.ServiceLayer.Utilities.SessionUserContext { SessionValue = this.sessionID };
                }
                var groups = new List<DecisionsFramework.ServiceLayer.Services.Accounts.Group>(SilverServices.GroupService.GetAll(ctx));
                groups.Add(new Group());
                groups = groups.OrderBy(a => a.EntityName).ToList();
                SilverDispatcher.Send(() =>
                {
                    this.cbSearchInGroup.Visibility = System.Windows.Visibility.Visible;
                    this.cbSearchInGroup.ItemsSource = groups;
                });
            });
        }

        private void CbSearchInGroup_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only InitSearchInGroup makes the combo box visible, so selection changes are ignored
            // until the groups are loaded. The search then reruns with the box's current text and
            // no tags.
            if (this.cbSearchInGroup.Visibility == Visibility.Visible)
            {
                this.lstEnities.ItemsSource = "";
                DecisionsFramework.SL.SilverDispatcher.StartSafeThread<string, string[]>(SearchEntities, searchBox.Text, null);
            }
        }

        #endregion

        #region WindowContent

        /// <summary>
        /// Each window option returns null and leaves that option unset.
        /// </summary>
        public bool? CanMaximize
        {
            get { return null; }
        }

        public bool? CanResize
        {
            get { return null; }
        }

        public bool? CanMove
        {
            get { return null; }
        }

        public bool? CanClose
        {
            get { return null; }
        }

        public bool? AutoFocusContent
        {
            get { return null; }
        }

        public string WindowTitle
        {
            get { return windowTitle; }
        }

        /// <summary>
        /// Fixed at 500 by 500.
        /// </summary>
        public Size? DefaultWindowSize
        {
            get { return new Size(500, 500); }
        }
        #endregion

        #region Keyboard Behaviour

        /// <summary>
        /// Tab moves focus to the result list through the dispatcher, and selects the first item
        /// when the list has items but none is selected.
        /// </summary>
        protected void searchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                DecisionsFramework.SL.SilverDispatcher.StartThread(() =>
                {
                     SilverDispatcher.Send(() =>
                    {
                        this.lstEnities.Focus();

                        if (this.lstEnities.Items.Count > 0 && this.lstEnities.SelectedIndex == -1)
                        {
                            this.lstEnities.SelectedIndex = 0;
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Shift+Tab in the list sends focus back to the search box; Keyboard.Modifiers is read at
        /// the moment of the key press.
        /// </summary>
        protected void lstEnities_KeyDown(object sender, KeyEventArgs e)
        {
            var shiftDown = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            if (e.Key == Key.Tab && shiftDown)
            {
                DecisionsFramework.SL.SilverDispatcher.StartThread(() =>
                {
                    SilverDispatcher.Send(() =>
                    {
                        this.searchBox.Focus();
                    });
                });
            }
        }

        #endregion


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised by the GroupToSearchIn setter; the handler is copied first so an unsubscribe
        /// between the check and the call cannot leave it null.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
