/*
 * A picker dialog for choosing several entities at once: the left list holds candidates, and the
 * right list holds the chosen ones. Candidates come from browsing a folder tree or from a text
 * search, and the move buttons copy them across. Folder selection runs ListEntities and searches
 * run SearchEntities, both on background threads. Each then uses SilverDispatcher.Send to bind its
 * result on the UI thread. There are three back ends: element types (when given), accounts
 * filtered by group (when the only type is Account), or ordinary entity types. The host reads
 * MultipleEntityData after OKClick or CancelClick fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System.Collections;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI;
using System.Windows.Input;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using Group = DecisionsFramework.ServiceLayer.Services.Accounts.Group;
using System.ComponentModel;

namespace Welnotec.Editors.Controls
{
    public partial class MultipleEntityPickerContent : UserControl, ISilverWindowContent, INotifyPropertyChanged
    {
        /// <summary>
        /// Search root for account and entity searches. Only the session-based constructor assigns
        /// it.
        /// </summary>
        protected string rootFolderID;
        /// <summary>
        /// Entity types that are listed and searched. They also decide SearchAccounts, so they must
        /// be set before SearchAccounts is read.
        /// </summary>
        protected EntityTypeInfo[] typesInfo;

        /// <summary>
        /// Wraps each type name in an EntityTypeInfo and chains with a null session ID, so service
        /// calls use SilverServices.Context.
        /// </summary>
        public MultipleEntityPickerContent(string[] typesNames, string rootFolderID, string title, bool showCurrentFolderNode = false, bool showParentFolderNode = false, bool showRootFolderNode = false)
            : this( typesNames.Select(t => new EntityTypeInfo() { EntityTypeName = t }).ToArray(), rootFolderID, null, title, showCurrentFolderNode, showParentFolderNode, showRootFolderNode)
        {
        }

        /// <summary>
        /// Chains to the session-based constructor with a null session ID.
        /// </summary>
        public MultipleEntityPickerContent(EntityTypeInfo[] types, string RootFolderID, string title, bool showCurrentFolderNode = false, bool showParentFolderNode = false, bool showRootFolderNode = false)
            : this( types, RootFolderID, null, title, showCurrentFolderNode, showParentFolderNode, showRootFolderNode)
        {
        }
        bool useTagsToSearch = false;
        /// <summary>
        /// Runs the element-type constructor first, then records the tag-search flag.
        /// </summary>
        public MultipleEntityPickerContent(EntityTypeInfo[] types, ElementType[] elementTypes, string rootFolderID, string title, bool showTagsSearch, bool showCurrentFolderNode = false, bool showParentFolderNode = false, bool showRootFolderNode = false)
            : this(types,elementTypes,rootFolderID, title, showCurrentFolderNode, showParentFolderNode, showRootFolderNode)
        {
            if (showTagsSearch)
            {
                useTagsToSearch = true;
            }
        }

        /// <summary>
        /// When non-empty, this takes precedence over the account and entity-type paths in both
        /// SearchEntities and ListEntities.
        /// </summary>
        protected ElementType[] elementtypeInfo;

        /// <summary>
        /// These flags ask the tree for pseudo-nodes whose IDs ListEntities maps to real folders.
        /// SearchEntities may also switch showRootFolderNode on.
        /// </summary>
        bool showCurrentFolderNode = false;
        bool showParentFolderNode = false;
        bool showRootFolderNode = false;

        public MultipleEntityPickerContent(EntityTypeInfo[] types, ElementType[] elementTypes, string rootFolderID, string title, bool showCurrentFolderNode = false, bool showParentFolderNode = false, bool showRootFolderNode = false)
        {
            MinWidth = 700;
            // Named controls such as pickerTree and searchBox exist only after
            // InitializeComponent, so every later step depends on it.
            InitializeComponent();
            this.showCurrentFolderNode = showCurrentFolderNode;
            this.showParentFolderNode = showParentFolderNode;
            this.showRootFolderNode = showRootFolderNode;
            // Bindings in the markup, such as the group combo box, resolve against this instance's
            // properties.
            DataContext = this;
            attachEvents();
            typesInfo = types;
            elementtypeInfo = elementTypes;
            Title = !string.IsNullOrEmpty(title) ? title : "Select Entity";
            lstmultipleEnities.DisplayMemberPath = "Name";
            pickerTree.SelectionChanged += entityPickerTree_SelectionChanged;
            // Only this branch passes rootFolderID to the tree. That name is the parameter here,
            // and the field stays unset because the element-type search never reads it.
            if (elementTypes != null && elementTypes.Length > 0)
            {
                pickerTree.DisplayFolders(rootFolderID, elementTypes, showCurrentFolderNode, showParentFolderNode, showRootFolderNode);
            }
            else
            {
                pickerTree.DisplayFolders(null, showCurrentFolderNode, showParentFolderNode, showRootFolderNode);
            }
            this.windowTitle = Title;
            searchBox.Search += OnSearch;
            OKButton.Click += OKButton_Click;
            CancelButton.Click += CancelButton_Click;
            // The focus call is queued from another thread back onto the UI thread, so it runs
            // after construction rather than during it.
            SilverDispatcher.StartThread(() => SilverDispatcher.Send(() => searchBox.Focus()));
            // This is checked after typesInfo is set, because SearchAccounts is derived from it.
            if (SearchAccounts)
            {
                InitSearchInGroup();
            }
        }

        /// <summary>
        /// When non-empty, every service call in this class builds a SessionUserContext from this
        /// value instead of using SilverServices.Context.
        /// </summary>
        string sessionID;
        public MultipleEntityPickerContent(EntityTypeInfo[] types, string RootFolderID, string sessionID, string title, bool showTagsSearch, bool showCurrentFolderNode = false, bool showParentFolderNode = false, bool showRootFolderNode = false)
            : this(types, RootFolderID, sessionID, title, showCurrentFolderNode, showParentFolderNode, showRootFolderNode)
        {
            if (showTagsSearch)
            {
                useTagsToSearch = true;
            }
        }

        public MultipleEntityPickerContent(EntityTypeInfo[] types, string RootFolderID,string sessionID, string title, bool showCurrentFolderNode = false, bool showParentFolderNode = false, bool showRootFolderNode = false)
        {            
            MinWidth = 700;
            // Stored before the tree is configured, because the tree receives the same session at
            // 111 before DisplayFolders loads any folders.
            this.sessionID = sessionID;
            InitializeComponent();
            this.showCurrentFolderNode = showCurrentFolderNode;
            this.showParentFolderNode = showParentFolderNode;
            this.showRootFolderNode = showRootFolderNode;
            lstmultipleEnities.DisplayMemberPath = "Name";
            DataContext = this;
            attachEvents();
            typesInfo = types;
            Title = !string.IsNullOrEmpty(title) ? title : "Select Entity";
            rootFolderID = RootFolderID;
            pickerTree.SelectionChanged += entityPickerTree_SelectionChanged;
            pickerTree.SessionID = sessionID;
            pickerTree.DisplayFolders(rootFolderID,false, showCurrentFolderNode, showParentFolderNode, showRootFolderNode);
            this.windowTitle = Title;
            searchBox.Search += OnSearch;
            OKButton.Click += OKButton_Click;
            CancelButton.Click += CancelButton_Click;
            SilverDispatcher.StartThread(() => SilverDispatcher.Send(() => searchBox.Focus()));
            if (SearchAccounts)
            {
                InitSearchInGroup();
            }
        }

        /// <summary>
        /// Wires Tab and Shift+Tab so keyboard focus can move between the search box and the
        /// results list.
        /// </summary>
        private void attachEvents() {
            searchBox.KeyDown += searchBox_KeyDown;
            lstEnities.KeyDown += lstEnities_KeyDown;           
        }
        private string lTitle;
        public string Title { get => lTitle;
            set => lTitle = value;
        }
        /// <summary>
        /// The getter snapshots the current right-list items that are EntityIdentifier instances.
        /// The setter only writes the cached field, and the next get replaces it, so assigning does
        /// not change the visible list.
        /// </summary>
        public EntityIdentifier[] MultipleEntityData
        {
            get
            {

                multipleEntities = lstmultipleEnities.Items.OfType<EntityIdentifier>().ToArray();
                return multipleEntities;
            }
            set { multipleEntities = value; }
        }
        /// <summary>
        /// Preloads the right list, skipping null entries and any Id already present. For example,
        /// [A(Id 1), null, B(Id 1)] adds only A.
        /// </summary>
        public void InitalizeControl(EntityIdentifier[] selectedData)
        {
            if (selectedData != null)
            {
                foreach (var data in selectedData)
                {
                    if (data != null)
                    {
                        bool isAlreadyAdded = lstmultipleEnities.Items.OfType<EntityIdentifier>().Any(s => s.Id == data.Id);
                        if (!(isAlreadyAdded)) lstmultipleEnities.Items.Add(data);
                    }
                }
            }

        }

        /// <summary>
        /// OKClick and CancelClick are raised with null EventArgs and this control as sender.
        /// </summary>
        public event EventHandler OKClick;

        public event EventHandler CancelClick;

        /// <summary>
        /// Fetched lazily on first use from the navigation service's current folder ID, using the
        /// session context when one is set. Once fetched, it stays cached and is not reloaded. It
        /// is null while no current folder ID exists.
        /// </summary>
        public Folder CurrentFolder
        {
            get
            {
                var folderId = LocalServicesHelper.NavigationService.CurrentFolderId;
                if (currentFolder == null && !string.IsNullOrEmpty(folderId))
                {
                    AbstractUserContext currentContext = string.IsNullOrEmpty(sessionID)? SilverServices.Context: new SessionUserContext() { SessionValue = sessionID };
                    currentFolder = SilverServices.FolderService.GetByID(currentContext, folderId);
                }
                return currentFolder;
            }
        }

        /// <summary>
        /// Callers reach this through SilverDispatcher.Send, so it runs on the UI thread.
        /// </summary>
        protected void BindToList(IEnumerable values, string displayMemberPath)
        {
            lstEnities.ItemsSource = values;
            lstEnities.DisplayMemberPath = displayMemberPath;
        }

        /// <summary>
        /// Empty search text with a folder selected relists that folder and shows the count. Any
        /// other input, including empty text with no folder selected, runs a search with tags
        /// passed as null.
        /// </summary>
        private void OnSearch(object sender, SilverSearchBox.SearchEventArgs e)
        {
            string[] tags = null;
           
            DisplayTextCount.Visibility = Visibility.Collapsed;
            if (string.IsNullOrEmpty(e.SearchText) && pickerTree.SelectedFolder != null)
            {
                DisplayTextCount.Visibility = Visibility.Visible;
                lstEnities.ItemsSource = "";
                SilverDispatcher.StartSafeThread<string >(ListEntities, pickerTree.SelectedFolder.FolderID);
            }
            else
            {
                lstEnities.ItemsSource = "";
                SilverDispatcher.StartSafeThread<string,string[]>(SearchEntities, e.SearchText, tags);
            }
        }

        /// <summary>
        /// These fields are written on background threads and read when the results are bound on
        /// the UI thread.
        /// </summary>
        protected object[] searchEntities;
        protected EntitySearchReturn entities;

        /// <summary>
        /// Runs off the UI thread. Exactly one back end fills searchEntities, and the result is
        /// bound only if no newer search has started since this one.
        /// </summary>
        protected virtual void SearchEntities(string searchString, string[] tags)
        { 
            AbstractUserContext currentContext = SilverServices.Context;
            if (!string.IsNullOrEmpty(sessionID))
            {
                currentContext = new SessionUserContext() { SessionValue = sessionID };
            }

             
            // This timestamp marks the call. Suppose a search for "a" starts at t1 and one for
            // "ab" at t2. When "a" finishes, lastStartCallTime holds t2, not t1, so its results
            // are not bound over the newer ones.
            DateTime searchStartTime = DateTime.Now;
            this.lastStartCallTime = searchStartTime;
            // Element and entity results show their EntityName, while account results show Name.
            string searchBindName = "EntityName";

            if (elementtypeInfo != null && elementtypeInfo.Length > 0)
            {
                // A null search string is sent as empty text.
                searchEntities = SilverServices.CommonActionService.SearchConfigurations(currentContext, searchString ?? string.Empty, elementtypeInfo);
                

            }
            else if (SearchAccounts)
            {
                searchBindName = "Name";
                // Until the group list has loaded and a group is selected, this branch returns no
                // account results.
                var returnObject = GroupToSearchIn == null ? null : SilverServices.AccountService.SearchAccounts(currentContext, searchString, rootFolderID, GroupToSearchIn.GroupId, 200);
                if (returnObject != null)
                    searchEntities = returnObject.AccountIdentifiers;
            }
            else
            {
                // With no root folder, the search covers the whole tree. This also sets the field,
                // so the choice persists for later searches by this instance.
                if (string.IsNullOrEmpty(rootFolderID))
                    showRootFolderNode = true;

                // For example, with rootFolderID "X" and no root node, the search starts at X.
                // With the root node shown, useRoot is null and the search starts from the top.
                string useRoot = showRootFolderNode ? null : rootFolderID;
                 
                // FolderSearchType.Down limits results to useRoot and the folders beneath it.
                searchEntities = SilverServices.CommonActionService.SearchEntities(currentContext, searchString ?? string.Empty, typesInfo, true, false, null, null, false, false, null, null, tags, useRoot, FolderSearchType.Down);
            }


            if (lastStartCallTime == searchStartTime)
                SilverDispatcher.Send(BindToList, searchEntities, searchBindName);
        }

        /// <summary>
        /// Holds the start time of the latest SearchEntities call. Only that call may bind its
        /// results.
        /// </summary>
        private DateTime lastStartCallTime;

        /// <summary>
        /// Rebinds the last search results using EntityName as the display path.
        /// </summary>
        public void Bind() { BindToList(searchEntities, "EntityName"); }

        /// <summary>
        /// Each tree selection clears the results and lists the new folder's contents on a
        /// background thread.
        /// </summary>
        private void entityPickerTree_SelectionChanged(object sender, EventArgs e)
        {
            DisplayTextCount.Visibility = Visibility.Visible;
            lstEnities.ItemsSource = "";
            SilverDispatcher.StartThread<string>(ListEntities, pickerTree.SelectedFolder.FolderID);
        }
        /// <summary>
        /// "Favorites", "Recent" and null list nothing, so the list cleared by the caller stays
        /// empty. The pseudo-node IDs are mapped first: the current folder, its parent (when
        /// known), or null for the root.
        /// </summary>
        protected virtual void ListEntities(string selectedFolderID)
        {
            AbstractUserContext currentContext = SilverServices.Context;
            if (!string.IsNullOrEmpty(sessionID))
            {
                currentContext = new SessionUserContext() { SessionValue = sessionID };
            }
            if (selectedFolderID != "Favorites" && selectedFolderID != "Recent" && selectedFolderID != null)
            {
                if (selectedFolderID == "[Current Folder]" && CurrentFolder != null)
                    selectedFolderID = CurrentFolder.FolderID;
                else if (selectedFolderID == "[Parent Folder]" && CurrentFolder != null && !string.IsNullOrEmpty(CurrentFolder.EntityFolderID))
                    selectedFolderID = CurrentFolder.EntityFolderID;
                else if (selectedFolderID == "[Root Folder]")
                    selectedFolderID = null;

                // Element-type listing also requests at most 200 entities for the folder.
                if (elementtypeInfo != null && elementtypeInfo.Length > 0)
                    entities = SilverServices.CommonActionService.GetElementRegistrationEntitiesForFolder(currentContext, selectedFolderID, typesInfo, elementtypeInfo, 200);
                else if (SearchAccounts)
                {
                    // Like the search path, this lists nothing until GroupToSearchIn is set; account listing
                    // is capped at 200 results, while TotalCountAvailable reports the full count.
                    var returnObject = GroupToSearchIn == null ? null : SilverServices.AccountService.SearchAccounts(currentContext, null, selectedFolderID, GroupToSearchIn.GroupId, 200);
                    entities = new EntitySearchReturn();
                    if (returnObject != null)
                    {
                        if (returnObject.AccountIdentifiers != null)
                            entities.EntityIdentifiers = returnObject.AccountIdentifiers.Select(a => new EntityIdentifier() { Id = a.Id, Name = a.Name }).ToArray();

                        entities.TotalCountAvailable = returnObject.TotalCountAvailable;
                    }
                }
                else
                    entities = SilverServices.CommonActionService.GetEntitiesForFolder(currentContext, selectedFolderID, typesInfo, 200);
                // Binding happens on the UI thread once the entities field holds the new result.
                SilverDispatcher.Send(BindEntities);
            }
        }
        /// <summary>
        /// Cache that the MultipleEntityData getter refreshes from the right list.
        /// </summary>
        EntityIdentifier[] multipleEntities;
        private void BindEntities() 
        {
            // Entities are sorted by name before binding. A missing result or identifiers list
            // binds an empty list.
            BindToList(entities?.EntityIdentifiers?.OrderBy(entity => entity.Name), "Name");
            // When entities is null, the total passed in is null, so the text ends after "Out Of".
            DisplayCountText(entities?.TotalCountAvailable.ToString());
        }

        protected void DisplayCountText(string totalCount)
        {
            // The count is read after binding, so it reflects the items actually shown. For
            // example, 200 bound of 1543 available reads "Total Count 200 Out Of 1543".
            DisplayTextCount.Text = "Total Count " + lstEnities.Items.Count + " Out Of " + totalCount;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            InvokeCancelClick(null);
        }
        /// <summary>
        /// Copying the delegate to a local first means a handler removed between the check and the
        /// call cannot cause a null invocation.
        /// </summary>
        public void InvokeOKClick(EventArgs e)
        {
            EventHandler handler = OKClick;
            if (handler != null) handler(this, e);
        }
        public void InvokeCancelClick(EventArgs e)
        {
            EventHandler handler = CancelClick;
            if (handler != null) handler(this, e);
        }
       
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            InvokeOKClick(null);
        }
        private Folder currentFolder = null;

        /// <summary>
        /// True only for exactly one type whose name is Account's full type name. For example,
        /// [Account] gives true, while [Account, Group] or [Group] gives false.
        /// </summary>
        public bool SearchAccounts
        {
            get { return typesInfo != null && typesInfo.Length == 1 && typesInfo[0].EntityTypeName == typeof(Account).FullName; }
        }


        /// <summary>
        /// This field is static, so the chosen group is shared by every instance and carries over
        /// to the next picker opened.
        /// </summary>
        private static Group groupToSearchIn;
        public Group GroupToSearchIn
        {
            get
            {
                return groupToSearchIn;
            }
            set
            {
                groupToSearchIn = value;
                // Raises change notification so bound controls, such as the group combo box,
                // reflect the new group.
                OnPropertyChanged("GroupToSearchIn");
            }
        }
        /// <summary>
        /// Loads every group off the UI thread, then fills and shows the combo box on the UI
        /// thread. It defaults to the group with ID "ALL USERS GROUP" only when no group has been
        /// chosen yet and that group exists.
        /// </summary>
        private void InitSearchInGroup()
        {
            SilverDispatcher.StartThread(() =>
            {
                AbstractUserContext currentContext = SilverServices.Context;
                if (!string.IsNullOrEmpty(sessionID))
                {
                    currentContext = new SessionUserContext() { SessionValue = sessionID };
                }
                Group[] allGroups = SilverServices.GroupService.GetAll(currentContext);
                Group allUsersGroup = allGroups.FirstOrDefault(g => g.GroupId == "ALL USERS GROUP");

                SilverDispatcher.Send(() =>
                    {
                        cbSearchInGroup.Visibility = Visibility.Visible;
                        cbSearchInGroup.ItemsSource = allGroups;
                        if (groupToSearchIn == null && allUsersGroup != null)
                            GroupToSearchIn = allUsersGroup;
                    });
            });
        }

        /// <summary>
        /// Changing the group hides the count and reruns the search with the current search-box
        /// text.
        /// </summary>
        private void CbSearchInGroup_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.DisplayTextCount.Visibility = Visibility.Collapsed;
            lstEnities.ItemsSource = "";
            SilverDispatcher.StartSafeThread<string,string[]>(SearchEntities, searchBox.Text, null);
        }

        public bool? CanMaximize { get { return null; } }
        public bool? CanResize { get { return null; } }
        public bool? CanMove { get { return null; } }
        public bool? CanClose { get { return null; } }
        public bool? AutoFocusContent { get { return null; } }
        string windowTitle;
        public string WindowTitle { get { return windowTitle; } }
        public Size? DefaultWindowSize { get { return new Size(500, 500); } }

        /// <summary>
        /// Tab from the search box moves focus to the results list and selects the first item when
        /// the list has items and none is selected. The change is queued, so it runs after the key
        /// event is handled.
        /// </summary>
        protected void searchBox_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Tab)
            {
                SilverDispatcher.StartThread(() =>
                    {
                        SilverDispatcher.Send(() =>
                             {


                                 lstEnities.Focus();
                                 if (lstEnities.Items.Count > 0 && lstEnities.SelectedIndex == -1)
                                     lstEnities.SelectedIndex = 0;
                             });

                    });



            }
        }
        /// <summary>
        /// Shift+Tab in the results list returns focus to the search box, queued the same way as
        /// the forward Tab.
        /// </summary>
        protected void lstEnities_KeyDown(object sender, KeyEventArgs e)
        {
            bool shiftDown;

            shiftDown = ((Keyboard.Modifiers & ModifierKeys.Shift) != 0);


            if ((e.Key == Key.Tab) && shiftDown)
            {
                SilverDispatcher.StartThread(() =>
                {
                    SilverDispatcher.Send(() =>
                    {
                        searchBox.Focus();
                    });
                });
            }


        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Converts the selected result with GetEntityData and adds it unless an entry with the
        /// same Id is already present. Result types GetEntityData does not handle give null and are
        /// ignored.
        /// </summary>
        private void btnMoveright_Click(object sender, RoutedEventArgs e)
        {

            if (lstEnities.SelectedItem != null)
            {
                var data = GetEntityData(lstEnities.SelectedItem);
                if (data != null)
                {
                    bool isAlreadyAdded = lstmultipleEnities.Items.OfType<EntityIdentifier>().Any(s => s.Id == data.Id);
                    if (!(isAlreadyAdded)) lstmultipleEnities.Items.Add(data);
                }

            }
        }
        /// <summary>
        /// Removes only the selected chosen entry. The candidate list is unaffected.
        /// </summary>
        private void btnMoverLeft_Click(object sender, RoutedEventArgs e)
        {

            if (lstmultipleEnities.SelectedItem != null)
            {
                lstmultipleEnities.Items.Remove(lstmultipleEnities.SelectedItem);
            }
        }

        /// <summary>
        /// Converts every candidate and appends those not yet present by Id. The check runs against
        /// the growing list, so duplicate Ids within the candidates are added once.
        /// </summary>
        private void btnMoveAllRight_Click(object sender, RoutedEventArgs e)
        {
            if (lstEnities.Items != null)
            {
                var allValues = lstEnities.Items.Select(s => GetEntityData(s));
                foreach (var data in allValues)
                {
                    if (data != null)
                    {
                        bool isAlreadyAdded = lstmultipleEnities.Items.OfType<EntityIdentifier>().Any(s => s.Id == data.Id);
                        if (!(isAlreadyAdded)) lstmultipleEnities.Items.Add(data);
                    }
                }
            }
        }

        /// <summary>
        /// Empties the chosen list. The candidates stay as they are.
        /// </summary>
        private void btnMoveAllLeft_Click(object sender, RoutedEventArgs e)
        {
            lstmultipleEnities.Items.Clear();
        }

        /// <summary>
        /// Normalizes the four result shapes into a new EntityIdentifier carrying Id and Name. For
        /// an ElementRegistration, the Id is its ComponentRegistrationId. Any other type returns
        /// null, and callers skip it.
        /// </summary>
        private EntityIdentifier GetEntityData(object obj)
        {
            if (obj is ElementRegistration)
            {
                var element = obj as ElementRegistration;
                return new EntityIdentifier() { Name = element.EntityName, Id = element.ComponentRegistrationId };
            }
            else if (obj is AccountIdentifier)
            {
                var accountIndetifier = obj as AccountIdentifier;
                return new EntityIdentifier() { Name = accountIndetifier.Name, Id = accountIndetifier.Id };
            }
            else if (obj is DecisionsFramework.Data.ORMapper.EntityHeaderData)
            {
                var dataIndetifier = obj as DecisionsFramework.Data.ORMapper.EntityHeaderData;
                return new EntityIdentifier() { Name = dataIndetifier.EntityName, Id = dataIndetifier.Id };
            }
            else if (obj is EntityIdentifier)
            {
                var dataIndetifier = obj as EntityIdentifier;
                return new EntityIdentifier() { Name = dataIndetifier.Name, Id = dataIndetifier.Id };
            }
            return null;
        }
    }
}
