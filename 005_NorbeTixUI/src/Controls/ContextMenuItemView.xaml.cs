/*
 * Renders one ContextMenuItem inside a ContextMenuView and turns mouse input into hover and select
 * calls on that menu. The style key comes from the menu's separator, section-title or item key
 * unless the item supplies its own. Property changes on the item and the menu are relayed as this
 * view's own notifications for bindings, and the visual state switches between Normal, MouseOver
 * and Disabled. Handlers on the item and the menu are attached in the constructor and detached on
 * Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace NorbeTix.UI.Controls
{
	[TemplatePart(Name = "Selector", Type = typeof(FrameworkElement))]
	[TemplateVisualState(GroupName = "Common", Name = "Disabled")]
	[TemplateVisualState(GroupName = "Common", Name = "Normal")]
	[TemplateVisualState(GroupName = "Common", Name = "MouseOver")]
	public partial class ContextMenuItemView : ContentControl, INotifyPropertyChanged
	{
		private ContextMenuItem item = null;
		private FrameworkElement selector = null;
		private ContextMenuView menu = null;
		private SilverTextBlock label = null;
		/// <summary>
		/// Caches the last state sent to VisualStateManager, so GoToState runs only when the state
		/// actually changes.
		/// </summary>
		private string lastVisualState = string.Empty;
		/// <summary>
		/// Backing value for MouseOver; changing it through the internal setter also refreshes the
		/// visual state.
		/// </summary>
		private bool isMouseOver = false;

		internal ContextMenuItemView(ContextMenuView view, ContextMenuItem item)
		{
			if (view == null) throw new ArgumentNullException("view");
			if (item == null) throw new ArgumentNullException("item");

			this.InitializeComponent();
			this.item = item;
			this.item.PropertyChanged += new PropertyChangedEventHandler(OnItemPropertyChanged);
			this.menu = view;

			// StyleOverriden must be set before RefreshStyleKey runs below, otherwise the menu's
			// key would replace the item's own key.
			if (item.OverridenStyleKey != null)
			{
				this.StyleOverriden = true;
				Themes.ThemeManager.SetStyleKey(this, item.OverridenStyleKey);
			}

			this.RefreshStyleKey();
			this.menu.PropertyChanged += new PropertyChangedEventHandler(OnMenuPropertyChanged);

			// On each load the key is checked again and the sibling-dependent properties are
			// raised again.
			this.Loaded += (s, a) =>
			{
				this.RefreshStyleKey();
			};

			this.Unloaded += (s, a) =>
			{
				// A new delegate for the same method on this instance compares equal, so this
				// removes the handler added in the constructor.
				this.item.PropertyChanged -= new PropertyChangedEventHandler(OnItemPropertyChanged);
				this.menu.PropertyChanged -= new PropertyChangedEventHandler(OnMenuPropertyChanged);
			};
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Handlers on the parts of the previous template are removed first, so that applying
			// the template again never double-subscribes.
			if (this.selector != null)
			{
				this.selector.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(OnSelectorMouseLeftButtonDown);
				this.selector.MouseMove -= new System.Windows.Input.MouseEventHandler(OnSelectorMouseMove);
				this.selector.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(OnSelectorMouseLeftButtonUp);
			}
			this.selector = this.GetTemplateChild("Selector") as FrameworkElement;
			if (this.selector != null)
			{
				this.selector.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(OnSelectorMouseLeftButtonDown);
				this.selector.MouseMove += new System.Windows.Input.MouseEventHandler(OnSelectorMouseMove);
				this.selector.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(OnSelectorMouseLeftButtonUp);
			}

			if (this.label != null)
			{
				this.label.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(OnSelectorMouseLeftButtonDown);
				this.label.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(OnSelectorMouseLeftButtonUp);
			}
			// The label gets press and release handlers but no move handler, so hover comes only
			// from the selector.
			this.label = this.GetTemplateChild("Label") as SilverTextBlock;
			if (this.label != null)
			{
				this.label.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(OnSelectorMouseLeftButtonDown);
				this.label.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(OnSelectorMouseLeftButtonUp);
			}

			// Clearing the cache forces the current state onto the new template's visual states.
			this.lastVisualState = string.Empty;
			this.RefreshVisualState();
		}

		/// <summary>
		/// Capturing the mouse on the pressed element makes the matching button-up arrive even if
		/// the pointer leaves it.
		/// </summary>
		private void OnSelectorMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			((e.OriginalSource as UIElement)).CaptureMouse();
		}

		private void OnSelectorMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Separators never take part in hover or selection.
			if (this.selector == null || this.item == ContextMenuItem.SeparatorItem) return;

			if (Extenders.IsInside((GlobalPoint)e, this.selector))
			{
				this.menu.ItemHovered(this);
			}
		}

		private void OnSelectorMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			((e.OriginalSource as UIElement)).ReleaseMouseCapture();

			if (this.selector == null || this.item == ContextMenuItem.SeparatorItem) return;

			if (Extenders.IsInside((GlobalPoint)(System.Windows.Input.MouseEventArgs)e, this.selector))
			{
				// A release inside the selector counts as a hover while MouseOver is false, and as
				// a selection once it is true.
				if (!this.MouseOver)
					this.menu.ItemHovered(this);
				else
					menu.ItemSelected(this);
			}
		}

		private void RefreshVisualState()
		{
			// Disabled wins over MouseOver: a disabled item under the pointer still shows
			// "Disabled".
			string newState = "Normal";
			if (this.isMouseOver) newState = "MouseOver";
			if (this.item.Disabled) newState = "Disabled";
			if (lastVisualState != newState)
			{
				VisualStateManager.GoToState(this, this.lastVisualState = newState, true);
			}
		}

		private void OnMenuPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Changes to both Highlighted and HasIcons can change the key, and HasIcons also
			// changes HasIcon.
			if (e.PropertyName == "Highlighted") this.RefreshStyleKey();
			if (e.PropertyName == "HasIcons")
			{
				this.RefreshStyleKey();
				this.OnPropertyChanged("HasIcon");
			}
		}

		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Disabled")
			{
				this.RefreshVisualState();
				this.OnPropertyChanged("Disabled");
			}
			else if (e.PropertyName == "Items")
			{
				this.OnPropertyChanged("HasSubItems");
			}
			// Every item change is also relayed under the name "Item", whichever property changed.
			this.OnPropertyChanged("Item");
		}

		private void RefreshStyleKey()
		{
			if (this.StyleOverriden) return;

			string newKey = string.Empty;

			// The separator is recognised by comparing it with the shared
			// ContextMenuItem.SeparatorItem, so section titles and ordinary items never match it.
			if (this.item == ContextMenuItem.SeparatorItem)
				newKey = this.menu.MenuSeparatorStyleKey;
			else if (this.item.IsSectionTitle)
				newKey = this.menu.MenuSectionTitleStyleKey;
			else
				newKey = this.menu.MenuItemStyleKey;

			if (Themes.ThemeManager.GetStyleKey(this) != newKey)
				Themes.ThemeManager.SetStyleKey(this, newKey);

			// These notifications are raised on every call, even when the key is unchanged.
			this.OnPropertyChanged("IsFirstSibling");
			this.OnPropertyChanged("IsLastSibling");
			this.OnPropertyChanged("ItemMargin");
			this.OnPropertyChanged("ItemCorners");
		}

		public ContextMenuItem ItemData { get { return this.item; } }

		public bool MouseOver
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			get
			{
				return isMouseOver;
			}
			internal set
			{
				// Setting the same value does nothing, so neither the visual state nor the
				// notification fires.
				if (isMouseOver == value) return;

				isMouseOver = value;
				this.RefreshVisualState();
				this.OnPropertyChanged("MouseOver");
			}
		}

		public bool Disabled
		{
			get { return this.item.Disabled; }
		}

		public bool HasSubItems
		{
			// A null or empty Items list counts as no sub-items.
			get { return this.item.Items != null && this.item.Items.Count > 0; }
		}

		public bool HasIcon
		{
			get
			{
				// An icon is shown only when the menu reserves room for icons and this item has a
				// non-empty IconURI.
				return this.menu != null &&
					this.menu.HasIcons &&
					!string.IsNullOrEmpty(this.item.IconURI);
			}
		}

		public bool IsFirstSibling
		{
			get
			{
				if (this.menu == null) return false;
				return this.menu.IsFirstSibling(this.ItemData);
			}
		}

		public bool IsLastSibling
		{
			get
			{
				if (this.menu == null) return false;
				return this.menu.IsLastSibling(this.ItemData);
			}
		}

		public Corners ItemCorners
		{
			get
			{
				// Only the first sibling takes the menu's TitleCorners; every other item is
				// square.
				if (this.IsFirstSibling) return this.menu.TitleCorners;
				return Corners.None;
			}
		}

		private bool styleOverriden = false;

		public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Once true, RefreshStyleKey leaves the theme style key alone.
        /// </summary>
        public bool StyleOverriden { get { return styleOverriden; } set { styleOverriden = value; } }

        private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
