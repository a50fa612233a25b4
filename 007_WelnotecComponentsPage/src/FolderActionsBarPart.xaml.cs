/*
 * Builds a folder's action bar. At runtime it fetches the folder's action headers from the caching
 * service in a non-UI branch. It then turns them, on the UI thread, into primary, secondary and
 * 'All' buttons laid out alternately across two stack panels. In design mode it shows three sample
 * buttons and loads nothing. The designer-writable properties steer the build: FilterActions with
 * ActionFilters picks which actions get buttons, the two minimums promote otherwise deferred
 * groups, and ShowAllButton toggles the 'All' button. loadedActions, allactions and folderId carry
 * state from the fetch to the rebuild, and a FolderChangedMessage for the same folder repeats the
 * whole cycle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using DecisionsFramework;
using DecisionsFramework.SL;

namespace Welnotec.Components.Page
{
    public partial class FolderActionsBarPart : SilverPart
    {
        /// <summary>
        /// Id of the folder whose actions are shown. It is set from PageContext in LoadActions and
        /// again after each fetch. It is used to ignore change messages for other folders and to
        /// drop navigate actions that point back at this folder.
        /// </summary>
        private string folderId = null;

        public FolderActionsBarPart()
        {
            this.InitializeComponent();
            this.SilverPartType = SilverPartType.BaseContent;
        }

        /// <summary>
        /// Last 'All' button built, kept so UpdateAllButton can toggle its visibility; it stays
        /// null until one is built.
        /// </summary>
        private Button allButton = null;
        /// <summary>
        /// Raw headers from the last fetch: null before the first fetch, and an empty array when
        /// the service returned null.
        /// </summary>
        private ActionHeader[] loadedActions = null;
        /// <summary>
        /// Buttons in display order: primaries, then secondaries, then 'All'. Even indexes go to
        /// stackPanel0 and odd ones to stackPanel1.
        /// </summary>
        private List<ActionButton> actionsList = new List<ActionButton>();
        /// <summary>
        /// Deferred query over loadedActions that backs the 'All' button; FilterActions does not
        /// change it.
        /// </summary>
        private IEnumerable<BaseActionTypeWrapper> allactions = null;

        private bool showAllButton = true;

        [PropertyClassification(10, "Show 'All' button", "Display Info")]
        [WritableValue]
        public bool ShowAllButton
        {
            get { return showAllButton; }
            set
            {
                // Returning on an unchanged value avoids a redundant notification and a redundant
                // visibility toggle.
                if (showAllButton == value) return;

                showAllButton = value;

                OnPropertyChanged("ShowAllButton");
            }
        }

        private bool filterActions = false;
        [PropertyClassification(20, "Filter actions", "Display Info")]
        [WritableValue]
        public bool FilterActions
        {
            get { return filterActions; }
            set
            {
                if (filterActions == value) return;

                filterActions = value;

                OnPropertyChanged("FilterActions");
            }
        }

        private ActionButtonOverride[] actionFilters = null;

        [PropertyClassification(30, "Action filters", "Display Info")]
        [PropertyHiddenByValue("FilterActions", false, true)]
        [WritableValue]
        public ActionButtonOverride[] ActionFilters
        {
            get { return actionFilters; }
            set
            {
                // There is no equality check here, so every assignment raises the notification and
                // rebuilds the buttons from the fetched headers.
                actionFilters = value;
                OnPropertyChanged("ActionFilters");
            }
        }

        private int minPrimaryActions;

        [PropertyClassification(31, "Minimum Number of Primary Actions", "Display Info")]
        [PropertyHiddenByValue("FilterActions", true, true)]
        [WritableValue]
        public int MinPrimaryActions
        {
            get { return minPrimaryActions; }
            set
            {
                // This value is read only when InitializePart builds buttons. Changing it raises
                // no rebuild by itself, so it takes effect on the next fetch or filter change.
                minPrimaryActions = value;
                OnPropertyChanged("MinPrimaryActions");
            }
        }

        private int minSecondaryActions;

        [PropertyClassification(32, "Minimum Number of Secondary Actions", "Display Info")]
        [PropertyHiddenByValue("FilterActions", true, true)]
        [WritableValue]
        public int MinSecondaryActions
        {
            get { return minSecondaryActions; }
            set
            {
                minSecondaryActions = value;
                OnPropertyChanged("MinSecondaryActions");
            }
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            // Only these three property names trigger work. ShowAllButton just toggles visibility,
            // while the two filter properties rebuild every button from the already fetched
            // headers without a new fetch.
            if (e.PropertyName == "ShowAllButton") { UpdateAllButton(); }
            else if (e.PropertyName == "FilterActions" || e.PropertyName == "ActionFilters") { UpdateActionFilters(); }
        }

        private void UpdateAllButton()
        {
            // There is nothing to toggle before any 'All' button exists.
            if (this.allButton == null) return;

            // This only switches between Visible and Collapsed; a button in any other visibility
            // state is left alone.
            if (this.allButton.Visibility == Visibility.Visible && !this.ShowAllButton) this.allButton.Visibility = Visibility.Collapsed;
            else if (this.allButton.Visibility == Visibility.Collapsed && this.ShowAllButton) this.allButton.Visibility = Visibility.Visible;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Design mode shows static sample buttons in each style, without needing a PageContext
            // or a service call.
            if (this.IsInDesignMode)
            {
                // Hit testing is turned off so the sample buttons cannot be clicked in the
                // designer.
                this.LayoutRoot.IsHitTestVisible = false;

                this.actionsList.Clear();
                
                ActionButton primaryButton = new ActionButton();
                {
                    ThemeManager.SetStyleKey(primaryButton, "ActionButtonStyle");
                    primaryButton.Info = new ActionButtonInfo()
                    {
                        Label = "Primary Button",
                        SortIndex = 0
                    };
                    this.actionsList.Add(primaryButton);
                }

                ActionButton secondaryButton = new ActionButton();
                {
                    ThemeManager.SetStyleKey(secondaryButton, "ActionButtonSecondaryStyle");
                    secondaryButton.SortIndex = 0;
                    secondaryButton.Info = new ActionButtonInfo()
                    {
                        Label = "Secondary Button",
                        SortIndex = 0
                    };
                    this.actionsList.Add(secondaryButton);
                }

                ActionButton allbutton = new ActionButton();
                {
                    ThemeManager.SetStyleKey(allbutton, "ActionButtonAllStyle");
                    allbutton.SortIndex = 1;
                    allbutton.Info = new ActionButtonInfo()
                    {
                        Label = "All",
                        SortIndex = 1
                    };

                    // Registered as allButton so the ShowAllButton setting is previewed on the
                    // sample too.
                    this.allButton = allbutton;

                    this.actionsList.Add(allbutton);
                }

                this.stackPanel0.Children.Clear();
                this.stackPanel1.Children.Clear();

                for (int i = 0; i < this.actionsList.Count; i++)
                {
                    this.actionsList[i].Margin = new Thickness(5);

                    StackPanel sp = new StackPanel();
                    sp.HorizontalAlignment = HorizontalAlignment.Stretch;

                    sp.Children.Add(this.actionsList[i]);

                    // Alternating placement: with three samples, indexes 0 and 2 go to stackPanel0
                    // and index 1 goes to stackPanel1.
                    if (i % 2 == 0)
                    {
                        this.stackPanel0.Children.Add(sp);
                    }
                    else
                    {
                        this.stackPanel1.Children.Add(sp);
                    }
                }

                this.UpdateAllButton();
            }
            else
            {
                this.LoadActions();
            }
        }

        public void LoadActions()
        {
            // A PageContext from the hosting page is required. Without one the bar reports an
            // error, stays empty and subscribes to nothing.
            PageContext pageContext = this.GetProvidedStuff<PageContext>();
            if (pageContext == null)
            {
                SilverErrorPopup.ShowException("Error initializing action bar.", String.Empty, new Exception("No PageContext instance found."));
                return;
            }

            this.LayoutRoot.IsHitTestVisible = true;
            this.folderId = pageContext.FolderId;

            this.InitializePart(pageContext.FolderId);

            // Subscribing here means later change messages for this folder trigger a fresh fetch
            // and rebuild through OnFolderChanged.
            this.AddListener<FolderChangedMessage>(KnownNotificationBuses.FolderNotificationBus, OnFolderChanged);
        }

        private void OnFolderChanged(FolderChangedMessage message)
        {
            // Messages about other folders are ignored.
            if (message.FolderId == this.folderId)
                this.InitializePart(this.folderId);
        }

        private void InitializePart(string folderId)
        {
            // On the UI thread the method re-invokes itself through
            // SilverDispatcher.StartSafeThread, and the cache lookup happens only in the branch
            // taken off the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(InitializePart, folderId);
            }
            else
            {
                var folderActions = LocalServicesHelper.CachingService.GetFolderActionHeaders(folderId);
                // A null result becomes an empty array, which UpdateActionFilters then treats as
                // nothing to show.
                this.loadedActions = folderActions == null ? new ActionHeader[0] : folderActions.ToArray();
                this.folderId = folderId;

                // UpdateActionFilters throws off the UI thread, so the call is routed through
                // SilverDispatcher.Send.
                SilverDispatcher.Send(() => UpdateActionFilters());
            }
        }

        private void UpdateActionFilters()
        {
            // Design mode keeps its sample buttons untouched.
            if (IsInDesignMode) return;

            if (!SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("You can't call this method on a background thread.");

            // With no headers or no folder id, the existing buttons are left as they are.
            if (this.loadedActions == null || loadedActions.Length == 0) return;
            if (string.IsNullOrWhiteSpace(this.folderId)) return;

            IEnumerable<BaseActionTypeWrapper> sorted = null;

            // Every non-null header except navigate actions whose FolderId equals this folder,
            // wrapped without an override. This always feeds the 'All' button, whatever
            // FilterActions says. Being a deferred query, it is evaluated when InitializePart
            // counts and copies it.
            this.allactions =
                this.loadedActions.Where(a => a != null
                    && (!(a is NavigateActionHeader) || ((NavigateActionHeader)a).FolderId != this.folderId))
                    .Select(a => new BaseActionTypeWrapper(a, null));

            if (this.FilterActions)
            {
                // Copy of the overrides, so matched ones can be removed without touching the
                // configured array. A null array acts as no overrides, and the filtered result is
                // then empty.
                List<ActionButtonOverride> overrides = new List<ActionButtonOverride>(this.actionFilters ?? new ActionButtonOverride[0]);
                List<BaseActionTypeWrapper> sortedlist = new List<BaseActionTypeWrapper>();

                ActionButtonOverride filter;
                BaseActionTypeWrapper wrapped;
                // Headers are walked in fetched order, so the output follows loadedActions, not
                // ActionFilters. Each override is consumed by its first match: with overrides [A]
                // and two headers that both match A, only the first header is kept. Unmatched
                // headers are dropped, and this branch does not exclude navigate actions to the
                // current folder.
                foreach (ActionHeader action in this.loadedActions)
                {
                    filter = overrides.FirstOrDefault(f => f != null && f.IsMatch(action));

                    if (filter == null)
                        continue;

                    wrapped = new BaseActionTypeWrapper(action, filter);
                    overrides.Remove(filter);
                    sortedlist.Add(wrapped);
                }

                sorted = sortedlist;
            }
            else sorted = this.loadedActions.Where(a => a != null
                        && (!(a is NavigateActionHeader) || ((NavigateActionHeader)a).FolderId != this.folderId))
                        .Select(a => new BaseActionTypeWrapper(a, null));

            // Hands the selection to the UI-thread overload, which builds and lays out the
            // buttons.
            this.InitializePart(sorted, folderId);
        }

        private void InitializePart(IEnumerable<BaseActionTypeWrapper> actions, string folderId)
        {
            if (!SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("You can't call this method on a background thread.");

            List<ActionButton> primaryButtons = new List<ActionButton>();
            List<ActionButton> secondaryButtons = new List<ActionButton>();
            // Uncategorized actions share a button only when both SortIndex and Label match. All
            // actions with the same Category share one button labelled with the category and given
            // SortIndex 42024. Example: two actions in category 'Reports' plus one uncategorized
            // 'Edit' at index 3 give two groups, keyed (42024, 'Reports') and (3, 'Edit').
            var group = actions.Where(a => string.IsNullOrWhiteSpace(a.Category)).GroupBy(a => new Tuple<int, string>(a.SortIndex, a.Label))
                .Union(actions.Where(a => !string.IsNullOrWhiteSpace(a.Category))
                    .GroupBy(a => new Tuple<int, string>(42024, a.Category)));

            // Groups in which every action has DisplayType None, kept in encounter order as
            // candidates for the minimum counts.
            var unplaced = new Queue<IGrouping<Tuple<int, string>, BaseActionTypeWrapper>>();
            ActionButton button;
            foreach (var set in group)
            {
                button = new ActionButton();
                button.Info = new ActionButtonInfo()
                {
                    Actions = set.ToArray(),
                    EntityTypeName = typeof(Folder).FullName,
                    FolderId = folderId,
                    Label = set.Key.Item2,
                    SortIndex = set.Key.Item1
                };

                // All None defers the group. Any Primary makes the whole group primary even if its
                // other actions are secondary. Anything else is secondary.
                if (set.All(a => a.DisplayType == ActionDisplayType.None))
                {
                    // set it aside so it can be filled in if the minimum count isn't met.
                    unplaced.Enqueue(set);
                    continue;
                }
                else if (set.Any(a => a.DisplayType == ActionDisplayType.Primary))
                {
                    ThemeManager.SetStyleKey(button, "ActionButtonStyle");
                    primaryButtons.Add(button);
                }
                else
                {
                    ThemeManager.SetStyleKey(button, "ActionButtonSecondaryStyle");
                    secondaryButtons.Add(button);
                }
            }

            // add anything that wasn't placed to fill out the minimum, if necessary
            if (this.minPrimaryActions > primaryButtons.Count)
            {
                // Primaries are filled before secondaries from the same queue. With
                // minPrimaryActions 3, one primary button and four deferred groups, i runs 1 and
                // 2, promoting two groups and leaving two for the secondary minimum.
                for (int i = primaryButtons.Count; i < this.minPrimaryActions; i++)
                {
                    // Stops early once the queue is empty, so the minimum can be left unmet.
                    if (unplaced.Count == 0) { break; }

                    var set = unplaced.Dequeue();
                    button = new ActionButton();
                    button.Info = new ActionButtonInfo()
                    {
                        Actions = set.ToArray(),
                        EntityTypeName = typeof(Folder).FullName,
                        FolderId = folderId,
                        Label = set.Key.Item2,
                        SortIndex = set.Key.Item1
                    };

                    ThemeManager.SetStyleKey(button, "ActionButtonStyle");
                    primaryButtons.Add(button);
                }
            }

            if (this.minSecondaryActions > secondaryButtons.Count)
            {
                for (int i = secondaryButtons.Count; i < this.minSecondaryActions; i++)
                {
                    // Only what the primaries left is used here. Groups still queued afterwards
                    // get no button of their own and appear only in the 'All' button's list.
                    if (unplaced.Count == 0) { break; }

                    var set = unplaced.Dequeue();
                    button = new ActionButton();
                    button.Info = new ActionButtonInfo()
                    {
                        Actions = set.ToArray(),
                        EntityTypeName = typeof(Folder).FullName,
                        FolderId = folderId,
                        Label = set.Key.Item2,
                        SortIndex = set.Key.Item1
                    };

                    ThemeManager.SetStyleKey(button, "ActionButtonSecondaryStyle");
                    secondaryButtons.Add(button);
                }
            }

            // Order is rebuilt from scratch: primaries, then secondaries, then 'All'.
            this.actionsList.Clear();
            this.actionsList.AddRange(primaryButtons);
            this.actionsList.AddRange(secondaryButtons);

            // 'All' is built only when allactions has at least one action, and it carries every
            // one of them.
            if (this.allactions != null && this.allactions.Count() > 0)
            {
                ActionButton allbutton = new ActionButton();
                allbutton.Info = new ActionButtonInfo()
                {
                    Actions = this.allactions.ToArray(),
                    Label = "All",
                    FolderId = folderId,
                    EntityTypeName = typeof(Folder).FullName
                };
                allbutton.IsFirst = true;
                ThemeManager.SetStyleKey(allbutton, "ActionButtonAllStyle");
                allbutton.SortIndex = long.MaxValue;
                ActionBarPanel.SetIsFixed(allbutton, true);
                allbutton.MenuSide = Dock.Right;

                this.actionsList.Add(allbutton);

                // Stored so UpdateAllButton can apply ShowAllButton to this new button.
                this.allButton = allbutton;
            }

            this.stackPanel0.Children.Clear();
            this.stackPanel1.Children.Clear();

            // Same alternating layout as the design-mode path: even indexes in stackPanel0, odd
            // ones in stackPanel1.
            for (int i = 0; i < this.actionsList.Count; i++)
            {
                this.actionsList[i].Margin = new Thickness(5);

                StackPanel sp = new StackPanel();
                sp.HorizontalAlignment = HorizontalAlignment.Stretch;

                sp.Children.Add(this.actionsList[i]);

                if (i % 2 == 0)
                {
                    this.stackPanel0.Children.Add(sp);
                }
                else
                {
                    this.stackPanel1.Children.Add(sp);
                }
            }

            // New buttons start visible, so the ShowAllButton setting is applied again here.
            this.UpdateAllButton();
        }
    }
}
