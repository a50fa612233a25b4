/*
 * Models one entry of the main menu: its id, label, child entries, optional group, pinned flag and
 * click action. The click action is subscribed to the Click event, so Clicked() runs it.
 * BuildSubMenuItems turns the children into ContextMenuItem objects for a popup. Each popup entry
 * keeps its source MenuItem in Tag, which is how a popup click is routed back to that child's
 * action. Two shared static separator instances, one pinned and one not, are compared by reference
 * elsewhere to choose separator styles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// Decisions menu item. Contains required properties to build menuitem views either for main menu or for contextmenus.
    /// </summary>
    public class MenuItem : INotifyPropertyChanged
    {
        public const String ROOT_ITEM_ID = "RootMenuItem";

        private String label;
        private String id;
        private List<MenuItem> subItems;

        private String groupName;

        /// <summary>
        /// Kept in a field as well as subscribed to Click, because popup clicks call it directly
        /// instead of raising Click.
        /// </summary>
        protected Action<MenuItem> clickAction;

        public event Action<MenuItem> Click;

        /// <summary>
        /// Forwards to the four-argument constructor with no click action, so the item only reacts
        /// to handlers added to Click later.
        /// </summary>
        public MenuItem(String id, String label, Boolean isPinned = false)
            : this(id, label, null, isPinned)
        {
        }

        public MenuItem(String id, String label, Action<MenuItem> clickAction)
        {
            this.id = id;
            this.label = label;
            this.subItems = new List<MenuItem>();
            this.clickAction = clickAction;

            // With no action given, Click starts with no subscribers and Clicked() does nothing.
            if (this.clickAction != null)
                Click += this.clickAction;
            this.IsSelectable = true;
        }

        public MenuItem(String id, String label, Action<MenuItem> clickAction, bool isPinned)
            : this(id, label, clickAction)
        {
            this.IsPinned = isPinned;
        }


        public MenuItem(String id, String label, String groupName, Action<MenuItem> clickAction)
            : this(id, label, clickAction)
        {
            this.groupName = groupName;
        }


        #region Properties

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public String Label
        {
            get { return label; }
            set
            {
                // Skips the notification when the value is unchanged, unlike SilverMenuItem.Label.
                if (label == value) return;
                label = value;
                this.OnPropertyChanged("Label");
            }
        }

        public String Id
        {
            get { return id; }
        }

        public List<MenuItem> SubItems
        {
            get { return subItems; }
            set { subItems = value;
                this.OnPropertyChanged("SubItems");
                // HasChildren is computed from SubItems, so it is announced here too, or bindings
                // on it would go stale.
                this.OnPropertyChanged("HasChildren");     
            }
        }

        public Boolean HasChildren
        {
            // Reads SubItems.Count, so SubItems is expected to be non-null; the constructors
            // always start it as an empty list.
            get { return this.SubItems.Count > 0; }
        }

        public String GroupName
        {
            get { return groupName; }
        }

        public bool IsPage { get; set; }

        public Boolean IsSelectable { get; set; }

        public Boolean IsPinned { get; set; }

        public IEnumerable<ContextMenuItem> AdditionalSubmenuItems { get; set; }

        /// <summary>
        /// A single shared instance; views recognise it by reference identity, not by its "-"
        /// label.
        /// </summary>
        private static MenuItem separator = new MenuItem(String.Empty, "-", false);
        public static MenuItem MenuItemSeparator
        {
            get { return separator; }
        }

        private static MenuItem pinnedSeparator = new MenuItem(String.Empty, "-", true);
        public static MenuItem PinnedMenuItemSeparator
        {
            get { return pinnedSeparator; }
        }

        #endregion

        #region Menus

        /// <summary>
        /// Wraps each child in a ContextMenuItem showing its label, keeps the child in Tag and
        /// routes clicks through OnContextMenuItemClick. AdditionalSubmenuItems are appended after
        /// the children only for pinned items. For example, a pinned item with two children and
        /// three additional entries yields five entries, children first. An unpinned item ignores
        /// the additional entries. No children and no additional entries yield an empty array.
        /// </summary>
        public ContextMenuItem[] BuildSubMenuItems()
        {
            var items = new List<ContextMenuItem>();
            foreach (var item in subItems)
            {
                var contextMenuItem = new ContextMenuItem(item.Label);
                contextMenuItem.Tag = item;
                contextMenuItem.Click += OnContextMenuItemClick;
                items.Add(contextMenuItem);
            }

            if (IsPinned && AdditionalSubmenuItems != null)
            {
                items.AddRange(AdditionalSubmenuItems);
            }

            return items.ToArray();
        }

        /// <summary>
        /// Invokes the child's stored clickAction directly. Handlers attached to the child's Click
        /// event afterwards are not run by a popup click.
        /// </summary>
        void OnContextMenuItemClick(ContextMenuItem obj)
        {
            var item = obj.Tag as MenuItem;
            if (item != null && item.clickAction != null)
            {
                item.clickAction.Invoke(item);
            }
        }

        #endregion

        public virtual void Clicked()
        {
            if (this.Click != null)
                this.Click(this);
        }


        /// <summary>
        /// Custom data object
        /// </summary>
        public object Tag { get; set; }

    }
}
