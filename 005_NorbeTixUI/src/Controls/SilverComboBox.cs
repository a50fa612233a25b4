/*
 * A combo box built on SilverDropDown that shows the selected item as text and offers the items
 * either in a popup SilverComboDialog or, when incremental search is on, through a
 * SilverSuggestionBox attached to an editable text box. SelectedItem, SelectedIndex and
 * ItemsSource are kept in step by property callbacks and by writes that skip callbacks. Items are
 * matched by their display text, which comes from DisplayMemberPath or ToString. The
 * ignoreTextChanged counter makes the text box's change handler skip the change that the control's
 * own text writes cause, so only typing selects items. OnApplyTemplate reads
 * EnableIncrementalSearch to choose between text box and text block, and selection changes reach
 * listeners through SelectionChanged with the old and new item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NorbeTix.UI.Themes;
using System.Collections;
using System.Windows.Media;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// UpdateControlState switches between these two states whenever focus enters or leaves the
    /// control or any element inside it.
    /// </summary>
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    public class SilverComboBox : SilverDropDown
    {
        #region "Properties"

        /// <summary>
        /// Read only when the dialog is first created in ToggleDropDown, so later changes do not
        /// restyle a dialog that already exists.
        /// </summary>
        public static readonly DependencyProperty DialogStyleProperty =
              DependencyProperty.Register("DialogStyle", typeof(Style), typeof(SilverComboBox), null);

        /// <summary>
        /// Its callback finds the index by comparing display texts, refreshes the shown text and
        /// raises SelectionChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(SilverComboBox), new PropertyMetadata(null, OnSelectedItemChanged));

        /// <summary>
        /// A new source rebuilds the suggestions, rebinds an existing dialog and checks the typed
        /// text against the new items.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(SilverComboBox), new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// -1 means no selection; the callback turns an index into an item by walking ItemsSource.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(SilverComboBox), new PropertyMetadata(-1, OnSelectedIndexChanged));

        /// <summary>
        /// When null, items are shown and matched by ToString.
        /// </summary>
        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(SilverComboBox), null);

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(SilverComboBox), new PropertyMetadata(false, OnIsBusyChanged));

        public static readonly DependencyProperty AutoFilterSuggestionsProperty =
            DependencyProperty.Register("AutoFilterSuggestions", typeof(Boolean), typeof(SilverComboBox), new PropertyMetadata(true, OnAutoFilterSuggestionsChanged));

        public static readonly DependencyProperty HightlightPartialMatchesProperty = 
            DependencyProperty.Register("HightlightPartialMatches", typeof(Boolean), typeof(SilverComboBox), new PropertyMetadata(true, OnHightlightPartialMatchesChanged));

        /// <summary>
        /// When true, text that matches no item keeps the current selection, leaving the control
        /// restores the selected item's text, and the reset button restores rather than clears.
        /// </summary>
        public static readonly DependencyProperty IgnoreNullsProperty =
            DependencyProperty.Register("IgnoreNulls", typeof(Boolean), typeof(SilverComboBox), new PropertyMetadata(false));

        public static readonly DependencyProperty FocusedShadowColorProperty =
            DependencyProperty.Register("FocusedShadowColor", typeof(Color), typeof(SilverComboBox), new PropertyMetadata(Colors.Transparent));
        


        /// <summary>
        /// Null when the template has no PART_RootElement; RootElement then falls back to the
        /// control itself.
        /// </summary>
        private FrameworkElement rootElement;
        private TextBlock textBlock;

        /// <summary>
        /// Created on the first open and reused afterwards.
        /// </summary>
        private SilverComboDialog dialog;
        private ToggleButton dropDownButton;
        private Button resetButton;
        private Grid indicatorHost;
        private SilverSpinner busyIndicator;

        /// <summary>
        /// Set only in incremental-search mode; textBlock is used otherwise, and GetText, ClearText
        /// and UpdateText write to whichever exists.
        /// </summary>
        private TextBox textBox;
        private SilverSuggestionBox searchSuggestion;
        /// <summary>
        /// The suggestion last highlighted; it is kept until SuggestionBoxClicked commits it or it
        /// is replaced.
        /// </summary>
        private SuggestionEntity selectedSuggestion;
        /// <summary>
        /// Number of pending text-change events to skip. The increments only happen when it is
        /// zero, so it never exceeds one: UpdateText writes "Paris", the counter becomes 1, and the
        /// next TextChanged drops it to 0 without reselecting anything.
        /// </summary>
        private Int32 ignoreTextChanged = 0;

        private Boolean enableIncrementalSearch = false;
        /// <summary>
        /// True only while OnApplyTemplate runs; it stops UpdateText from moving the caret and
        /// stops the suggestion list from being refreshed.
        /// </summary>
        private Boolean isInitializing = false;
        /// <summary>
        /// Records, when Backspace is pressed, whether suggestions were open before the edit, so
        /// that OnKeyUp can close them afterwards.
        /// </summary>
        private Boolean shouldCloseSuggestions = false;

        /// <summary>
        /// Having a subscriber also replaces the built-in suggestion update after typing; see
        /// OnTextBoxTextChanged.
        /// </summary>
        public event EventHandler SilverComboTextBoxTextChangeEvent;
        public event SelectionChangedEventHandler SelectionChanged;

        #endregion

        #region "Core"

        /// <summary>
        /// The handlers are added with handledEventsToo set to true, so focus events from inner
        /// parts reach the control even after a child marks them handled.
        /// </summary>
        public SilverComboBox()
        {
            ThemeManager.SetStyleKey(this, "SilverComboBox");
            // The inner text box's focus changes are the control's, as in Silverlight.
            this.AddHandler(GotFocusEvent, new RoutedEventHandler((s, e) => this.UpdateControlState()), true);
            this.AddHandler(LostFocusEvent, new RoutedEventHandler((s, e) =>
            {
                // Focus moving to a suggestion item is ignored, so clicking a suggestion does not
                // restore the old text before it is committed; the control's own LostFocus is left
                // to OnLostFocus.
                if (e.OriginalSource != this && !(FocusManager.GetFocusedElement() is SuggestionListBoxItem))
                {
                    // Discards typed text that matched nothing by showing the selected item's text
                    // again.
                    if (this.IgnoreNulls)
                        this.UpdateDisplayedText();
                    this.UpdateControlState();
                }
            }), true);
        }

        #endregion

        #region "DialogStyle"

        public Style DialogStyle
        {
            get
            {
                return (Style)GetValue(DialogStyleProperty);
            }
            set
            {
                SetValue(DialogStyleProperty, value);
            }
        }

        #endregion

        #region "SelectedItem"

        public object SelectedItem
        {
            get
            {
                return GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// The index is found by text, so the first item with the same display text wins even if it
        /// is a different object. With items "A", "B", "A", selecting the third one stores index 0.
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverComboBox silverComboBox = d as SilverComboBox;

            if (silverComboBox == null)
                return;

            // Stays -1 when the new item is null, the source is null or no item has the same text.
            Int32 index = -1;

            if (e.NewValue != null)
            {
                String newText = silverComboBox.GetItemText(e.NewValue);

                if (silverComboBox.ItemsSource != null)
                {
                    Int32 i = -1;
                    foreach (Object item in silverComboBox.ItemsSource)
                    {
                        i += 1;

                        if (silverComboBox.GetItemText(item).Equals(newText))
                        {
                            index = i;
                            break;
                        }
                    }
                }
            }

            //NOTE: This check prevents infite loop when selecting an item from the edit textbox
            if (!d.AreHandlersSuspended())
                silverComboBox.UpdateDisplayedText();

            //NOTE: Clear the new index as well because the user can type a value that exists in the collection
            d.SetValueNoCallback(SelectedIndexProperty, index);

            // Raised on every change that goes through this callback, including clearing to null.
            silverComboBox.RaiseSelectedItemsChanged(e.OldValue, e.NewValue);
        }

        #endregion

        #region "ItemsSource"

        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverComboBox silverComboBox = d as SilverComboBox;

            if (silverComboBox == null)
                return;

            silverComboBox.UpdateItemsSource();
        }

        #endregion

        #region "SelectedIndex"

        public int SelectedIndex
        {
            get
            {
                return (Int32)GetValue(SelectedIndexProperty);
            }
            set
            {
                SetValue(SelectedIndexProperty, value);
            }
        }

        /// <summary>
        /// Returns early when ItemsSource is null, so an index set before the items arrive is not
        /// applied. A negative or out-of-range index selects null: with 3 items, index 5 clears the
        /// selection. Setting SelectedItem runs its callback, which recomputes the index by text,
        /// so with "A", "B", "A" an index of 2 ends up stored as 0.
        /// </summary>
        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverComboBox silverComboBox = d as SilverComboBox;

            if (silverComboBox == null)
                return;

            if (silverComboBox.ItemsSource == null)
                return;

            Object newValue = null;
            if ((Int32)e.NewValue > -1)
            {
                Int32 i = 0;
                foreach (Object item in silverComboBox.ItemsSource)
                {
                    if (i == (Int32)e.NewValue)
                    {
                        newValue = item;
                        break;
                    }

                    i += 1;
                }
            }

            // Goes through the property so the text, the index and SelectionChanged are all
            // updated.
            silverComboBox.SelectedItem = newValue;
        }

        #endregion

        #region "DisplayMemberPath"

        public String DisplayMemberPath
        {
            get
            {
                return (String)GetValue(DisplayMemberPathProperty);
            }
            set
            {
                SetValue(DisplayMemberPathProperty, value);
            }
        }

        #endregion

        #region "IsBusy"

        public bool IsBusy
        {
            get
            {
                return (bool)GetValue(IsBusyProperty);
            }
            set
            {
                SetValue(IsBusyProperty, value);
            }
        }

        /// <summary>
        /// Shows or hides the spinner built in OnApplyTemplate.
        /// </summary>
        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverComboBox silverComboBox = d as SilverComboBox;

            if (silverComboBox != null)
            {
                if (e.OldValue != e.NewValue)
                    silverComboBox.UpdateActivityIndicator();
            }
        }

        #endregion

        #region "AutoFilterSuggestions"

        public Boolean AutoFilterSuggestions
        {
            get
            {
                return (Boolean)this.GetValue(AutoFilterSuggestionsProperty);
            }
            set
            {
                this.SetValue(AutoFilterSuggestionsProperty, value);
            }
        }

        /// <summary>
        /// Forwarded only when a suggestion box exists; otherwise OnApplyTemplate copies the value
        /// when it creates one.
        /// </summary>
        private static void OnAutoFilterSuggestionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverComboBox silverComboBox = d as SilverComboBox;

            if (silverComboBox != null)
            {
                if (silverComboBox.searchSuggestion != null)
                    silverComboBox.searchSuggestion.FilterSuggestions = (Boolean)e.NewValue;
            }
        }

        #endregion

        #region "HightlightPartialMatches"

        public Boolean HightlightPartialMatches
        {
            get
            {
                return (Boolean)this.GetValue(HightlightPartialMatchesProperty);
            }
            set
            {
                this.SetValue(HightlightPartialMatchesProperty, value);
            }
        }

        /// <summary>
        /// Forwarded the same way as AutoFilterSuggestions.
        /// </summary>
        private static void OnHightlightPartialMatchesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverComboBox silverComboBox = d as SilverComboBox;

            if (silverComboBox != null)
            {
                if (silverComboBox.searchSuggestion != null)
                    silverComboBox.searchSuggestion.HightlightPartialMatches = (Boolean)e.NewValue;
            }
        }

        #endregion

        #region "IgnoreNulls"

        public Boolean IgnoreNulls
        {
            get
            {
                return (Boolean)GetValue(IgnoreNullsProperty);
            }
            set
            {
                SetValue(IgnoreNullsProperty, value);
            }
        }

        #endregion
        /// <summary>
        /// A plain field rather than a dependency property. Setting it to true switches the style
        /// key to the editable style; setting it to false leaves the style key unchanged.
        /// </summary>
        public Boolean EnableIncrementalSearch
        {
            get { return this.enableIncrementalSearch; }
            set
            {
                this.enableIncrementalSearch = value;
                this.UpdateStyle(value);
            }
        }

        #region "Layout"

        protected override void InitializeContent()
        {
            base.InitializeContent();

            // Hack to disable popup offset (fixes positioning problem on non-100% scaling)
            offsetLeft = offsetTop = Double.NaN;

            // Placement values for the base drop-down: aligned to the right and top, one unit
            // below, with the popup width matched to the control.
            offsetRight = 0;
            offsetBottom = 1;

            verticalAlignment = VerticalAlignment.Top;
            horizontalAlignment = HorizontalAlignment.Right;

            makeSameWidth = true;
        }

        /// <summary>
        /// Null until the drop-down is first opened.
        /// </summary>
        protected override FrameworkElement ContentElement
        {
            get { return dialog; }
        }

        protected override FrameworkElement RootElement
        {
            get { return rootElement != null ? rootElement : this; }
        }

        #endregion

        #region "Template"

        /// <summary>
        /// Handlers are detached from the previous template parts before new parts are looked up,
        /// so applying a template again does not subscribe twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            isInitializing = true;
            
            rootElement = GetTemplateChild("PART_RootElement") as FrameworkElement;

            if (dropDownButton != null)
                dropDownButton.Click -= OnDropDownButtonClick;

            dropDownButton = GetTemplateChild("PART_DropDownButton") as ToggleButton;

            if (dropDownButton != null)
                dropDownButton.Click += OnDropDownButtonClick;

            #region "EDITABLE COMBO CONTROLS"

            // Editable mode builds a fresh suggestion box, showing at most 10 results, for each
            // text box the template supplies. The old box's callbacks are cleared first so it can
            // no longer commit into this control.
            if (this.EnableIncrementalSearch)
            {
                if (this.searchSuggestion != null)
                {
                    this.searchSuggestion.SelectionAction = null;
                    this.searchSuggestion.Clicked = null;
                }

                if (this.textBox != null)
                {
                    this.textBox.TextChanged -= this.OnTextBoxTextChanged;
                    this.textBox.KeyUp -= this.OnSearchTextBoxKeyUp;
                }

                this.textBox = this.GetTemplateChild("PART_TextBox") as TextBox;

                if (this.textBox != null)
                {
                    this.textBox.TextChanged += this.OnTextBoxTextChanged;
                    this.textBox.KeyUp += this.OnSearchTextBoxKeyUp;

                    this.searchSuggestion = new SilverSuggestionBox() { DetailedMode = false, LimitResults = 10 };
                    this.searchSuggestion.SetAttachedSearchControl(this.textBox, true, 0d);
                }

                if (this.searchSuggestion != null)
                {
                    this.searchSuggestion.SelectionAction = this.SuggestionBoxSelectionHandler;
                    this.searchSuggestion.Clicked = this.SuggestionBoxClicked;
                    this.searchSuggestion.AutoClose = true;
                    this.searchSuggestion.FilterSuggestions = this.AutoFilterSuggestions;
                    this.searchSuggestion.HightlightPartialMatches = this.HightlightPartialMatches;
                }
            }
            else
            {
                this.textBlock = GetTemplateChild("PART_TextBlock") as TextBlock;
            }

            if (this.resetButton != null)
                this.resetButton.Click -= this.OnResetButtonClick;

            this.resetButton = GetTemplateChild("PART_ResetButton") as Button;

            if (this.resetButton != null)
                this.resetButton.Click += this.OnResetButtonClick;

            // The old spinner is removed from the old host before a new one is created for the new
            // host.
            if (this.indicatorHost != null)
            {
                this.indicatorHost.Children.Clear();
                this.busyIndicator = null;
            }

            this.indicatorHost = GetTemplateChild("PART_IndicatorHost") as Grid;

            if (this.indicatorHost != null)
            {
                this.busyIndicator = new SilverSpinner();
                ThemeManager.SetStyleKey(this.busyIndicator, "DesignerSilverSpinner");
                this.indicatorHost.Children.Add(this.busyIndicator);
                this.UpdateActivityIndicator();
            }

            #endregion

            // Arms the counter so the text written next is not taken as typing; UpdateText adds
            // only when the counter is zero, so it stays at one.
            if (SelectedItem != null)
            {
                if (ignoreTextChanged == 0)
                    ignoreTextChanged += 1;
            }
            UpdateDisplayedText();

            // Passing isInitializing keeps the list from opening while the template is applied.
            this.SetupSuggestionDataItems(isInitializing: true);

            isInitializing = false;
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Returns an empty string when nothing is selected.
        /// </summary>
        public String GetSelectedItemText()
        {
            return this.GetItemText(this.SelectedItem);
        }

        /// <summary>
        /// Returns an empty string when the template supplied neither part.
        /// </summary>
        public String GetText()
        {
            if (this.textBlock != null)
                return this.textBlock.Text;
            else if (this.textBox != null)
                return this.textBox.Text;

            return String.Empty;
        }

        public void ClearText()
        {
            if (this.textBlock != null)
                this.textBlock.Text = String.Empty;
            else if (this.textBox != null)
                this.textBox.Text = String.Empty;
        }

        /// <summary>
        /// Null gives an empty string. With DisplayMemberPath set, the member's value goes through
        /// Convert.ToString, which also turns a null value into an empty string.
        /// </summary>
        private String GetItemText(Object item)
        {
            String result = String.Empty;

            if (item != null)
            {
                result = this.DisplayMemberPath != null ? System.Convert.ToString(item.GetValue(this.DisplayMemberPath)) : item.ToString();
            }

            return result;
        }

        private void UpdateStyle(Boolean isEnableIncrementalSearch)
        {
            if (isEnableIncrementalSearch)
                ThemeManager.SetStyleKey(this, "EditableSilverComboBox");
        }

        #endregion

        #region "Events"

        #region "Editable textbox events"

        // On WPF the editable text box handles Down and Backspace itself, so they are seen before it.
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (this.searchSuggestion != null && !this.searchSuggestion.AreSuggestionsVisible)
            {
                if (e.Key == Key.F4)
                {
                    this.ToggleDropDown();
                    e.Handled = true;
                }

                if (e.Key == Key.Down && !this.shown)
                {
                    this.ToggleDropDown();
                    e.Handled = true;
                }
            }

            // Escape is not marked handled here, so it still reaches other handlers.
            if (e.Key == Key.Escape)
            {
                if (this.searchSuggestion != null && this.searchSuggestion.AreSuggestionsVisible)
                    this.searchSuggestion.HideSuggestions();
            }

            if (e.Key == Key.Back)
            {
                // Read before the key edits the text, because the edit itself can open the
                // suggestions.
                this.shouldCloseSuggestions = this.searchSuggestion != null && this.searchSuggestion.AreSuggestionsVisible;
            }
        }

        /// <summary>
        /// Backspace closes suggestions that were already open before it was pressed, and closes an
        /// open drop-down.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            if (e.Key == Key.Back)
            {
                if (this.shouldCloseSuggestions)
                {
                    this.searchSuggestion.HideSuggestions();
                    this.shouldCloseSuggestions = false;
                    e.Handled = true;
                }

                if (this.shown)
                {
                    this.CloseDropDown();
                    e.Handled = true;
                }
            }
        }

        #endregion

        #region "Suggestions events"

        /// <summary>
        /// Only remembers the entity; committing happens in SuggestionBoxClicked, on click or
        /// Enter.
        /// </summary>
        private void SuggestionBoxSelectionHandler(SilverLayer layer, SuggestionEntity entity)
        {
            this.selectedSuggestion = entity;
        }

        /// <summary>
        /// Commits the highlighted suggestion. The item is stored without a callback, so the index
        /// and the text are refreshed here instead. SelectionChanged then receives
        /// the old and new items. searchSuggestion must exist, since it is
        /// hidden even when nothing was chosen.
        /// </summary>
        private void SuggestionBoxClicked()
        {
            if (this.textBox != null && this.selectedSuggestion != null)
            {
                String oldValue = this.GetSelectedItemText();
                String newValue = this.GetItemText(this.selectedSuggestion.Tag);

                // With the same text, the selection is kept and only the shown text is restored,
                // for example after a partial entry.
                if (oldValue.Equals(newValue))
                {
                    this.UpdateDisplayedText();
                }
                else
                {
                    Object oldItem = this.SelectedItem;
                    this.SetValueNoCallback(SelectedItemProperty, this.selectedSuggestion.Tag);

                    Int32 index = -1;
                    Int32 i = -1;
                    // Unlike OnSelectedItemChanged, this matches the object itself, so of two
                    // items with equal text the chosen one gets its own index.
                    foreach (Object item in this.ItemsSource ?? new IEnumerable[] { })
                    {
                        i += 1;

                        if (Object.Equals(item, this.selectedSuggestion.Tag))
                        {
                            index = i;
                            break;
                        }
                    }
                    this.SetValueNoCallback(SelectedIndexProperty, index);

                    this.UpdateDisplayedText();

                    this.RaiseSelectedItemsChanged(oldItem, this.selectedSuggestion.Tag);
                }

                this.selectedSuggestion = null;
                // Focus goes back to the text box so typing can continue.
                this.textBox.Focus();
            }

            this.searchSuggestion.HideSuggestions();
        }

        /// <summary>
        /// Looks for the first item whose display text equals the typed text exactly, case
        /// included. With items "Bob" and "Bo", typing "Bo" selects index 1, while "B" matches
        /// nothing. Writes skip callbacks, so no SelectionChanged is raised and the text is left as
        /// typed. Returns true only when the selection was set to null. Returns false when nothing
        /// was written, either because IgnoreNulls kept the old selection or because resetIfSame is
        /// false and the result equals the current item.
        /// </summary>
        private Boolean UpdateSelectedItem(Boolean resetIfSame = true)
        {
            if (this.textBox == null)
                return false;

            Int32 index = -1;
            Object selectedItem = null;

            String text = this.GetText();
            if (!String.IsNullOrEmpty(text))
            {
                if (this.ItemsSource != null)
                {
                    Int32 i = -1;
                    foreach (Object item in this.ItemsSource)
                    {
                        i += 1;

                        if (text.Equals(this.GetItemText(item)))
                        {
                            selectedItem = item;
                            index = i;
                            break;
                        }
                    }
                }
            }

            // IgnoreNulls keeps the previous selection when the text matches no item.
            if (selectedItem == null && this.IgnoreNulls)
                return false;

            if (!resetIfSame && Object.Equals(this.SelectedItem, selectedItem))
                return false;

            this.SetValueNoCallback(SelectedItemProperty, selectedItem);
            this.SetValueNoCallback(SelectedIndexProperty, index);

            if (selectedItem == null)
                return true;

            return false;
        }

        /// <summary>
        /// Items with an empty display text are left out of the suggestions. New items refresh a
        /// list that is open; a closed one stays closed.
        /// </summary>
        private void SetupSuggestionDataItems(Boolean isInitializing = false)
        {
            if (this.searchSuggestion == null)
                return;

            // A null ItemsSource leaves the suggestion list empty.
            this.searchSuggestion.DataItems.Clear();

            foreach (Object item in this.ItemsSource ?? new IEnumerable[] { })
            {
                String entityName = this.GetItemText(item);

                if (!String.IsNullOrEmpty(entityName))
                    this.searchSuggestion.DataItems.Add(new SuggestionEntity() { EntityName = entityName, Tag = item });
            }

            if (!isInitializing && this.searchSuggestion.AreSuggestionsVisible)
            {
                this.UpdateSuggestions();
            }
        }

        /// <summary>
        /// With nothing selected the suggestions are always shown. When the text still equals the
        /// selected item's text, they stay open only if more than one entry matches. If "Paris" is
        /// selected and both "Paris" and "Paris Orly" match, the list shows; with only "Paris" it
        /// hides. Edited text shows the list when anything matches and hides it otherwise.
        /// </summary>
        private void UpdateSuggestions()
        {
            if (this.SelectedItem == null)
            {
                this.searchSuggestion.ShowSuggestions();
            }
            else
            {
                Int32 count = this.searchSuggestion.CountMatches();

                if (this.GetSelectedItemText().Equals(this.GetText()))
                {
                    if (count > 1)
                        this.searchSuggestion.ShowSuggestions();
                    else if (this.searchSuggestion.AreSuggestionsVisible)
                        this.searchSuggestion.HideSuggestions();
                }
                else if (count > 0)
                {
                    this.searchSuggestion.ShowSuggestions();
                }
                else
                {
                    this.searchSuggestion.HideSuggestions();
                }
            }
        }

        #endregion

        #region "TextBox events"

        /// <summary>
        /// Skips events while handlers are suspended on the sender. Otherwise it consumes one
        /// pending self-caused change; any remaining change is treated as typing.
        /// </summary>
        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            DependencyObject dependencyObject = sender as DependencyObject;

            if (dependencyObject != null)
            {
                if (dependencyObject.AreHandlersSuspended())
                    return;
            }

            if (ignoreTextChanged > 0)
            {
                ignoreTextChanged -= 1;
            }
            else
            {
                // Emptied text clears the selection through the property, so the callback runs and
                // SelectionChanged is raised. Any other text is matched silently by
                // UpdateSelectedItem.
                if (!this.IgnoreNulls && String.IsNullOrEmpty(this.textBox.Text))
                    this.SelectedItem = null;
                else
                    this.UpdateSelectedItem();

                // A subscriber to SilverComboTextBoxTextChangeEvent takes the place of the
                // built-in suggestion update: the list is hidden and the event is raised instead.
                if (this.CanRaiseTextChangedEvent())
                {
                    this.searchSuggestion.HideSuggestions();
                    this.RaiseTextChangedEvent();
                }
                else
                {
                    this.UpdateSuggestions();
                }
            }
        }

        /// <summary>
        /// Enter commits only while suggestions are visible, and is then marked handled.
        /// </summary>
        private void OnSearchTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (this.searchSuggestion != null && this.searchSuggestion.AreSuggestionsVisible)
                {
                    this.SuggestionBoxClicked();
                    e.Handled = true;
                }
            }
        }

        #endregion

        #region "Reset events"

        /// <summary>
        /// Also called by UpdateItemsSource with null arguments. With IgnoreNulls it only restores
        /// the selected item's text. Otherwise clearing SelectedItem raises SelectionChanged and
        /// empties the text.
        /// </summary>
        private void OnResetButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.IgnoreNulls)
            {
                if (this.SelectedItem != null)
                    this.UpdateText(this.GetSelectedItemText());
            }
            else
            {
                this.SelectedItem = null;

                if (this.textBox != null)
                    this.textBox.Text = String.Empty;

                if (this.CanRaiseTextChangedEvent())
                    this.RaiseTextChangedEvent();
            }
        }

        #endregion

        /// <summary>
        /// Old and new items are each wrapped in a one-element list, null included. The args carry
        /// Selector.SelectionChangedEvent, but they are delivered through this CLR event, not
        /// routed.
        /// </summary>
        private void RaiseSelectedItemsChanged(Object oldValue, Object newValue)
        {
            if (this.SelectionChanged != null)
                this.SelectionChanged(this, new SelectionChangedEventArgs(System.Windows.Controls.Primitives.Selector.SelectionChangedEvent, new[] { oldValue }.ToList(), new[] { newValue }.ToList()));
        }

        private Boolean CanRaiseTextChangedEvent()
        {
            return this.SilverComboTextBoxTextChangeEvent != null;
        }

        private void RaiseTextChangedEvent()
        {
            if (this.SilverComboTextBoxTextChangeEvent != null)
                this.SilverComboTextBoxTextChangeEvent(this, EventArgs.Empty);
        }

        #region "Dropdown events"

        private void OnDropDownButtonClick(object sender, RoutedEventArgs e)
        {
            ToggleDropDown();
        }

        /// <summary>
        /// The first open creates the dialog and binds the data. Later opens only reselect the
        /// current SelectedItem, because item changes are rebound by UpdateItemsSource. The list
        /// box is focused so the keyboard works in it at once; on the first open it may still be
        /// null until the dialog's template is applied.
        /// </summary>
        private void ToggleDropDown()
        {
            if (!shown)
            {
                if (dialog == null)
                {
                    dialog = new SilverComboDialog();
                    dialog.Owner = this;
                    dialog.Style = DialogStyle;
                    dialog.RefreshData();
                }
                else
                {
                    dialog.RefreshSelection();
                }

                OpenDropDown();

                if (dialog.listBox != null)
                {
                    dialog.listBox.Focus();
                }
            }
            else
            {
                CloseDropDown();
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            this.UpdateControlState();
        }

        /// <summary>
        /// When focus moves into the suggestion list, the base handler and the state update are
        /// both skipped, so the control stays in the Focused state.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            Object focusedElement = FocusManager.GetFocusedElement();
            if (!(focusedElement is SuggestionListBoxItem))
            {
                if (this.IgnoreNulls)
                    this.UpdateDisplayedText();

                base.OnLostFocus(e);
                this.UpdateControlState();
            }
        }

        /// <summary>
        /// Returns focus to the text box so the user can keep typing after the popup closes.
        /// </summary>
        protected override void OnDropDownClosed()
        {
            base.OnDropDownClosed();
            if (this.textBox != null)
            {
                this.textBox.Focus();
            }
        }

        private void UpdateDisplayedText()
        {
            this.UpdateText(this.GetSelectedItemText());
        }

        /// <summary>
        /// The text box is written only when its text differs. The counter is armed so the
        /// resulting change is not treated as typing. The caret goes to the end of non-empty text,
        /// except while the template is being applied.
        /// </summary>
        private void UpdateText(String text)
        {
            if (this.textBlock != null)
                this.textBlock.Text = text;

            if (this.textBox != null)
            {
                if (this.textBox.Text != text)
                {
                    this.textBox.SetValueNoCallback(TextBox.TextProperty, text);

                    if (this.ignoreTextChanged == 0)
                        this.ignoreTextChanged += 1;

                    if (!String.IsNullOrEmpty(text) && !isInitializing)
                        this.textBox.Select(text.Length, 0);
                }
            }
        }

        /// <summary>
        /// Order matters: suggestions and the dialog are rebuilt first, then the typed text is
        /// checked against the new items. If "B" was selected and the new source lacks "B", nothing
        /// matches, UpdateSelectedItem returns true and the reset clears the selection. Without a
        /// text box, UpdateSelectedItem returns false and nothing is reset.
        /// </summary>
        private void UpdateItemsSource()
        {
            this.SetupSuggestionDataItems();

            if (this.dialog != null)
                this.dialog.RefreshData();

            if (UpdateSelectedItem(false))
                OnResetButtonClick(this, null);
        }

        /// <summary>
        /// Shows and spins the busy indicator while IsBusy is true, and stops and collapses it
        /// otherwise.
        /// </summary>
        private void UpdateActivityIndicator()
        {
            if (this.indicatorHost == null && this.busyIndicator == null)
                return;

            if (this.IsBusy)
            {
                this.indicatorHost.Visibility = Visibility.Visible;
                this.busyIndicator.IsSpinning = true;
            }
            else
            {
                this.busyIndicator.IsSpinning = false;
                this.indicatorHost.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #endregion

        #region "Focused status"

        public Color FocusedShadowColor
        {
            get
            {
                return (Color)GetValue(FocusedShadowColorProperty);
            }
            set
            {
                SetValue(FocusedShadowColorProperty, value);
            }
        }

        #region "Visual state"

        /// <summary>
        /// Starts null, so the first UpdateControlState always moves to a state; afterwards a
        /// repeated state is not reapplied.
        /// </summary>
        private String lastVisualState;

        private void UpdateControlState()
        {
            String visualState = this.HasFocus() ? "Focused" : "Unfocused";
            if (this.lastVisualState != visualState)
            {
                this.lastVisualState = visualState;
                VisualStateManager.GoToState(this, this.lastVisualState, true);
            }
        }

        /// <summary>
        /// True when the focused element is the control itself or has the control among its visual
        /// ancestors.
        /// </summary>
        private Boolean HasFocus()
        {
            Boolean result = false;

            FrameworkElement focusedElement = FocusManager.GetFocusedElement() as FrameworkElement;
            if (focusedElement != null)
            {
                result = this.Equals(focusedElement) || focusedElement.GetVisualAncestors().Contains(this);
            }

            return result;
        }

        #endregion

        #endregion
    }
}
