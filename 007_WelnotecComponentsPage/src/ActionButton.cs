/*
 * A button that stands for one or more actions on an entity in a folder. It reads its label, sort
 * order, ids and action wrappers from an ActionButtonInfo. On click it runs the action directly
 * when there is exactly one action whose label matches the button's; otherwise it opens a context
 * menu of the actions on the MenuSide edge. On each arrange pass it orders the visible
 * ActionButtons in its provided Panel by SortIndex and marks itself first and/or last, which
 * rounds only the outer corners of the group. ActionClicked reports the action run or the one
 * picked from the menu.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Welnotec.Components.Page
{
    public sealed class ActionButtonInfo
    {
        public string Label { get; set; }
        public int SortIndex { get; set; }
        public string EntityId { get; set; }
        public string FolderId { get; set; }
        public string EntityTypeName { get; set; }
        public BaseActionTypeWrapper[] Actions { get; set; }
    }

    public sealed class ActionButton : Button, INotifyPropertyChanged
    {
        #region Private fields

        private ActionButtonInfo info = null;

        private bool isFirst = true;
        private bool isLast = true;
        private CornerRadius corners = new CornerRadius(0);
        private Dock menuSide = Dock.Bottom;
        /// <summary>
        /// Null means the sort order is derived from Info; once the setter assigns a value, that
        /// value overrides the derived one.
        /// </summary>
        private long? sortIndex = null;
        private bool isStandAlone = false;

        #endregion

        #region Constructor

        public ActionButton()
        {
            // Release mode fires the click on mouse-up rather than on press.
            this.ClickMode = ClickMode.Release;
        }

        #endregion

        #region Public properties

        public ActionButtonInfo Info
        {
            get { return info; }
            set
            {
                // There is no equality check, so every assignment notifies all computed properties
                // that depend on info, even if the same object is assigned again.
                info = value;

                this.OnPropertyChanged("Info");
                this.OnPropertyChanged("Label");
                this.OnPropertyChanged("DisplayLabel");
                this.OnPropertyChanged("SortIndex");
                this.OnPropertyChanged("HasContextMenu");
            }
        }

        public bool HasContextMenu
        {
            // Only more than one action counts as a menu. A single action whose label differs from
            // Label still opens a menu in OnClick, although this property is false.
            get { return info != null && info.Actions != null && info.Actions.Length > 1; }
        }

        public string Label
        {
            // The two placeholders tell a missing label apart from missing info.
            get { return info != null ? (info.Label ?? "[no label]") : "[no info]"; }
        }

        public long SortIndex
        {
            get
            {
                // An explicitly set value wins over anything derived from Info.
                if (this.sortIndex != null)
                    return this.sortIndex.Value;

                long retval = info != null ? info.SortIndex : 0;

                // With a menu, the lowest action sort index is used. Example: Info.SortIndex 5
                // with actions sorted 3 and 8 gives 3. With a single action, Info.SortIndex 5 is
                // kept.
                if (this.HasContextMenu && info != null && info.Actions != null && info.Actions.Length > 0)
                    retval = info.Actions.Min(a => a.SortIndex);

                return retval;
            }
            set
            {
                this.sortIndex = value;
                // Invalidating arrange makes ArrangeOverride run again, so UpdatePosition
                // re-evaluates this button against the new order.
                this.InvalidateArrange();
            }
        }
        public string DisplayLabel
        {
            get { return this.Label; }
        }

        public bool IsFirst
        {
            get { return this.isFirst; }
            set
            {
                // Returning early on an unchanged value keeps UpdateCorners and change
                // notifications from running on every arrange pass.
                if (this.isFirst == value)
                    return;

                this.isFirst = value;

                this.OnPropertyChanged("IsFirst");
                this.UpdateCorners();
            }
        }

        public bool IsLast
        {
            get { return this.isLast; }
            set
            {
                if (this.isLast == value)
                    return;

                this.isLast = value;

                this.OnPropertyChanged("IsLast");
                this.UpdateCorners();
            }
        }

        public CornerRadius Corners
        {
            get { return this.corners; }
            set
            {
                if (this.corners.Equals(value))
                    return;

                this.corners = value;

                this.OnPropertyChanged("Corners");
            }
        }

        public bool IsStandAlone
        {
            get { return this.isStandAlone; }
            set
            {
                if (this.isStandAlone == value)
                    return;

                this.isStandAlone = value;

                this.OnPropertyChanged("IsStandAlone");
                this.UpdatePosition();
            }
        }

        internal void UpdatePosition()
        {
            // With no panel found or in stand-alone mode, the button is both first and last, so
            // all four corners are rounded.
            var panel = this.GetProvidedStuff<Panel>();
            if (panel == null || this.isStandAlone)
            {
                this.IsFirst = this.IsLast = true;
            }
            else
            {
                // Hidden children are filtered out before ordering, so a collapsed neighbour never
                // takes the end position. OrderBy is stable, so buttons with equal SortIndex keep
                // their child order.
                var visibleButtons = panel.Children.Where(ui => ui.Visibility == Visibility.Visible).OfType<ActionButton>().OrderBy(ab => ab.SortIndex);

                // Example: three visible buttons sorted 1, 2 and 3; the middle one gets IsFirst
                // and IsLast both false and ends up with square corners.
                this.IsFirst = this == visibleButtons.FirstOrDefault();
                this.IsLast = this == visibleButtons.LastOrDefault();
            }
        }

        private void UpdateCorners()
        {
            // The corner size comes from the theme key, so every button in a group uses the same
            // radius.
            var cornerSize = ThemeManager.Instance.GetThemeDouble("ActionButton.Corner");

            var corners = new CornerRadius(0);

            if (this.IsFirst)
            {
                // The first button rounds its left side and the last rounds its right; a button
                // that is both gets all four corners.
                corners.TopLeft = corners.BottomLeft = cornerSize;
            }

            if (this.IsLast)
            {
                corners.TopRight = corners.BottomRight = cornerSize;
            }

            this.Corners = corners;
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            // Position is recomputed on every layout pass, so changes in siblings' visibility or
            // sort order show up in the corners.
            this.UpdatePosition();

            return base.ArrangeOverride(finalSize);
        }

        public Dock MenuSide
        {
            get { return this.menuSide; }
            set
            {
                if (this.menuSide == value)
                    return;

                this.menuSide = value;

                this.OnPropertyChanged("MenuSide");
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Public events

        public event Action<ActionButton, BaseActionTypeWrapper[]> ActionClicked;

        #endregion

        #region Private methods

        protected override void OnClick()
        {
            // A stand-alone button behaves as a plain Button: it raises Click and skips all action
            // handling.
            if (this.isStandAlone)
            {
                base.OnClick();
                return;
            }

            // Missing info is ignored silently, while the incomplete data checked below throws and
            // ends in the error popup.
            if (this.info == null)
                return;

            try
            {
                if (this.info.Actions == null || this.info.Actions.Length == 0)
                    throw new InvalidOperationException("No actions linked to this button.");

                if (string.IsNullOrWhiteSpace(this.info.EntityTypeName))
                    throw new InvalidOperationException("No EntityTypeName set for this button.");

                if (string.IsNullOrWhiteSpace(this.info.FolderId))
                    throw new InvalidOperationException("No FolderId set for this button.");

                // The direct-run path needs both conditions. A single action whose label differs
                // from the button's still goes to the menu branch.
                if (this.info.Actions.Length == 1 && this.info.Actions[0].Label == this.Label)
                {
                    // A group action runs once across all its entities. A single action targets
                    // EntityId, or FolderId when EntityId is null.
                    if (this.info.Actions[0].GroupAction != null)
                        ActionHelper.ExecuteMultipleCommand(this.info.Actions[0].GroupAction.Action, SilverServices.Context, this.info.Actions[0].GroupAction.Entities.Select(x => ActionMessageUtils.BuildEntityActionInfo(x.EntityFolderId, x.EntityTypeName, x.EntityId, x.ActionUniqueName)).ToArray(), this.info.FolderId);
                    else
                        ActionHelper.ExecuteCommand(this.info.Actions[0].Action, SilverServices.Context, this.info.EntityTypeName, this.info.EntityId ?? this.info.FolderId, this.info.FolderId);

                    // This event is raised only after the command call has returned, and it passes
                    // the whole actions array.
                    if (this.ActionClicked != null)
                        this.ActionClicked(this, this.info.Actions);
                }
                else
                {
                    // Only the first action decides whether group or single menu items are built.
                    // The entity count passed in is taken from the first group action.
                    var items = this.info.Actions[0].GroupAction != null
                        ? ContextMenuItemsBuilder.BuildGroupActions(this.info.Actions.Select(a => a.GroupAction).ToArray(), this.info.Actions[0].GroupAction.Entities.Length)
                        : ContextMenuItemsBuilder.BuildActions(this.info.Actions.Select(a => a.Action), this.info.EntityTypeName, this.info.EntityId ?? this.info.FolderId, this.info.FolderId);

                    // A lone top-level item with children is unwrapped. Example: one submenu
                    // holding four entries shows those four entries directly.
                    if (items != null && items.Length == 1 && items[0].Items.Count > 0) 
                        items = items[0].Items.ToArray();

                    var view = new ContextMenuView(items)
                    {
                        AutoCloseMenu = true,
                        AutoHideMenu = true,
                        Highlighted = true
                    };

                    // A new view and subscription are created on each click, so handlers are never
                    // shared between menus.
                    view.MenuItemClicked += this.OnActionMenuItemClicked;
                    switch (this.MenuSide)
                    {
                        case Dock.Left:
                            view.ShowAtLeft(this);
                            break;
                        case Dock.Top:
                            view.ShowAtTop(this);
                            break;
                        case Dock.Right:
                            view.ShowAtRight(this);
                            break;
                        case Dock.Bottom:
                            view.ShowAtBottom(this);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception, including the validation ones above, is shown in the popup and
                // never propagates out of OnClick.
                SilverErrorPopup.ShowExeption(e);
            }
        }

        /// <summary>
        /// The clicked item's Tag is wrapped and reported as a one-element array. Tags of any other
        /// type raise nothing.
        /// </summary>
        private void OnActionMenuItemClicked(ContextMenuView menu, ContextMenuItem item)
        {
            BaseActionTypeWrapper aClicked = null;

            if (item.Tag is ActionHeader)
            {
                aClicked = new BaseActionTypeWrapper((ActionHeader)item.Tag);
            }
            else if(item.Tag is GroupAction)
            {
                aClicked = new BaseActionTypeWrapper((GroupAction)item.Tag);
            }

            if (this.ActionClicked != null && aClicked != null)
                this.ActionClicked(this, new BaseActionTypeWrapper[] { aClicked });
        }

        #endregion
    }
}
