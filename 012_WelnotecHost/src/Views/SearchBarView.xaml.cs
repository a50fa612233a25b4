using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using Welnotec.Host;
using Welnotec.Host.LocalServices;
using Welnotec.Host.NavigationData;

namespace Welnotec.Host.Views
{
    /// <summary>
    /// Interaction logic for SearchBarView.xaml
    /// </summary>
    public partial class SearchBarView
    {
        #region Fields

        /// <summary>
        /// Fires once typing pauses for 250 ms; each text change restarts it, so only the last
        /// keystroke in a burst triggers a search.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer;
        private bool searchForPath;
        private string folderId;
        private string hint;
        private string alternateMatch;
        private int selectionStart;
        private int selectionLength;
        /// <summary>
        /// Time of the latest text change; a background search started earlier than this drops its
        /// results, so a slow reply never overwrites a newer one.
        /// </summary>
        private DateTime timeStamp;
        /// <summary>
        /// Count of programmatic Text assignments whose TextChanged event must be swallowed; each
        /// assignment increments it once and OnSearchTextBoxTextChanged decrements it once.
        /// </summary>
        private int ignorePropertyChanged;
        private SuggestionEntity selectedSuggestion;
        private IFrontendController controller;
        /// <summary>
        /// Shared between background search threads and the UI thread; it is cleared and refilled
        /// on the worker before ShowSuggestions binds it on the UI thread.
        /// </summary>
        private ObservableCollection<SuggestionEntity> suggestions = new ObservableCollection<SuggestionEntity>();

        #endregion

        public SearchBarView()
        {
            InitializeComponent();
            // The search box's focus changes reach OnGotFocus/OnLostFocus, as in Silverlight.
            this.AddHandler(GotFocusEvent, new RoutedEventHandler((s, e) => OnGotFocus(e)), true);
            this.AddHandler(LostFocusEvent, new RoutedEventHandler((s, e) => OnLostFocus(e)), true);

            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds( 250 );
            timer.Tick += OnTimerTick;

            SubscribeToNotifications();
        }

        // Called by the Settings bar.
        public void SubscribeToNotifications()
        {
            // Keeps the text box in step with navigation done elsewhere while search mode is on.
            this.AddListener<NavigationCompletedMessage>( KnownNotificationBuses.NavigationNotificationBus, OnNavigation, DecisionsFramework.Utilities.Messaging.MessageThreadOption.BackgroundThread );

            searchTextBox.KeyUp += OnSearchTextBoxKeyUp;
            searchTextBox.KeyDown += OnSearchTextBoxKeyDown;
            searchTextBox.TextChanged += OnSearchTextBoxTextChanged;
        }

        #region Properties

        internal void SetController( IFrontendController controller )
        {
            this.controller = controller;
        }

        internal bool IsSearchActive { get; set; }

        #endregion

        #region Navigation Handler

        /// <summary>
        /// Event handler for the Navigation notification bus
        /// </summary>
        private void OnNavigation( NavigationCompletedMessage message )
        {
            // Folders opened in a separate window leave the search text unchanged.
            if( message.ShowInWindow ) return;
            if( !IsSearchActive ) return;

            // Looked up off the dispatcher; only the text box update below needs the UI thread.
            FolderForTree folder = CachingService.Instance.GetFolder( message.FolderId );

            SilverDispatcher.Send( () =>
                {
                    CloseSuggestionBox();

                    if( folder != null )
                    {
                        // The Text assignment below would otherwise start a new search for the
                        // folder path just navigated to.
                        ++ignorePropertyChanged;
                        // Normalized to a leading and trailing slash, so "Home/Sub" becomes
                        // "/Home/Sub/" and a later edit is treated as a path search.
                        string text = folder.FullPath;
                        if( !text.StartsWith( "/" ) )
                            text = "/" + text;
                        if( !text.EndsWith( "/" ) )
                            text += "/";
                        searchTextBox.Text = text;

                        folderId = message.FolderId;
                    }
                } );
        }

        #endregion

        #region SearchTextBox

        /// <summary>
        /// This overcomes the lack of <see cref="System.Windows.Input.KeyEventArgs.SuppressKeyPress"/> in Silverlight.
        /// </summary>
        private void OnSearchTextBoxKeyDown( object sender, KeyEventArgs e )
        {
            // Tab and Escape are marked handled on key down so focus does not move; the real work
            // happens in OnSearchTextBoxKeyUp.
            if( e.Key == Key.Tab )
            {
                e.Handled = true;
            }
            else if( e.Key == Key.Escape )
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Ends the search mode.
        /// </summary>
        public void EndSearch()
        {
            CloseSuggestionBox();

            if( controller != null )
                controller.ToolbarMode = ToolbarMode.Navigation;
        }

        /// <summary>
        /// Ends search mode, if lost focus to something else, besides suggestion box.
        /// </summary>
        protected override void OnLostFocus( RoutedEventArgs e )
        {
            // Clicking inside the open suggestion list also takes focus from the text box, so
            // search mode ends only when no suggestions are showing.
            if( e.OriginalSource == searchTextBox && !AreSuggestionsVisible() )
            {
                EndSearch();
            }
        }

        /// <summary>
        /// Puts the full path in the text box when search is actived.
        /// </summary>
        protected override void OnGotFocus( RoutedEventArgs e )
        {
            if( e.OriginalSource == searchTextBox && controller != null )
            {
                if( controller.ActiveBreadcrumbs )
                {
                    // Suppresses the search the path assignment would otherwise start.
                    ++ignorePropertyChanged;
                    searchTextBox.Text = NavigationItemStorage.BuildNavigationItemPath( controller.CurrentFolderId );

                    searchTextBox.SelectAll();
                }
            }
        }

        private void OnSearchTextBoxKeyUp( object sender, KeyEventArgs e )
        {
            // handle TAB
            if( e.Key == Key.Tab && searchForPath )
            {
                // Tab is only meaningful while completing a folder path.
                e.Handled = true;
                CompleteSuggestion();
            }
            // handle BACKSPACE
            else if( e.Key == Key.Back && searchForPath )
            {
                // Backspace first removes the selected completion hint; only when a hint was
                // removed is the list hidden and the key consumed.
                e.Handled = DiscardSuggestion();
                if( e.Handled )
                    HideSuggestionBox();
            }
            else if( e.Key == Key.Enter && selectedSuggestion != null && selectedSuggestion.IsFolder )
            {
                e.Handled = true;
                CloseSuggestionBox();
                // Opens the folder chosen through SetSuggestion or ShowContextMenuActionHandler,
                // not whatever text is typed.
                NavigateToFolder.OpenFolder( folderId );
            }
            else if( e.Key == Key.Escape )
            {
                e.Handled = true;
                EndSearch();
            }
        }

        private void OnSearchTextBoxTextChanged( object sender, TextChangedEventArgs e )
        {
            // Clearing the box starts no search and leaves the ignore counter unchanged.
            if( String.IsNullOrEmpty( searchTextBox.Text ) )
                return;

            if( ignorePropertyChanged > 0 )
            {
                // The counter is consumed only by non-empty text changes, since empty text returns
                // above.
                --ignorePropertyChanged;
            }
            else
            {
                // Restarting the timer is what gives the debounce; an already running countdown is
                // discarded.
                if( timer.IsEnabled )
                    timer.Stop();

                // Stamped before the timer starts so the search launched on the tick carries this
                // time.
                timeStamp = DateTime.Now;
                timer.Start();
            }
        }

        #endregion

        #region Search

        /// <summary>
        /// Starts the searching loop.
        /// </summary>
        private void OnTimerTick( object sender, EventArgs e )
        {
            // One-shot: the timer fires once per pause, not every 250 ms.
            if( timer.IsEnabled )
                timer.Stop();

            // The stored time stamp goes with the text so a stale result can be recognized when it
            // returns.
            Search( searchTextBox.Text, timeStamp );
        }

        /// <summary>
        /// Executes a search action depending on type of
        /// the <paramref name="textToSearch"/>.
        /// <para>Search supports two options:</para>
        /// <para>1) like a bash path (if starts with '/') e.g. <c>/Home/system./</c></para>
        /// <para>2) like a google text</para>
        /// </summary>
        /// <param name="textToSearch">The text to search.</param>
        /// <param name="timeStamp">Used to check if it is still the last search.</param>
        private void Search( string textToSearch, DateTime timeStamp )
        {
            // If empty  OR (starts with '/' OR '\') AND splitting textbox produces no string
            if( String.IsNullOrEmpty( textToSearch )
                || ((textToSearch.StartsWith( "/" ) || textToSearch.StartsWith( "\\" ))
                && textToSearch.Split( new[] { "\\", "/" }, StringSplitOptions.RemoveEmptyEntries ).Length == 0) )
            {
                // Text made only of separators, such as "/" or "\\/", has no segment to look up.
                HideSuggestionBox();
            }
            else
            {
                // Any previously chosen folder no longer matches the new text, so Go does nothing
                // until a new one is picked.
                folderId = null;

                suggestions.Clear();
                // Placeholder row shown while the service call runs on a background thread.
                suggestions.Add( new SuggestionEntity { EntityName = "Loading..." } );
                ShowSuggestions();

                searchForPath = false;

                // Path completion only applies when breadcrumbs are active; otherwise
                // slash-prefixed text is searched as plain text.
                if( controller.ActiveBreadcrumbs )
                {
                    if( (textToSearch.StartsWith( "/" ) || textToSearch.StartsWith( "\\" ))
                        && textToSearch.Split( new[] { "\\", "/" }, StringSplitOptions.RemoveEmptyEntries ).Length != 0 )
                    {
                        searchForPath = true;
                    }
                }

                if( searchForPath )
                    SilverDispatcher.StartThread( SearchForPath, textToSearch, timeStamp );
                else
                    SilverDispatcher.StartThread( SearchForEntity, textToSearch, timeStamp );
            }
        }

        /// <summary>
        /// Executes path search.
        /// </summary>
        private void SearchForPath( string textToSearch, DateTime timeStamp )
        {
            // If empty OR Consists only of '/' and '\'
            if( textToSearch.Split( new[] { "\\", "/" }, StringSplitOptions.RemoveEmptyEntries ).Length == 0 )
                return;

            // Stays empty if the service call fails, so a failed lookup shows "No Results Found"
            // instead of an error.
            SubFolderData[] res = new SubFolderData[0];
            try
            {
                res = SilverServices.FolderService.GetFoldersByPath( SilverServices.Context, textToSearch );
            }
            catch( Exception )
            {
            }

            // A newer keystroke has already started another search; these results are stale.
            if( this.timeStamp > timeStamp )
                return;

            SilverDispatcher.Send( () =>
                {
                    suggestions.Clear();

                    for( int i = 0; i < res.Length; i++ )
                    {
                        suggestions.Add( new SuggestionEntity( res[ i ] ) );
                    }

                    selectedSuggestion = null;
                    // selectedSuggestion is reset first so SetSuggestion picks the first result
                    // and records the full current text length as the selection start.
                    SetSuggestion();
                    ShowSuggestions();
                } );
        }

        /// <summary>
        /// Executes search in text entity.
        /// </summary>
        private void SearchForEntity( string textToSearch, DateTime timeStamp )
        {
            PlatformEntityData[] searchRes = new PlatformEntityData[0];
            try
            {
                // Results are capped at the same inline limit later applied to the suggestion box.
                searchRes = SilverServices.FolderService.SearchPlatformEntity( SilverServices.Context,
                                                                               textToSearch,
                                                                               null,
                                                                               true,
                                                                               true,
                                                                               null,null,false,false,null,null,null,null,null,
                                                                               PortalSettingsServiceHelper.InlineSearchResultLimit );
            }
            catch( Exception exp )
            {
                // The error is shown but execution continues with the empty array, so the list
                // ends up as "No Results Found".
                SilverErrorPopup.ShowExeption( exp );
            }

            if( this.timeStamp > timeStamp )
                return;

            List<SuggestionEntity> temp = new List<SuggestionEntity>();

            foreach( PlatformEntityData pd in searchRes )
            {
                // One tagging service call per result, made on this background thread.
                string[] tags = SilverServices.TaggingService.GetTags( SilverServices.Context, pd.Id, pd.Type );
                temp.Add( new SuggestionEntity( pd, tags ) );
            }

            // The list is built here and swapped into the bound collection on the UI thread.
            List<SuggestionEntity> found = new List<SuggestionEntity>();

            // First add objects which contain the entered text in the name
            foreach( var item in temp.Where( i => (i.EntityName ?? String.Empty).IndexOf( textToSearch, StringComparison.InvariantCultureIgnoreCase ) != -1 ).ToArray() )
            {
                found.Add( item );
                temp.Remove( item );
            }

            // Second add objects which contains the text in description
            foreach( var item in temp.Where( i => (i.Description ?? String.Empty).IndexOf( textToSearch, StringComparison.InvariantCultureIgnoreCase ) != -1 ).ToArray() )
            {
                found.Add( item );
                temp.Remove( item );
            }

            // Third add objects which contains the text, but not with the previous conditions
            foreach( var item in temp )
                found.Add( item );

            SilverDispatcher.Send( () =>
                {
                    suggestions.Clear();
                    foreach( var item in found )
                        suggestions.Add( item );
                    ShowSuggestions();
                } );
        }

        /// <summary>
        /// Adds all items in suggestions to suggestion box and displays the search
        /// results.
        /// </summary>
        private void ShowSuggestions()
        {
            // An empty result list gets a single placeholder row so the box never opens empty.
            if( suggestions.Count == 0 )
            {
                suggestions.Add( new SuggestionEntity { EntityName = "No Results Found" } );
            }

            SilverSuggestionBox suggestionBox = (SilverSuggestionBox)searchTextBox.GetValue( SilverSuggestionBox.AttachedSuggestionBoxProperty );

            // Created lazily and attached to the text box; CloseSuggestionBox detaches it, so the
            // next search builds a fresh one.
            if( suggestionBox == null )
            {
                suggestionBox = new SilverSuggestionBox();
                suggestionBox.LimitResults = PortalSettingsServiceHelper.InlineSearchResultLimit;
                suggestionBox.ShowContextMenuAction = ShowContextMenuActionHandler;
                // The box must not react to text box events itself; this view drives searching
                // through its own timer.
                suggestionBox.IgnoreTextBoxEvents = true;
                searchTextBox.SetValue( SilverSuggestionBox.AttachedSuggestionBoxProperty, suggestionBox );
            }

            suggestionBox.DataItems = suggestions;
            // Entity results come ordered by this view (description matches too); only path
            // results are matched against the typed segment.
            suggestionBox.FilterSuggestions = searchForPath;

            if( searchForPath )
            {
                // The last segment of the typed path, e.g. "/Home/Sys" gives "Sys", is what
                // suggestions are matched against.
                suggestionBox.AlternateMatch = searchTextBox.Text.Split( new[] { "\\", "/" }, StringSplitOptions.None ).Last();

                if( !String.IsNullOrEmpty( hint ) )
                {
                    // The auto-filled hint is stripped so only user-typed characters count; e.g.
                    // typed "Sys" with hint "tem" in "/Home/System" matches on "Sys".
                    alternateMatch = suggestionBox.AlternateMatch = suggestionBox.AlternateMatch.Replace( hint, String.Empty );
                }
            }

            suggestionBox.ShowSuggestions();
        }

        #endregion

        #region Suggestions

        /// <summary>
        /// Shows context menu actions for <paramref name="entity"/> if the suggestion box
        /// is open.
        /// </summary>
        /// <param name="stickTo">Point in silverlight screen coordinates (pixels) where the context
        /// menu is stuck to.</param>
        /// <param name="entity">Entity to show actions for.</param>
        private void ShowContextMenuActionHandler( GlobalPoint stickTo, SuggestionEntity entity )
        {
            // Loading folder and actions calls services, so the UI-thread invocation hands off to
            // a worker and returns.
            if( SilverDispatcher.IsOnUIThread )
            {
                SilverDispatcher.StartThread( new Action<GlobalPoint, SuggestionEntity>( ShowContextMenuActionHandler ), stickTo, entity );
                return;
            }

            if( controller == null )
                return;

            if( controller.ToolbarMode != ToolbarMode.Search )
                return;

            // Picking a suggestion also sets the folder that Go and Enter open: the folder itself,
            // or the folder holding the item.
            selectedSuggestion = entity;

            if( selectedSuggestion.IsFolder )
                folderId = selectedSuggestion.EntityId;
            else
                folderId = selectedSuggestion.FolderId;

            SilverDispatcher.Send( SetSuggestion );

            DecisionsFramework.ServiceLayer.Services.Folder.Folder folder = SilverServices.FolderService.GetByID( SilverServices.Context, folderId );
            ActionHeader[] actions = NorbeTix.UI.Actions.ActionHelper.LoadActionHeaders( entity.EntityId, entity.EntityTypeName, false, null,false,null );

            // State is checked again on the UI thread because search may have ended or the list
            // closed during the service calls.
            SilverDispatcher.Send( () =>
            {
                if( controller == null )
                {
                    return;
                }
                if( controller.ToolbarMode != ToolbarMode.Search )
                {
                    return;
                }

                // If suggestions are closed there is no reason to show the context menu
                if( !AreSuggestionsVisible() )
                    return;

                ContextMenuItem[] items = NorbeTix.UI.Actions.ContextMenuItemsBuilder.BuildActions( actions, entity.EntityTypeName, entity.EntityId, NavigateToFolder.CurrentFolderId, true, false, false );
                if( folder != null )
                {
                    var list = new List<ContextMenuItem>( items );
                    // Inserted at index 0 in reverse, so the final order is Open Folder, Open
                    // Folder in window, separator, then the entity actions.
                    list.Insert( 0, ContextMenuItem.SeparatorItem );
                    list.Insert( 0, new ContextMenuItem( String.Format( "Open Folder {0} in window", folder.EntityName ), item => NavigateToFolder.OpenFolderInWindow( folderId, true ) ) );
                    list.Insert( 0, new ContextMenuItem( String.Format( "Open Folder {0}", folder.EntityName ), item => NavigateToFolder.OpenFolder( folderId ) ) );
                    items = list.ToArray();
                }

                ContextMenuView menu = new ContextMenuView( items );
                menu.StickTo = stickTo;
                menu.HasTopConnector = true;
                menu.HorizontalAlignment = HorizontalAlignment.Left;
                menu.VerticalAlignment = VerticalAlignment.Top;
                menu.AutoCloseMenu = true;
                menu.AutoHideMenu = true;
                AddClickHandler( items );
                menu.Show();
            } );
        }

        /// <summary>
        /// Adds the click handler to end search when an item is clicked
        /// </summary>
        private void AddClickHandler( IEnumerable<ContextMenuItem> items )
        {
            // Only leaf items get the handler; submenu headers just expand and must not end
            // search.
            foreach( var item in items )
            {
                if( item.Items.Count > 0 )
                {
                    AddClickHandler( item.Items );
                }
                else
                {
                    item.Click += _ => EndSearch();
                }
            }
        }

        /// <summary>
        /// Hides search results from users
        /// </summary>
        private void HideSuggestionBox()
        {
            SilverSuggestionBox suggestionBox = searchTextBox.GetValue( SilverSuggestionBox.AttachedSuggestionBoxProperty ) as SilverSuggestionBox;

            if( suggestionBox != null )
            {
                suggestionBox.HideSuggestions();
            }
        }

        /// <summary>
        /// Hides suggestions and destroys search popup
        /// </summary>
        private void CloseSuggestionBox()
        {
            HideSuggestionBox();

            // Clearing the attached property discards the box, so the next ShowSuggestions builds
            // a new one.
            searchTextBox.SetValue( SilverSuggestionBox.AttachedSuggestionBoxProperty, null );
        }

        /// <summary>
        /// Check to see if suggestions are visible.
        /// </summary>
        private bool AreSuggestionsVisible()
        {
            SilverSuggestionBox suggestionBox = searchTextBox.GetValue( SilverSuggestionBox.AttachedSuggestionBoxProperty ) as SilverSuggestionBox;
            if( suggestionBox == null )
                return false;

            return suggestionBox.AreSuggestionsVisible;
        }

        /// <summary>
        /// Set the path element of the search to the data from the entity
        /// </summary>
        private void SetSuggestion()
        {
            // Autocomplete text is only inserted in path mode.
            if( !searchForPath )
                return;

            if( suggestions.Count > 0 )
            {
                // The Text assignment below must not start another search.
                ++ignorePropertyChanged;

                if( selectedSuggestion == null )
                {
                    selectedSuggestion = suggestions[ 0 ];
                    // On first use the whole current text counts as typed, so the insertion point
                    // is at its end.
                    selectionStart = selectionLength = searchTextBox.Text.Length;
                }

                // Only what precedes the saved selection is kept; the previous hint is dropped
                // before the new one is added.
                string currentPath = searchTextBox.Text.Substring( 0, selectionStart );
                int posCaret = currentPath.Length;

                // Last path segment typed, e.g. "/Home/Sy" gives "Sy"; with a suggestion "System"
                // the hint becomes "stem".
                string pathSeg = currentPath.Split( new[] { "\\", "/" }, StringSplitOptions.None ).Last();

                if( !String.IsNullOrEmpty( pathSeg ) && selectedSuggestion.EntityName.Length > pathSeg.Length )
                {
                    // The hint is lowercased, so it may differ in case from the folder name.
                    hint = selectedSuggestion.EntityName.Substring( pathSeg.Length ).ToLower();
                }
                else
                {
                    hint = String.Empty;
                }

                folderId = selectedSuggestion.IsFolder ? selectedSuggestion.EntityId : selectedSuggestion.FolderId;

                // prepare search text box for as you type autocomplete text functionality:
                searchTextBox.Text = currentPath + hint;

                // place cursor between dir path and auto completion text and select it
                searchTextBox.SelectionStart = posCaret;
                // Selecting the hint lets the next keystroke overwrite it, and Backspace removes
                // it through DiscardSuggestion.
                searchTextBox.SelectionLength = hint.Length;

                // Saved so DiscardSuggestion and the next SetSuggestion know where typed text
                // ends.
                SaveSearchBoxSelection();
            }
        }

        /// <summary>
        /// Save <see cref="System.Windows.Controls.TextBox.SelectionStart"/> and 
        /// <see cref="System.Windows.Controls.TextBox.SelectionLength"/> of <see cref="searchTextBox"/>.
        /// </summary>
        private void SaveSearchBoxSelection()
        {
            selectionStart = searchTextBox.SelectionStart;
            selectionLength = searchTextBox.SelectionLength;
        }

        /// <summary>
        /// Restore <see cref="System.Windows.Controls.TextBox.SelectionStart"/> and 
        /// <see cref="System.Windows.Controls.TextBox.SelectionLength"/> of <see cref="searchTextBox"/>.
        /// </summary>
        private void RestoreSearchBoxSelection()
        {
            // A zero-length saved selection leaves the caret where it is.
            if( selectionLength > 0 )
            {
                searchTextBox.SelectionStart = selectionStart;
                searchTextBox.SelectionLength = selectionLength;
            }
        }

        private void searchTextBox_GotFocus( object sender, RoutedEventArgs e )
        {
            searchTextBox.SelectAll();
        }

        #endregion

        #region Search Box Methods

        /// <summary>
        /// Concatenates one part of suggestion to search text box.
        /// </summary>
        private void CompleteSuggestion()
        {
            // The Text change below must not restart the search timer.
            ++ignorePropertyChanged;
            searchTextBox.Text += searchTextBox.Text[ 0 ];
            searchTextBox.Select( searchTextBox.Text.Length, 0 );
        }

        /// <summary>
        /// Discards part of suggestion indicated by previous selection.
        /// </summary>
        /// <returns>
        /// Returns <c>true</c> if at least one suggestion was discarded; otherwise
        /// <c>false</c>.
        /// </returns>
        private bool DiscardSuggestion()
        {
            // No saved hint selection means there is nothing to discard and Backspace acts
            // normally.
            if( selectionLength == 0 )
                return false;

            ++ignorePropertyChanged;
            // Cuts the text at the caret, which SetSuggestion placed where the hint begins.
            searchTextBox.Text = searchTextBox.Text.Substring( 0, searchTextBox.SelectionStart );

            return true;
        }

        #endregion

        /// <summary>
        /// Opens folder displayed in search text box. The folder is set by <see cref="ShowContextMenuActionHandler"/>
        /// </summary>
        private void OnBtnGoClicked( object sender, RoutedEventArgs e )
        {
            // Nothing opens until a suggestion has set folderId; typing alone clears it.
            if( folderId != null )
                NavigateToFolder.OpenFolder( folderId );
        }
    }
}
