/*
 * A templated host that turns a list of MenuItem models into views inside the "Presenter"
 * StackPanel and tracks which single view is selected. Pinned items get a SubmenuItemView and all
 * others a plain MenuItemView. Each view reads its style key from this control's four style-key
 * properties. Views are rebuilt whenever Items is assigned or the template supplies a different
 * presenter. Until the template is applied there is no presenter, so assigning Items only stores
 * the list. Selection changes are published through SelectedItemChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;

namespace NorbeTix.UI.Controls
{
    [TemplatePart(Name = "Presenter", Type = typeof(Panel))]
    public partial class MenuView : ContentControl, INotifyPropertyChanged
    {
        private List<MenuItem> items;
        private MenuItemView selectedItem;
        private Boolean useItemsSeparator = false;

        #region Ctors

        public MenuView()
        {
            this.InitializeComponent();
            this.items = new List<MenuItem>();
        }

        #endregion

        #region Dependency properties

        public static DependencyProperty MenuItemStyleKeyProperty = DependencyProperty.Register("MenuItemStyleKey", typeof(String), typeof(MenuView), null);
        public String MenuItemStyleKey
        {
            get { return (string)GetValue(MenuItemStyleKeyProperty); }
            set { SetValue(MenuItemStyleKeyProperty, value); }
        }

        /// <summary>
        /// The field name differs from its registered name; the registered name
        /// "MenuItemSeparatorStyleKey" matches the CLR property below.
        /// </summary>
        public static DependencyProperty MenuSeparatorStyleKeyProperty = DependencyProperty.Register("MenuItemSeparatorStyleKey", typeof(String), typeof(MenuView), null);
        public String MenuItemSeparatorStyleKey
        {
            get { return (String)GetValue(MenuSeparatorStyleKeyProperty); }
            set { SetValue(MenuSeparatorStyleKeyProperty, value); }
        }

        public static DependencyProperty PinnedMenuItemStyleKeyProperty = DependencyProperty.Register("PinnedMenuItemStyleKey", typeof(String), typeof(MenuView), null);
        public String PinnedMenuItemStyleKey
        {
            get { return (String)GetValue(PinnedMenuItemStyleKeyProperty); }
            set { SetValue(PinnedMenuItemStyleKeyProperty, value); }
        }

        public static DependencyProperty PinnedMenuSeparatorStyleKeyProperty = DependencyProperty.Register("PinnedMenuSeparatorStyleKey", typeof(String), typeof(MenuView), null);
        public String PinnedMenuSeparatorStyleKey
        {
            get { return (String)GetValue(PinnedMenuSeparatorStyleKeyProperty); }
            set { SetValue(PinnedMenuSeparatorStyleKeyProperty, value); }
        }

        #endregion

        public event Action<MenuItemView> SelectedItemChanged;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(String propertyName)
        {
            var action = this.PropertyChanged;
            if (action != null)
            {
                action(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Style

        StackPanel presenter = null;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var pr = GetTemplateChild("Presenter") as StackPanel;

            // Rebuilds only when the presenter element changes, so re-applying the same template
            // keeps the existing views.
            if (this.presenter != pr)
            {
                this.presenter = pr;
                this.BuildMenuItemViews();
            }
        }

        #endregion

        #region Properties

        public List<MenuItem> Items
        {
            get { return items; }
            set
            {
                // A different previously assigned list is emptied in place before being replaced. The new
                // list must not be null, because BuildMenuItemViews enumerates it.
                if (!Object.ReferenceEquals(this.items, value))
                    this.items.Clear();
                this.items = value;
                this.BuildMenuItemViews();
            }
        }

        public Boolean UseItemsSeparator
        {
            get { return useItemsSeparator; }
            set
            {
                useItemsSeparator = value;
            }
        }

        /// <summary>
        /// The equality guard ends the mutual call with MenuItemView.IsSelected. For example,
        /// clicking view B while A is selected sets SelectedItem to B, which clears A.IsSelected,
        /// stores B and raises the event. B.IsSelected = true then calls back here and returns at
        /// once. The event is raised with null when selection is cleared by assigning null.
        /// </summary>
        public MenuItemView SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (this.selectedItem == value) return;

                if (this.selectedItem != null)
                    this.selectedItem.IsSelected = false;

                this.selectedItem = value;

                if (this.SelectedItemChanged != null)
                    this.SelectedItemChanged(this.selectedItem);
            }
        }

        public StackPanel Presenter
        {
            get { return presenter; }

        }

        #endregion

        /// <summary>
        /// Finds the first view whose item label equals the given text; with duplicate labels only
        /// the first is selected. Selection goes through IsSelected, so the previous view is
        /// cleared. Returns null if the template is not applied yet or no label matches.
        /// </summary>
        public FrameworkElement SelectMenuItem(String label)
        {
            if (this.presenter == null)
                return null;

            var item = this.presenter.Children.OfType<UIElement>().FirstOrDefault((element) => { return (element is MenuItemView) && (element as MenuItemView).Item.Label == label; }) as FrameworkElement;
            if (item != null)
            {
                (item as MenuItemView).IsSelected = true;
            }

            return item;
        }

        /// <summary>
        /// Discards all existing views before creating new ones. Any previously selected view is
        /// removed from the panel without being deselected here.
        /// </summary>
        private void BuildMenuItemViews()
        {
            if (this.presenter != null)
            {
                this.presenter.Children.Clear();

                foreach (var item in this.items)
                {
                    var itemView = item.IsPinned ? new SubmenuItemView(this, item) : new MenuItemView(this, item);
                    this.presenter.Children.Add(itemView);
                }
            }
        }
    }
}
