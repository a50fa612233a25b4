/*
 * Shows the actions available on a folder as a column of buttons in a page part. In runtime or
 * preview, InitializePart subscribes to the inline commit bus and starts a background load. That
 * load picks one of three folder service calls from SearchType, SearchMore, SearchMultipleActions
 * and SearchText, and stores the result in the shared actions field. The completion callback
 * passes the result through SilverDispatcher.Send to SetupActions, which adds one button per
 * action or handles the empty case. AddActionButton labels each button using the searchOptionList
 * built during the load, and a click runs the action kept in the button's Tag against FolderId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using System.ComponentModel;
using NorbeTix.UI.Forms;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Core.FormDesignerModel;using DecisionsFramework.ServiceLayer.Actions;using DecisionsFramework.Utilities.Messaging;using NorbeTix.UI.LocalServices;using DecisionsFramework.Design.ConfigurationStorage.Attributes;using DecisionsFramework.Design.Properties;using NorbeTix.UI.Themes;using NorbeTix.UI.Actions;using DecisionsFramework;using NorbeTix.UI;
namespace Welnotec.Components.Page
{
    public partial class FolderActions : SilverPart
    {
        /// <summary>
        /// Defaults to Button, so AddActionButton applies the "Button" style unless this is
        /// changed; unlike the other settings, its setter raises no change notification.
        /// </summary>
        private Components.ButtonType selectedButtonType = Components.ButtonType.Button;

        /// <summary>
        /// Sent as the single search term when SearchType is NamedAction, or when it is AnyAction
        /// with SearchMore off; in the latter case an empty value makes InitializeAsync fall back
        /// to loading all folder actions.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Search Action Text", "Folder Action Settings")]
        [PropertyHiddenByValue("SearchMore",false)]
        public string SearchText 
        { 
            get { return searchText; }
            set 
            { 
                searchText = value;
                this.OnPropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// The OnPropertyChanged override clears SearchMore when a "SearchType" change arrives with
        /// NamedAction selected.
        /// </summary>
        [PropertyClassification(1, "Search Type", "Folder Action Settings")]
        [WritableValue]
        public ActionSearchType SearchType
        {
            get { return searchType; }
            set 
            { 
                searchType = value; 
                this.OnPropertyChanged("SearchType");
            }
        }

        [PropertyClassification(4, "Search Multiple Actions", "Folder Action Settings")]
        [PropertyHiddenByValue("SearchType", ActionSearchType.AnyAction)]
        [PropertyHiddenByValue("SearchMore", false, true)]
        [WritableValue]
        public SearchMultipleAction[] SearchMultipleActions
        {
            // Returns an empty array instead of null, so InitializeAsync can enumerate it without
            // a null check.
            get
            {
                if (searchMultipleActions != null)
                    return searchMultipleActions;

                return new SearchMultipleAction[0];
            }
            set 
            { 
                searchMultipleActions = value;
                this.OnPropertyChanged("SearchMultipleActions");
            }
        }        

        /// <summary>
        /// Checked by InitializeAsync and AddActionButton only together with AnyAction; the
        /// OnPropertyChanged override forces it back to false when NamedAction is chosen.
        /// </summary>
        private Boolean searchMore = false;        
        [WritableValue]                
        [PropertyClassification(3, "Search for More", "Folder Action Settings")]                
        [PropertyHiddenByValue("SearchType", ActionSearchType.NamedAction,true)]        
        public Boolean SearchMore 
        {
            get { return searchMore; }
            set 
            { 
                searchMore = value;
                this.OnPropertyChanged("SearchMore");
            }            
        }

        /// <summary>
        /// Read only by AddActionButton, which uses it as the label of every button when SearchType
        /// is AnyAction and SearchMore is off; an empty value falls through to the "Category Name"
        /// label.
        /// </summary>
        [PropertyHiddenByValue("SearchMore", true, true)]
        [WritableValue]
        [PropertyHiddenByValue("SearchType", ActionSearchType.NamedAction, true)]
        [PropertyClassification(2, "Short Action Name", "Folder Action Settings")]
        public string ShortActionName { get; set; }

        /// <summary>
        /// When true and the load returns no actions, SetupActions collapses the whole part instead
        /// of showing "No actions found".
        /// </summary>
        [WritableValue]
        [PropertyClassification(2, "Hide When No Actions", "Folder Action Settings")]
        public Boolean HideForNoActions { get; set; }

        [WritableValue]
        [PropertyClassification(0, "Select Button Type", "Component Settings")]
        public Components.ButtonType  SelectedButtonType {
            get
            {
                return selectedButtonType;
            }
            set
            {
                selectedButtonType = value;
            }
        }  

        DecisionsFramework.Log log = new DecisionsFramework.Log("FolderActions");

        private string searchText;
        private ActionSearchType searchType;
        List<SearchMultipleAction> searchMultipleList = new List<SearchMultipleAction>();
        SearchMultipleAction[] searchMultipleActions;

        /// <summary>
        /// Shared by the background work and the completion callback: reset to empty before the
        /// load, then replaced by the service result, or emptied again on error.
        /// </summary>
        DecisionsFramework.ServiceLayer.Actions.BaseActionType[] actions;        
        /// <summary>
        /// Maps each search term to its display name. It is built on the background thread and read
        /// later by AddActionButton, and it stays null if Context was null during the load;
        /// AddActionButton checks for that null.
        /// </summary>
        Dictionary<string, string> searchOptionList;        

        public FolderActions()
        {
            InitializeComponent();
            ComponentName = "Folder Actions";
            Title = "Folder Actions";
            SilverPartType = SilverPartType.BaseContent;
        }

        /// <summary>
        /// After base handling, choosing NamedAction turns SearchMore off, because a named search
        /// uses only SearchText; setting SearchMore raises its own "SearchMore" notification.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "SearchType")
            {
                if (SearchType == ActionSearchType.NamedAction)
                    SearchMore = false;
            }
        }
        
        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);
            // Actions are loaded only in runtime and preview states; in any other state the part
            // just blocks input to its content.
            switch (this.EnvironmentState)
            {
                case SilverEnvironmentState.Runtime:
                case SilverEnvironmentState.Preview:
                    SubscribeToNotificationBusEvents();
                    InitializeAsync();
                    break;
                default:
                    LayoutRoot.IsHitTestVisible = false;
                    break;
            }
        }

        private void InitializeAsync()
        {
            // Without a folder id the part shows a themed message and starts no load.
            if (String.IsNullOrEmpty(FolderId))
            {
                TextBlock tb = new TextBlock();
                tb.Text = "Folder is not set";
                tb.Margin = new Thickness(3);
                actionPanel.Children.Add(tb);
                ThemeManager.SetStyleKey(tb, "TextBlock_OnDark");
                return;
            }

            actions = new BaseActionType[0];
            DecisionsFramework.SL.IThreadPool threadPool = LocalServicesHelper.ReportingThreadPool;
            Action backgroundWork = () =>
            {
                // The busy state set here is cleared in workComplete, both on success and on
                // error.
                SetIsBusy(true);
                if (Context != null)
                {
                    searchOptionList = new Dictionary<string, string>();
                    foreach (var search in SearchMultipleActions)
                    {
                        // For duplicate search terms the first row wins; e.g. two rows with term
                        // "Approve" and display names "Go" then "OK" keep only "Go".
                        if (!searchOptionList.ContainsKey(search.SearchTextProp))
                            searchOptionList.Add(search.SearchTextProp, search.SearchActionName);
                    }

                    // Example: AnyAction with SearchMore on but no rows gives a count of 0; the
                    // second condition also fails because SearchMore is true, so all folder
                    // actions are loaded through GetActionsForAnyEntity.
                    if (SearchType == ActionSearchType.AnyAction && SearchMore && searchOptionList.Count > 0)
                    {
                        actions = SilverServices.FolderService.SearchForActionsForAnyEntity(UserContext, new DecisionsFramework.ServiceLayer.Actions.EntityActionType[] { EntityActionType.Folder }, typeof(Folder).FullName, FolderId, searchOptionList.Keys.ToArray(), SearchType);
                    }
                    else if (SearchType == ActionSearchType.NamedAction || (!SearchMore && SearchType == ActionSearchType.AnyAction && !String.IsNullOrEmpty(SearchText)))
                    {
                        actions = SilverServices.FolderService.SearchForActionsForAnyEntity(UserContext, new DecisionsFramework.ServiceLayer.Actions.EntityActionType[] { EntityActionType.Folder }, typeof(Folder).FullName, FolderId, new string[] { SearchText }, SearchType);
                    }
                    else
                    {
                        actions = SilverServices.FolderService.GetActionsForAnyEntity(UserContext, new DecisionsFramework.ServiceLayer.Actions.EntityActionType[] { EntityActionType.Folder }, typeof(Folder).FullName, FolderId);
                    }
                }
            };

            Action<System.ComponentModel.RunWorkerCompletedEventArgs> workComplete = (args) =>
            {
                // On error no buttons are built and the exception goes to HandleException; on
                // cancellation nothing is shown either.
                if (args.Error != null)
                {                    
                    actions = new BaseActionType[0];
                    HandleException(args.Error);
                }
                else if (!args.Cancelled)
                {
                    DecisionsFramework.SL.SilverDispatcher.Send(SetupActions, actions);                    
                }

                SetIsBusy(false);
            };

            threadPool.RunAsync(backgroundWork, workComplete);
        }

        /// <summary>
        /// Existing children of actionPanel are kept, so each call appends to what is already
        /// there.
        /// </summary>
        private void SetupActions(BaseActionType[] actions)
        {
            if (actions.Length > 0)
            {
                foreach (var action in actions)
                {
                    AddActionButton(action);
                }
            }
            else
            {
                if (HideForNoActions)
                {
                    this.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    TextBlock tb = new TextBlock();
                    tb.Text = "No actions found";
                    tb.Margin = new Thickness(3);
                    actionPanel.Children.Add(tb);
                    ThemeManager.SetStyleKey(tb, "TextBlock_OnDark");
                }
            }            
        }

        private void AddActionButton(BaseActionType action)
        {
            Button actionButton = new Button();

            // Labels are chosen in order: ShortActionName for a single AnyAction search, then the
            // display name mapped to this action, then "Category Name". In the SearchMore branch a
            // label is set only when a term equals action.Name exactly. Example: with {"Edit":
            // "Change"}, an action named Edit in category Doc gets "Change", or "Doc Edit" if the
            // display name is empty.
            if (SearchType == ActionSearchType.AnyAction && !String.IsNullOrEmpty(ShortActionName) && !SearchMore)
                actionButton.Content = ShortActionName;
            else if (SearchType == ActionSearchType.AnyAction && SearchMore && searchOptionList != null && searchOptionList.Count > 0)
            {
                foreach (var search in searchOptionList)
                {
                    if (search.Key == action.Name)
                    {
                        if (!String.IsNullOrEmpty(search.Value))
                            actionButton.Content = search.Value;
                        else
                            actionButton.Content = String.Format("{0} {1}", action.Category, action.Name);
                    }
                }
            }
            else
                actionButton.Content = String.Format("{0} {1}", action.Category, action.Name);

            // The Tag carries the action object that actionButton_Click casts back and executes.
            actionButton.Tag = action;
            actionButton.Margin = new Thickness(0, 3, 0, 3);
            actionButton.Click += new RoutedEventHandler(actionButton_Click);
            actionPanel.Children.Add(actionButton);

            // Only Button and Link set a style key; any other ButtonType value leaves the default
            // button style.
            if (SelectedButtonType == Components.ButtonType.Button)
                ThemeManager.SetStyleKey(actionButton, "Button");
            if (SelectedButtonType == Components.ButtonType.Link)
                ThemeManager.SetStyleKey(actionButton, "ButtonAsLink");
        }

        void actionButton_Click(object sender, RoutedEventArgs e)
        {
            Button but = (Button)sender;

            DecisionsFramework.ServiceLayer.Actions.BaseActionType act = (DecisionsFramework.ServiceLayer.Actions.BaseActionType)but.Tag;

            // Runs the action against the folder type name, passing FolderId for both id
            // arguments.
            ActionHelper.ExecuteCommand(act, UserContext, typeof(Folder).FullName, FolderId, FolderId);
        }

        /// <summary>
        /// Allows the part to register for event bus notifications
        /// </summary> 
        protected override void SubscribeToNotificationBusEvents()
        {
            // Registers ReloadInlineControls for InlineCommitLoadedMessage on the inline commit
            // bus with the Blocking thread option; InitializePart calls this only in runtime and
            // preview.
            NotificationBusUtils.AddListener<InlineCommitLoadedMessage>(this, KnownNotificationBuses.InlineCommitNotificationBus, ReloadInlineControls, MessageThreadOption.Blocking);
        }

        private void ReloadInlineControls(InlineCommitLoadedMessage message)
        {
        }
    }

    /// <summary>
    /// One configured search row: a term compared with action names, plus an optional display name
    /// used as the button label.
    /// </summary>
    [WritableAttribute]
    [ValidationRules]
    public class SearchMultipleAction : System.ComponentModel.INotifyPropertyChanged
    {        
        private string searchTextProp;        
        [RequiredProperty("Search Text is required")]
        [WritableValue]
        [PropertyClassification(0, "SearchText", "Information")]
        public string SearchTextProp
        {
            get
            {
                // A null value is returned as an empty string, so ToString and the dictionary key
                // built in InitializeAsync never receive null.
                if (searchTextProp != null)
                    return searchTextProp;

                return "";
            }
            set
            {
                searchTextProp = value; 
                this.OnPropertyChanged("SearchTextProp");
            }
        }

        private string searchActionName;        
        [PropertyClassification(1, "Display Name", "Information")]        
        [WritableValue]
        public string SearchActionName
        {
            get { return searchActionName; }
            set { searchActionName = value; OnPropertyChanged("SearchActionName"); }
        }

        /// <summary>
        /// Returns the search term, or an empty string when none is set.
        /// </summary>
        public override string ToString()
        {
            return SearchTextProp;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Raises PropertyChanged only when at least one handler is attached.
            if (PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
