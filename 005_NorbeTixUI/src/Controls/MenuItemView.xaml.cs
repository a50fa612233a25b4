/*
 * A visual control for one MenuItem inside a MenuView. It takes mouse input from the template part
 * "Hightlighter" and drives two sets of visual states, one for selection and one for the mouse. A
 * left press either selects the view through its owning MenuView or toggles a popup
 * ContextMenuView listing the item's children. The suspendMouseEvents flag freezes mouse-state
 * updates while the view is selected or its popup is open. Selection is shared with MenuView,
 * whose SelectedItem setter clears the previously selected view.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Themes;

using System.Windows;

namespace NorbeTix.UI.Controls
{
    [TemplateVisualState(GroupName = "Selection", Name = "Normal")]
    [TemplateVisualState(GroupName = "Selection", Name = "Selected")]
    [TemplateVisualState(GroupName = "Selection", Name = "Hover")]
    public partial class MenuItemView : ContentControl, INotifyPropertyChanged
    {

        protected MenuItem item;
        private MenuView menu;
        private ContextMenuView contextMenuView;
        protected FrameworkElement childrenIndicator;
        protected FrameworkElement nodeHightlighter;
        /// <summary>
        /// Last states sent to VisualStateManager, cached so GoToState is only called when a state
        /// actually changes.
        /// </summary>
        private string lastSelectionState;
        private string lastMouseState;

        private Boolean selected = false;

        /// <summary>
        /// While true, UpdateVisualState leaves the mouse state unchanged; it is set on selection
        /// or when the popup opens, and cleared on deselection or when the popup hides.
        /// </summary>
        private bool suspendMouseEvents = false;

        #region Ctors

        public MenuItemView()
        {
            this.IsSelectable = true;
            InitializeComponent();
        }

        /// <summary>
        /// Both arguments are required because SetStyleKey and the click handlers dereference them.
        /// </summary>
        public MenuItemView(MenuView menu, MenuItem item)
            : this()
        {
            if (menu == null)
                throw new ArgumentNullException("menu");
            if (item == null)
                throw new ArgumentNullException("item");

            this.item = item;
            this.menu = menu;
            this.IsSelectable = item.IsSelectable;
            this.SetStyleKey();
        }

        #endregion

        public MenuItem Item
        {
            get { return item; }
        }

        public Boolean IsSelected
        {
            get { return selected; }
            set
            {
                if (selected == value) return;
                selected = value;

                // Registering with the menu makes it deselect the previously selected view. If the
                // menu already points at this view, its equality check stops the call there, so
                // the two setters do not loop.
                if (selected)
                {
                    this.suspendMouseEvents = true;
                    if (this.menu != null)
                    {
                        this.menu.SelectedItem = this;
                    }
                }
                else
                {
                    this.suspendMouseEvents = false;
                }

                this.OnPropertyChanged("IsSelected");
                this.UpdateVisualState();
            }
        }

        public Boolean IsSelectable { get; set; }

        #region Visual State

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(String propertyName)
        {
            var action = PropertyChanged;
            if (action != null)
            {
                action(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.childrenIndicator = GetTemplateChild("ChildrenIndicator") as FrameworkElement;

            var hl = GetTemplateChild("Hightlighter") as FrameworkElement;

            // Detaches handlers from a previous highlighter before attaching to the new one. This
            // way a re-applied template neither leaves handlers on the old element nor subscribes
            // twice.
            if (this.nodeHightlighter != hl)
            {
                if (this.nodeHightlighter != null)
                {
                    this.nodeHightlighter.MouseEnter -= this.OnNodeHighlighterMouseEnter;
                    this.nodeHightlighter.MouseLeave -= this.OnNodeHighlighterMouseLeave;
                    this.nodeHightlighter.MouseLeftButtonDown -= this.OnNodeHightlighterMouseLeftButtonDown;
                    this.nodeHightlighter.MouseLeftButtonUp -= this.OnNodeHightlighterMouseLeftButtonUp;
                }

                this.nodeHightlighter = hl;

                if (this.nodeHightlighter != null)
                {
                    this.nodeHightlighter.MouseEnter += this.OnNodeHighlighterMouseEnter;
                    this.nodeHightlighter.MouseLeave += this.OnNodeHighlighterMouseLeave;
                    this.nodeHightlighter.MouseLeftButtonDown += this.OnNodeHightlighterMouseLeftButtonDown;
                    this.nodeHightlighter.MouseLeftButtonUp += this.OnNodeHightlighterMouseLeftButtonUp;
                }
            }
        }

        /// <summary>
        /// The selection state prefers Selected, then MouseOver, then Normal. For example, a
        /// selected view under the mouse goes to "Selected". The mouse state prefers MouseDown,
        /// then MouseOver, then MouseOut, and is skipped entirely while suspended.
        /// </summary>
        private void UpdateVisualState()
        {
            string selectionState = this.selected ? "Selected" : this.IsMouseOver ? "MouseOver" : "Normal";
            if (selectionState != this.lastSelectionState)
            {
                this.lastSelectionState = selectionState;
                VisualStateManager.GoToState(this, this.lastSelectionState, true);
            }

            if (!this.suspendMouseEvents)
            {
                string mouseState = this.IsMouseDown ? "MouseDown" : this.IsMouseOver ? "MouseOver" : "MouseOut";
                if (mouseState != this.lastMouseState)
                {
                    this.lastMouseState = mouseState;
                    VisualStateManager.GoToState(this, this.lastMouseState, true);
                }
            }
        }

        /// <summary>
        /// Pinned items use PinnedMenuItemStyleKey, and the shared pinned separator uses
        /// PinnedMenuSeparatorStyleKey. The shared unpinned separator uses
        /// MenuItemSeparatorStyleKey. Every other item falls back to MenuItemStyleKey.
        /// </summary>
        private void SetStyleKey()
        {
            string key = this.menu.MenuItemStyleKey;
            if (this.item.IsPinned)
            {
                key = this.item == MenuItem.PinnedMenuItemSeparator ? this.menu.PinnedMenuSeparatorStyleKey : this.menu.PinnedMenuItemStyleKey;
            }
            else if (this.item == MenuItem.MenuItemSeparator)
                key = this.menu.MenuItemSeparatorStyleKey;

            ThemeManager.SetStyleKey(this, key);
        }

        public Boolean IsMouseOver { get; set; }
        public Boolean IsMouseDown { get; set; }


        #region Node Eventsmanagement

        private void OnNodeHighlighterMouseEnter(object sender, MouseEventArgs e)
        {
            this.IsMouseOver = true;
            this.UpdateVisualState();
        }

        void OnNodeHighlighterMouseLeave(object sender, MouseEventArgs e)
        {
            this.IsMouseOver = false;
            this.UpdateVisualState();
        }

        /// <summary>
        /// Treats the press as a request for children in two cases: it lands inside a visible
        /// children indicator, or the item is not selectable and has children. Such a press toggles
        /// the popup; any other press selects this view. Setting menu.SelectedItem first deselects
        /// the old view; the following IsSelected = true then finds the menu already pointing here.
        /// </summary>
        void OnNodeHightlighterMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.IsMouseDown = true;
            this.UpdateVisualState();

            GlobalPoint p = new GlobalPoint(e);
            Boolean isChildren = false;

            isChildren |= this.childrenIndicator != null
                         && this.childrenIndicator.Visibility == System.Windows.Visibility.Visible
                         && p.IsInside(this.childrenIndicator);

            isChildren |= !this.IsSelectable && this.item.HasChildren;

            if (isChildren)
            {
                this.suspendMouseEvents = true;
                this.ShowChildrenMenu();
            }
            else
            {
                this.menu.SelectedItem = this;
                this.IsSelected = true;
            }
        }

        void OnNodeHightlighterMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.IsMouseDown = false;
            this.UpdateVisualState();
        }

        #endregion


        #endregion

        #region Context Menus

        /// <summary>
        /// Toggles the popup. If one is showing, it is hidden and forgotten and mouse states
        /// resume. Otherwise a new popup is built each time and shown, and its MenuHidden handler
        /// resumes mouse states when it closes by itself.
        /// </summary>
        private void ShowChildrenMenu()
        {
            var contextMenu = this.contextMenuView;

            if (contextMenu != null && contextMenu.IsShown)
            {
                this.suspendMouseEvents = false;
                contextMenu.Hide();
                this.contextMenuView = null;
                this.UpdateVisualState();
            }
            else
            {
                contextMenu = this.CreateChildrenContextMenu();

                this.contextMenuView = contextMenu;
                contextMenu.MenuHidden += (o, e) =>
                {
                    this.suspendMouseEvents = false;
                    this.UpdateVisualState();
                };
                contextMenu.Show();
            }
        }

        /// <summary>
        /// Returns null when BuildSubMenuItems yields no entries. A string stored in this view's
        /// Tag, if not empty, becomes the popup's style key.
        /// </summary>
        private ContextMenuView CreateChildrenContextMenu()
        {
            var items = this.item.BuildSubMenuItems();

            if (items.Length == 0)
                return null;

            var style_key = this.Tag as String;

            var ctxView = new ContextMenuView(items);
            if (!String.IsNullOrEmpty(style_key))
                ThemeManager.SetStyleKey(ctxView, style_key);

            SetMenuViewProperties(ctxView);

            return ctxView;
        }

        /// <summary>
        /// Anchors the popup to the children indicator, with the offsets passed to
        /// GlobalRelativePoint.Create, and lets it close and hide on its own. Without a children
        /// indicator in the template, no placement is set. Subclasses override this to anchor
        /// elsewhere.
        /// </summary>
        protected virtual void SetMenuViewProperties(ContextMenuView contextMenuView)
        {
            if (this.childrenIndicator != null)
            {
                contextMenuView.StickTo = GlobalRelativePoint.Create(this.childrenIndicator, Double.NaN, Double.NaN, -16, 0);
                contextMenuView.HorizontalAlignment = HorizontalAlignment.Left;
                contextMenuView.VerticalAlignment = VerticalAlignment.Top;
                contextMenuView.AutoCloseMenu = true;
                contextMenuView.AutoHideMenu = true;
                contextMenuView.MenuCorners = Corners.UseTopRight | Corners.UseBottomLeft | Corners.UseBottomRight;
            }
        }
        #endregion

    }
}
