/*
 * Renders one submenu entry, a normal item, an indicator for overflowing items or a separator, and
 * turns mouse input on its template into visual states and actions. ViewType picks the style key
 * that the owning SubmenuControl supplies. Mouse events come from the template's Hightlighter
 * part. A press inside the visible ChildrenIndicator part toggles a context menu built from the
 * model's submenu items. A release elsewhere either raises MenuItemClick, falling back to
 * Model.Clicked, or asks the owner to show options. The suspendMouseEvents flag is shared by
 * selection, the children menu and UpdateVisualState: while it is set, the mouse state group is
 * frozen, and the menu's MenuHidden handler releases it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using MenuItem = NorbeTix.UI.Controls.MenuItem;

namespace Welnotec.Host.Views
{
    /// <summary>
    /// Decides both the style key taken from the owner and what a release on the item does: Normal
    /// clicks, ItemsIndicator opens options, Separator does neither.
    /// </summary>
    public enum SubmenuItemViewType
    {
        Normal,
        ItemsIndicator,
        Separator
    }

    [TemplateVisualState(GroupName = "Selection", Name = "Normal")]
    [TemplateVisualState(GroupName = "Selection", Name = "Selected")]
    [TemplateVisualState(GroupName = "Selection", Name = "Hover")]
    public class SubmenuItemView : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// When a handler is attached, it replaces the model's own Clicked call when a normal item
        /// is released.
        /// </summary>
        public event EventHandler<SubmenuItemViewEventArgs> MenuItemClick;

        private MenuItem model;
        private SubmenuItemViewType viewType = SubmenuItemViewType.Normal;

        /// <summary>
        /// Supplies the style keys and the show and hide options handlers; with the parameterless
        /// constructor it stays null, which leaves styling and options inert.
        /// </summary>
        private SubmenuControl owner;
        protected FrameworkElement childrenIndicator;
        protected FrameworkElement nodeHightlighter;

        /// <summary>
        /// Last state names sent to the VisualStateManager for each group, so GoToState runs only
        /// when a group's state actually changes.
        /// </summary>
        private string lastMouseState;
        private bool selected;
        /// <summary>
        /// While true, UpdateVisualState leaves the mouse state group unchanged; it is set on
        /// selection or when a children menu opens, and cleared on deselection, when the menu hides
        /// or when no menu could be built.
        /// </summary>
        private bool suspendMouseEvents;

        private string lastSelectionState;
        /// <summary>
        /// The children menu opened from this item, kept so that a second press on the indicator
        /// hides it instead of opening another.
        /// </summary>
        private ContextMenuView contextMenuView;

        public SubmenuItemView() : base() { }
        public SubmenuItemView(SubmenuControl owner) : this()
        {
            this.owner = owner;
        }

        public SubmenuControl Owner
        {
            get { return owner; }
        }

        public SubmenuItemViewType ViewType
        {
            get { return viewType; }
            set
            {
                viewType = value; 
                // Restyles on every assignment, even when the type is unchanged.
                UpdateStyle();
            }
        }

        public bool IsSelected
        {
            get { return this.selected; }
            set
            {
                if (this.selected != value)
                {
                    this.selected = value;
                    // setting this to true means the MouseOut visual never gets hit..
                    if (this.selected)
                    {
                        this.suspendMouseEvents = true;
                    }
                    else
                    {
                        this.suspendMouseEvents = false;
                        // Deselection also asks the owner to close any options menu shown for this
                        // item.
                        this.HideOptions();
                    }
                    this.OnPropertyChanged("IsSelected");
                    this.UpdateVisualState();
                }
            }
        }

        public MenuItem Model
        {
            get { return this.model; }
            set
            {
                this.model = value;
                this.OnPropertyChanged("Model");
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.childrenIndicator = this.GetTemplateChild("ChildrenIndicator") as FrameworkElement;
            FrameworkElement hightlighter = this.GetTemplateChild("Hightlighter") as FrameworkElement;
            // Handlers are moved only when the part instance changes, and the old part is unhooked
            // first, so a reapplied template leaves no duplicate or stale subscriptions; without a
            // Hightlighter part the item receives no mouse input.
            if (this.nodeHightlighter != hightlighter)
            {
                if (this.nodeHightlighter != null)
                {
                    this.nodeHightlighter.MouseEnter -= OnNodeHighlighterMouseEnter;
                    this.nodeHightlighter.MouseLeave -= OnNodeHighlighterMouseLeave;
                    this.nodeHightlighter.MouseLeftButtonDown -= OnNodeHightlighterMouseLeftButtonDown;
                    this.nodeHightlighter.MouseLeftButtonUp -= OnNodeHightlighterMouseLeftButtonUp;
                }

                this.nodeHightlighter = hightlighter;

                if (this.nodeHightlighter != null)
                {
                    this.nodeHightlighter.MouseEnter += OnNodeHighlighterMouseEnter;
                    this.nodeHightlighter.MouseLeave += OnNodeHighlighterMouseLeave;
                    this.nodeHightlighter.MouseLeftButtonDown += OnNodeHightlighterMouseLeftButtonDown;
                    this.nodeHightlighter.MouseLeftButtonUp += OnNodeHightlighterMouseLeftButtonUp;
                }
            }

            // Pushes the current states into the visuals of the new template.
            this.UpdateVisualState();
        }

        public bool IsMouseOver { get; set; }
        public bool IsMouseDown { get; set; }

        private void OnNodeHighlighterMouseEnter(object sender, MouseEventArgs e)
        {
            this.IsMouseOver = true;
            this.UpdateVisualState();
        }

        private void OnNodeHighlighterMouseLeave(object sender, MouseEventArgs e)
        {
            this.IsMouseOver = false;
            this.UpdateVisualState();
        }

        private void OnNodeHightlighterMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.IsMouseDown = true;
            this.UpdateVisualState();
            GlobalPoint point = new GlobalPoint(e);
            bool openDialog = false;

            // The press counts as opening the children menu only if the indicator exists, is
            // visible and contains the pointer.
            openDialog |= this.childrenIndicator != null && this.childrenIndicator.Visibility == Visibility.Visible && point.IsInside(this.childrenIndicator);

            if (openDialog)
            {
                // Freezes the mouse visuals before ShowChildrenMenu, which clears the flag again
                // if it closes the menu or finds no child items.
                this.suspendMouseEvents = true;
                this.ShowChildrenMenu();
            }
        }

        private void OnNodeHightlighterMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.IsMouseDown = false;
            this.UpdateVisualState();
            GlobalPoint point = new GlobalPoint(e);
            bool openDialog = false;

            // A release inside the visible indicator belongs to the children menu that was toggled
            // on press, so it neither clicks nor shows options.
            openDialog |= this.childrenIndicator != null && this.childrenIndicator.Visibility == Visibility.Visible && point.IsInside(this.childrenIndicator);

            if (!openDialog)
            {
                // Separators match neither branch, so releasing on one does nothing.
                if (this.ViewType == SubmenuItemViewType.ItemsIndicator)
                {
                    this.ShowOptions();
                }
                else if (this.ViewType == SubmenuItemViewType.Normal)
                {
                    if (this.MenuItemClick != null)
                        this.MenuItemClick(this, new SubmenuItemViewEventArgs(this));
                    else
                        this.Model.Clicked();
                }
            }
        }

        private void UpdateVisualState()
        {
            // Selection wins over hover, so a selected item under the mouse stays Selected; the
            // mouse group likewise ranks MouseDown above MouseOver above MouseOut.
            string selectionState = this.selected ? "Selected" : this.IsMouseOver ? "MouseOver" : "Normal";
            if (selectionState != this.lastSelectionState)
            {
                this.lastSelectionState = selectionState;
                VisualStateManager.GoToState(this, this.lastSelectionState, true);
            }

            if (!this.suspendMouseEvents)
            {
                string state = this.IsMouseDown ? "MouseDown" : this.IsMouseOver ? "MouseOver" : "MouseOut";
                if (state != this.lastMouseState)
                {
                    this.lastMouseState = state;
                    VisualStateManager.GoToState(this, this.lastMouseState, true);
                }
            }
        }

        private void UpdateStyle()
        {
            // Without an owner no style key is set, and the control keeps whatever style it has.
            if (this.owner != null)
            {
                if (this.viewType == SubmenuItemViewType.ItemsIndicator)
                    ThemeManager.SetStyleKey(this, this.owner.MoreItemsIndicatorStyleKey);
                else if (this.viewType == SubmenuItemViewType.Separator)
                    ThemeManager.SetStyleKey(this, this.owner.SeparatorStyleKey);
                else
                    ThemeManager.SetStyleKey(this, this.owner.ItemStyleKey);
            }
        }

        private bool CanShowOptions
        {
            get { return this.owner != null && this.owner.ShowOptionsHandler != null; }
        }

        private void ShowOptions()
        {
            if (this.owner != null && this.owner.ShowOptionsHandler != null)
                this.owner.ShowOptionsHandler(this);
        }

        private void HideOptions()
        {
            if (this.owner != null && this.owner.HideOptionsHandler != null)
                this.owner.HideOptionsHandler(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ShowChildrenMenu()
        {
            var menu = this.contextMenuView;
            // A second press while the menu is showing hides it and clears the stored reference,
            // so the next press builds a fresh menu.
            if (menu != null && menu.IsShown)
            {
                this.suspendMouseEvents = false;
                menu.Hide();
                this.contextMenuView = null;
                this.UpdateVisualState();
            }
            else
            {
                menu = this.CreateChildrenContextMenu();
                if (menu == null)
                {
                    // No child items means nothing to open, so the suspension set by the caller is
                    // lifted here.
                    this.suspendMouseEvents = false;
                    this.UpdateVisualState();
                    return;
                }
                // However the menu closes, its MenuHidden event unfreezes the mouse visuals and
                // refreshes them.
                menu.MenuHidden += (ContextMenuView o, ContextMenuHiddenEventArgs e) =>
                    {
                        this.suspendMouseEvents = false;
                        this.UpdateVisualState();
                    };
                this.contextMenuView = menu;
                menu.Show();
            }
        }

        private ContextMenuView CreateChildrenContextMenu()
        {
            ContextMenuItem[] items = this.Model.BuildSubMenuItems();

            if (items.Length == 0)
                return null;

            // A string Tag, when not empty, becomes the menu's style key; otherwise the menu keeps
            // its default style.
            string styleKey = this.Tag as string;

            ContextMenuView menu = new ContextMenuView(items);
            if (!string.IsNullOrEmpty(styleKey))
                ThemeManager.SetStyleKey(menu, styleKey);

            this.SetMenuViewProperties(menu);
            return menu;
        }

        /// <summary>
        /// Overridable placement: the base anchors the menu to the children indicator at the given
        /// offsets, aligned left and top, with automatic close and hide; it changes nothing when
        /// the template has no indicator.
        /// </summary>
        protected virtual void SetMenuViewProperties(ContextMenuView contextMenuView)
        {
            if (this.childrenIndicator != null)
            {
                contextMenuView.StickTo = GlobalRelativePoint.Create(this.childrenIndicator, double.NaN, double.NaN, -16, 0);
                contextMenuView.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                contextMenuView.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                contextMenuView.AutoCloseMenu = true;
                contextMenuView.AutoHideMenu = true;
                contextMenuView.MenuCorners = Corners.All;
            }
        }
    }

    /// <summary>
    /// Carries the item view that raised MenuItemClick, so handlers can reach its Model and Owner.
    /// </summary>
    public class SubmenuItemViewEventArgs : EventArgs
    {
        public SubmenuItemViewEventArgs() { }
        public SubmenuItemViewEventArgs(SubmenuItemView view)
        {
            this.View = view;
        }
        public SubmenuItemView View { get; set; }
    }
    /// <summary>
    /// Wraps a menu model item rather than its view.
    /// </summary>
    public class SubmenuItemEventArgs : EventArgs
    {
        public SubmenuItemEventArgs() { }
        public SubmenuItemEventArgs(MenuItem item)
        {
            this.Item = item;
        }
        public MenuItem Item { get; set; }
    }
}
