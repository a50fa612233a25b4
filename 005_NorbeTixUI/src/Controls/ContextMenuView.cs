/*
 * Builds a menu control from a ContextMenuItem tree and shows it either in place, when it already
 * sits in the visual tree, or in a popup. Root menus share one static popup; each submenu gets its
 * own. The menu is placed next to a GlobalPoint anchor, with an optional connector on one side.
 * Hovering an item that has sub-items creates and shows a child ContextMenuView, and clicks in a
 * submenu are re-raised up the parent chain so the root can decide whether to close. Show measures
 * the menu and, when the requested placement would overflow the root visual, stores mirrored
 * runtime overrides that the property getters return while the menu is shown. Hide closes the
 * child chain, detaches the global click handler and disposes the item tree, so an instance cannot
 * be shown again after it has been hidden.
 */
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace NorbeTix.UI.Controls
{
	[TemplatePart(Name = "CloseButton", Type = typeof(global::System.Windows.Controls.Primitives.ButtonBase))]
	[TemplatePart(Name = "ContentArea", Type = typeof(global::System.Windows.FrameworkElement))]
	[TemplatePart(Name = "BottomConnectorTranslate", Type = typeof(global::System.Windows.Media.TranslateTransform))]
	[TemplatePart(Name = "LeftConnectorTranslate", Type = typeof(global::System.Windows.Media.TranslateTransform))]
	[TemplatePart(Name = "Presenter", Type = typeof(global::System.Windows.Controls.Panel))]
	[TemplatePart(Name = "Root", Type = typeof(global::System.Windows.FrameworkElement))]
	[TemplatePart(Name = "RightConnectorTranslate", Type = typeof(global::System.Windows.Media.TranslateTransform))]
	[TemplatePart(Name = "Title", Type = typeof(global::System.Windows.Controls.TextBlock))]
	[TemplatePart(Name = "TopConnectorTranslate", Type = typeof(global::System.Windows.Media.TranslateTransform))]
	[TemplateVisualState(GroupName = "Common", Name = "Normal")]
	[TemplateVisualState(GroupName = "Common", Name = "Highlighted")]
	[TemplateVisualState(GroupName = "Mouse", Name = "Embedded")]
	[TemplateVisualState(GroupName = "Mouse", Name = "MouseOut")]
	[TemplateVisualState(GroupName = "Mouse", Name = "MouseOver")]
	public sealed partial class ContextMenuView : global::System.Windows.Controls.ContentControl, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Upper height for the menu. The unset default, positive infinity, is replaced in
		/// OnApplyTemplate by a value derived from the root visual's height.
		/// </summary>
		public double ContextMenuMaxHeight
		{
			get { return (double)this.GetValue(ContextMenuMaxHeightProperty); }
			set { this.SetValue(ContextMenuMaxHeightProperty, value); }
		}
		public static readonly DependencyProperty ContextMenuMaxHeightProperty =
DependencyProperty.Register("ContextMenuMaxHeight", typeof(double), typeof(ContextMenuView), new PropertyMetadata(double.PositiveInfinity));

		/// <summary>
		/// Raised at the end of Hide for menus shown in a popup, carrying the selected item if
		/// there was one. An embedded root menu returns before this event is raised.
		/// </summary>
		public event ContextMenuHiddenEventHandler MenuHidden;


		public string MenuStyleKey { get; set; }

		/// <summary>
		/// Key used while Highlighted is true. A null or empty value falls back to MenuStyleKey,
		/// and submenus set it to empty so it follows their MenuStyleKey.
		/// </summary>
		public string MenuStyleKey_Highlighted
		{
			get
			{
				string key = this.menuStyleKey_Highlighted;
				if (string.IsNullOrEmpty(key))
					key = this.MenuStyleKey;
				return key;
			}
			set
			{
				this.menuStyleKey_Highlighted = value;
			}
		}

		public string MenuItemStyleKey
		{
			get { return (string)this.GetValue(MenuItemStyleKeyProperty); }
			set { this.SetValue(MenuItemStyleKeyProperty, value); }
		}
		public static DependencyProperty MenuItemStyleKeyProperty = DependencyProperty.Register("MenuItemStyleKey", typeof(string), typeof(ContextMenuView), null);

		public string MenuSeparatorStyleKey
		{
			get { return (string)this.GetValue(MenuSeparatorStyleKeyProperty); }
			set { this.SetValue(MenuSeparatorStyleKeyProperty, value); }
		}
		public static DependencyProperty MenuSeparatorStyleKeyProperty = DependencyProperty.Register("MenuSeparatorStyleKey", typeof(string), typeof(ContextMenuView), null);

		public string MenuSectionTitleStyleKey
		{
			get { return (string)this.GetValue(MenuSectionTitleStyleKeyProperty); }
			set { this.SetValue(MenuSectionTitleStyleKeyProperty, value); }
		}
		public static DependencyProperty MenuSectionTitleStyleKeyProperty = DependencyProperty.Register("MenuSectionTitleStyleKey", typeof(string), typeof(ContextMenuView), null);

		/// <summary>
		/// Style key that submenus read from their parent. When it is unset, it resolves to this
		/// menu's highlighted or normal key, depending on Highlighted at the time of the read.
		/// </summary>
		public string ChildMenuStyleKey
		{
			get
			{
				string key = (string)this.GetValue(ChildMenuStyleKeyProperty);
				if (string.IsNullOrEmpty(key))
					key = this.Highlighted ? this.MenuStyleKey_Highlighted : this.MenuStyleKey;
				return key;
			}
			set { this.SetValue(ChildMenuStyleKeyProperty, value); }
		}
		public static DependencyProperty ChildMenuStyleKeyProperty = DependencyProperty.Register("ChildMenuStyleKey", typeof(string), typeof(ContextMenuView), null);

		private FrameworkElement root = null;
		private FrameworkElement contentArea = null;
		private Panel presenter = null;
		private Panel secondaryPresenter = null;
		/// <summary>
		/// The single item view currently drawn as MouseOver. OnApplyTemplate moves it to the
		/// rebuilt view that holds the same ItemData.
		/// </summary>
		private ContextMenuItemView hoveredItemView = null;
		private Corners menuCorners = Corners.All;
		private Corners titleCorners = Corners.UseTopLeft | Corners.UseTopRight;
		private TextBlock titleElement;
		private ButtonBase closeButton;
		/// <summary>
		/// Created only for submenus. Root menus use the static menuHolder instead, and the choice
		/// between them is made wherever the code writes selfPopup ?? menuHolder.
		/// </summary>
		private Popup selfPopup = null;
		/// <summary>
		/// Last states passed to VisualStateManager for the Common and Mouse groups. They let
		/// RefreshVisualStyle skip GoToState when nothing changed.
		/// </summary>
		private string lastVisualState;
		private string lastMouseVisualState;
		private bool highlighted;
		private bool mouseOver;
		private bool hasTitle;
		private bool hasIcons;
		private bool hasCloseButton;
		private string title;
		private GlobalPoint stick;
		private TranslateTransform rightConnectorTranslate = null;
		private TranslateTransform leftConnectorTranslate = null;
		private TranslateTransform topConnectorTranslate = null;
		private TranslateTransform bottomConnectorTranslate = null;

		/// <summary>
		/// Backing values of AutoHideMenu and AutoCloseMenu. The getters ignore these for submenus.
		/// </summary>
		private bool autoHideEnabled = false;
		private bool autoCloseEnabled = false;

		private bool autoHideGlobalHandleAdded = false;
		/// <summary>
		/// Listener attached to the root visual's MouseLeftButtonDown while the menu is shown. It
		/// is replaced or detached by the Add/Remove methods below.
		/// </summary>
		private WeakEventListener<ContextMenuView, object, RoutedEventArgs> rootMouseLeftButtonDown;

		/// <summary>
		/// Placement overrides computed by SetRuntimeOverrides when the stored placement overflows.
		/// The matching getters return them only while IsShown is true, and a null value means the
		/// stored setting applies.
		/// </summary>
		private GlobalPoint runtimeStick = null;
		private HorizontalAlignment? runtimeHorizontalAlignment = null;
		private VerticalAlignment? runtimeVerticalAlignment = null;
		private bool? runtimeHasLeftConnector = null;
		private bool? runtimeHasRightConnector = null;
		private bool? runtimeHasTopConnector = null;
		private bool? runtimeHasBottomConnector = null;
		private Corners? runtimeCorners = null;
		private Corners? runtimeTitleCorners = null;

		private string menuStyleKey_Highlighted = string.Empty;
		/// <summary>
		/// Non-null only while ItemSelected runs. A Hide(null) triggered from inside the click
		/// handler can then still report the chosen item in MenuHidden.
		/// </summary>
		private ContextMenuItem lastSelectedItem = null;

		/// <summary>
		/// rootItem supplies the items; parent and child link the open submenu chain, and both are
		/// null for a root menu with no open submenu.
		/// </summary>
		private ContextMenuItem rootItem;
		private ContextMenuView parent;
		private ContextMenuView child;

		/// <summary>
		/// The connector setters keep at most one of these four stored flags true.
		/// </summary>
		private bool hasRightConnector = false;
		private bool hasLeftConnector = false;
		private bool hasTopConnector = false;
		private bool hasBottomConnector = false;

		private double connectorVerticalOffset = 0.0;
		private double connectorHorizontalOffset = 0.0;

		private bool disposed = false;


		/// <summary>
		/// Popup shared by every root menu. It is created lazily by InitializePopup, and at most
		/// one root menu is its child at a time.
		/// </summary>
		private static Popup menuHolder = null;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double ConnectorHeight
		{
			get { return (double)this.GetValue(ConnectorHeightProperty); }
			set { this.SetValue(ConnectorHeightProperty, value); }
		}
		/// <summary>
		/// Changing either connector size re-runs UpdateTransform through OnConnectorSizeChanged,
		/// because both the menu offset and the connector offset depend on it.
		/// </summary>
		public static DependencyProperty ConnectorHeightProperty = DependencyProperty.Register("ConnectorHeight", typeof(double), typeof(ContextMenuView), new PropertyMetadata(new PropertyChangedCallback(OnConnectorSizeChanged)));

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double ConnectorWidth
		{
			get { return (double)this.GetValue(ConnectorWidthProperty); }
			set { this.SetValue(ConnectorWidthProperty, value); }
		}
		public static DependencyProperty ConnectorWidthProperty = DependencyProperty.Register("ConnectorWidth", typeof(double), typeof(ContextMenuView), new PropertyMetadata(new PropertyChangedCallback(OnConnectorSizeChanged)));

		/// <summary>
		/// The getter prefers the runtime override while the menu is shown. Setting true clears the
		/// other three sides through their setters; their equality checks stop the chain after one
		/// pass. Setting false leaves the other sides unchanged.
		/// </summary>
		public bool HasRightConnector
		{
			get
			{
				if (this.IsShown && this.runtimeHasRightConnector.HasValue)
					return this.runtimeHasRightConnector.Value;
				return this.hasRightConnector;
			}
			set
			{
				if (hasRightConnector == value)
					return;

				hasRightConnector = value;
				OnPropertyChanged("HasRightConnector");

				if (hasRightConnector)
					this.HasTopConnector = this.HasLeftConnector = this.HasBottomConnector = false;
			}
		}
		public bool HasLeftConnector
		{
			get
			{
				if (this.IsShown && this.runtimeHasLeftConnector.HasValue)
					return this.runtimeHasLeftConnector.Value;
				return this.hasLeftConnector;
			}
			set
			{
				if (hasLeftConnector == value)
					return;

				hasLeftConnector = value;
				OnPropertyChanged("HasLeftConnector");

				if (hasLeftConnector)
					this.HasTopConnector = this.HasRightConnector = this.HasBottomConnector = false;
			}
		}
		public bool HasTopConnector
		{
			get
			{
				if (this.IsShown && this.runtimeHasTopConnector.HasValue)
					return this.runtimeHasTopConnector.Value;
				return this.hasTopConnector;
			}
			set
			{
				if (hasTopConnector == value)
					return;

				hasTopConnector = value;
				OnPropertyChanged("HasTopConnector");

				if (hasTopConnector)
					this.HasLeftConnector = this.HasRightConnector = this.HasBottomConnector = false;
			}
		}
		public bool HasBottomConnector
		{
			get
			{
				if (this.IsShown && this.runtimeHasBottomConnector.HasValue)
					return this.runtimeHasBottomConnector.Value;
				return this.hasBottomConnector;
			}
			set
			{
				if (hasBottomConnector == value)
					return;

				hasBottomConnector = value;
				OnPropertyChanged("HasBottomConnector");

				if (hasBottomConnector)
					this.HasLeftConnector = this.HasTopConnector = this.HasRightConnector = false;
			}
		}

		/// <summary>
		/// Y offset applied to the left and right connector transforms, so those connectors slide
		/// along the menu's vertical edge. Transforms missing from the template are skipped.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double ConnectorVerticalOffset
		{
			get { return this.connectorVerticalOffset; }
			private set
			{
				if (this.connectorVerticalOffset == value)
					return;

				this.connectorVerticalOffset = value;
				if (this.rightConnectorTranslate != null)
					this.rightConnectorTranslate.Y = this.connectorVerticalOffset;
				if (this.leftConnectorTranslate != null)
					this.leftConnectorTranslate.Y = this.connectorVerticalOffset;

				this.OnPropertyChanged("ConnectorVerticalOffset");
			}
		}
		/// <summary>
		/// X offset applied to the top and bottom connector transforms, so those connectors slide
		/// along the horizontal edge.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double ConnectorHorizontalOffset
		{
			get { return this.connectorHorizontalOffset; }
			private set
			{
				if (this.connectorHorizontalOffset == value)
					return;

				this.connectorHorizontalOffset = value;
				if (this.topConnectorTranslate != null)
					this.topConnectorTranslate.X = this.connectorHorizontalOffset;
				if (this.bottomConnectorTranslate != null)
					this.bottomConnectorTranslate.X = this.connectorHorizontalOffset;

				this.OnPropertyChanged("ConnectorHorizontalOffset");
			}
		}


		/// <summary>
		/// Shared setup for every public constructor. A menu starts with no parent, no child and no
		/// anchor, and uses the default normal and highlighted style keys.
		/// </summary>
		private ContextMenuView()
		{
			this.InitializeComponent();

			parent = null;
			child = null;
			stick = null;

			MenuStyleKey = "ContextMenuView_Normal";
			MenuStyleKey_Highlighted = "ContextMenuView_Highlighted";
		}
		public ContextMenuView(ContextMenuItem rootItem) : this()
		{
			this.rootItem = rootItem;
			ThemeManager.SetStyleKey(this, MenuStyleKey);
		}
		/// <summary>
		/// A null sequence gives an empty menu, and null entries are skipped. The items are wrapped
		/// in a new unnamed root item.
		/// </summary>
		public ContextMenuView(IEnumerable<ContextMenuItem> items) : this()
		{
			this.rootItem = new ContextMenuItem();
			if (items != null)
			{
				foreach (var item in items)
					if (item != null)
						this.rootItem.Items.Add(item);
			}
			ThemeManager.SetStyleKey(this, MenuStyleKey);
		}
		/// <summary>
		/// Submenu constructor, anchored to the hovered item view. Its corners omit top-left so
		/// that corner meets the parent item, and it takes the parent's Highlighted before it is
		/// shown, because that setter throws once the menu is visible.
		/// </summary>
		internal ContextMenuView(ContextMenuView parentMenu, ContextMenuItemView parentItem, ContextMenuItem rootItem) : this()
		{
			this.rootItem = rootItem;
			this.parent = parentMenu;
			this.stick = GlobalRelativePoint.Create(parentItem, double.NaN, -2, -2, double.NaN);

			menuCorners = Corners.UseTopRight | Corners.UseBottomLeft | Corners.UseBottomRight;
			titleCorners = Corners.UseTopRight;
			this.Highlighted = this.parent.Highlighted;

			// When the parent's Highlighted changes, the submenu adopts the parent's current child
			// key and clears its own highlighted key, so both states resolve to that key.
			this.parent.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == "Highlighted")
				{
					this.MenuStyleKey = this.parent.ChildMenuStyleKey;
					this.MenuStyleKey_Highlighted = string.Empty;
					this.Highlighted = this.parent.Highlighted;
				}
			};

			MenuStyleKey = this.parent.ChildMenuStyleKey;
			MenuStyleKey_Highlighted = string.Empty;
			this.RefreshStyleKey();
		}



		/// <summary>
		/// Called for each template application. Event handlers are moved only when the Root or
		/// CloseButton element actually changes. The primary presenter is refilled only when a
		/// different Presenter panel appears, so a repeated call with the same panel does not
		/// duplicate items.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			FrameworkElement newRoot = this.GetTemplateChild("Root") as FrameworkElement;
			if (this.root != newRoot)
			{
				if (this.root != null)
				{
					this.root.MouseEnter -= OnLayoutRootMouseEnter;
					this.root.MouseLeave -= OnLayoutRootMouseLeave;
				}
				this.root = newRoot;
				if (this.root != null)
				{
					this.root.MouseEnter += OnLayoutRootMouseEnter;
					this.root.MouseLeave += OnLayoutRootMouseLeave;
				}
			}

			this.contentArea = this.GetTemplateChild("ContentArea") as FrameworkElement;

			Panel newPresenter = this.GetTemplateChild("Presenter") as Panel;
			if (this.presenter != newPresenter)
			{
				this.presenter = newPresenter;
				if (this.presenter != null)
				{
					// Only non-secondary items go in the main presenter. If an item was hovered
					// before the template was reapplied, the hover moves to its new view.
					foreach (ContextMenuItem item in this.rootItem.Items.Where(item => !item.IsSecondary))
					{
						ContextMenuItemView itemView = new ContextMenuItemView(this, item);
						this.presenter.Children.Add(itemView);

						if (this.hoveredItemView != null && item == this.hoveredItemView.ItemData)
						{
							this.hoveredItemView = itemView;
							this.hoveredItemView.MouseOver = true;
						}
					}
				}
			}

			this.secondaryPresenter = this.GetTemplateChild("SecondaryPresenter") as Panel;
			if (this.secondaryPresenter != null)
			{
				// Secondary items are rebuilt on every call, and each view is forced to the normal
				// item style regardless of menu highlighting.
				foreach (ContextMenuItem item in this.rootItem.Items.Where(item => item.IsSecondary))
				{
					ContextMenuItemView itemView = new ContextMenuItemView(this, item);
					itemView.StyleOverriden = true;
					ThemeManager.SetStyleKey(itemView, "ContextMenuItemView_Normal"); 
					this.secondaryPresenter.Children.Add(itemView);

					if (this.hoveredItemView != null && item == this.hoveredItemView.ItemData)
					{
						this.hoveredItemView = itemView;
						this.hoveredItemView.MouseOver = true;
					}
				}
			}

			this.titleElement = this.GetTemplateChild("Title") as TextBlock;
			if (this.titleElement != null)
				this.titleElement.Text = this.title;

			ButtonBase newCloseButton = this.GetTemplateChild("CloseButton") as ButtonBase;
			if (this.closeButton != newCloseButton)
			{
				if (this.closeButton != null)
					this.closeButton.Click -= OnCloseButtonClick;
				this.closeButton = newCloseButton;
				if (this.closeButton != null)
					this.closeButton.Click += OnCloseButtonClick;
			}

			rightConnectorTranslate = this.GetTemplateChild("RightConnectorTranslate") as TranslateTransform;
			leftConnectorTranslate = this.GetTemplateChild("LeftConnectorTranslate") as TranslateTransform;
			topConnectorTranslate = this.GetTemplateChild("TopConnectorTranslate") as TranslateTransform;
			bottomConnectorTranslate = this.GetTemplateChild("BottomConnectorTranslate") as TranslateTransform;

			// Clearing the cached state names forces RefreshVisualStyle to call GoToState on the
			// freshly applied template.
			this.lastVisualState = this.lastMouseVisualState = string.Empty;
			// The unset default is replaced with RootVisual's height minus 50.
			if (double.IsPositiveInfinity(this.ContextMenuMaxHeight))
			{
				// For example, a root visual 800 high gives a maximum menu height of 750.
				double newHeight = Application.Current.RootVisual.RenderSize.Height - 50;
				this.ContextMenuMaxHeight = newHeight;
			}

			// Visual states are applied before positioning, because UpdateTransform measures the
			// control with its current template.
			this.RefreshVisualStyle();
			this.UpdateTransform();
		}

		private void OnLayoutRootMouseEnter(object sender, MouseEventArgs e)
		{
			this.mouseOver = true;
			this.RefreshVisualStyle();
		}
		/// <summary>
		/// ItemHovered(null) keeps an open submenu and its hovered item, so the pointer can leave
		/// this menu and move into the child.
		/// </summary>
		private void OnLayoutRootMouseLeave(object sender, MouseEventArgs e)
		{
			this.mouseOver = false;
			this.ItemHovered(null);
			this.RefreshVisualStyle();
		}
		/// <summary>
		/// The two state groups are updated independently, with transitions. Mouse state is
		/// Embedded when the menu sits in place; otherwise it is MouseOver while the pointer is
		/// over the menu, a submenu is open or the menu is itself a submenu, and MouseOut in all
		/// other cases.
		/// </summary>
		private void RefreshVisualStyle()
		{
			string state = this.highlighted ? "Highlighted" : "Normal";
			// Submenus, and menus with an open submenu, stay MouseOver.
			string mouseState = this.IsEmbedded ? "Embedded" : (this.mouseOver || this.child != null || this.parent != null) ? "MouseOver" : "MouseOut";

			if (this.lastVisualState != state)
				VisualStateManager.GoToState(this, this.lastVisualState = state, true);

			if (this.lastMouseVisualState != mouseState)
				VisualStateManager.GoToState(this, this.lastMouseVisualState = mouseState, true);
		}
		/// <summary>
		/// Swaps the theme style key between the normal and highlighted keys, and writes it only
		/// when it differs from the current one.
		/// </summary>
		private void RefreshStyleKey()
		{
			string key = this.highlighted ? this.MenuStyleKey_Highlighted : this.MenuStyleKey;
			if (ThemeManager.GetStyleKey(this) != key)
				ThemeManager.SetStyleKey(this, key);
		}
		/// <summary>
		/// MenuClosedFromButton is raised whether or not the menu closes. The following Hide(null)
		/// reports lastSelectedItem, which is null outside ItemSelected.
		/// </summary>
		private void OnCloseButtonClick(object sender, RoutedEventArgs e)
		{
			if (MenuClosedFromButton != null)
				MenuClosedFromButton(this);

			// if we're closing the main menu from a "close button", then
			//  don't close with an item selected...
			if (this.AutoCloseMenu)
				this.Hide(null);
		}


		/// <summary>
		/// Hovering the same view again does nothing. Leaving all items while a submenu is open
		/// also does nothing. Any other change closes the open submenu and clears the old hover; a
		/// disabled or null item then gets no hover.
		/// </summary>
		internal void ItemHovered(ContextMenuItemView item)
		{
			if (hoveredItemView == item)
				return;

			if (child != null && hoveredItemView != null && item == null)
				return;

			this.HideChildMenu();

			if (this.hoveredItemView != null)
			{
				this.hoveredItemView.MouseOver = false;
				this.hoveredItemView = null;
			}
			if (item == null || item.Disabled)
				return;

			this.hoveredItemView = item;
			if (this.hoveredItemView != null)
			{
				this.hoveredItemView.MouseOver = true;
				// Items with sub-items open a child menu anchored to their view. The child's left
				// and top edges sit at the anchor, and its clicks are routed to OnChildItemClick.
				if (this.hoveredItemView.HasSubItems)
				{
					child = new ContextMenuView(this, this.hoveredItemView, this.hoveredItemView.ItemData);
					child.MenuItemClicked += OnChildItemClick;
					child.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
					child.VerticalAlignment = System.Windows.VerticalAlignment.Top;
					child.Show();
				}
			}
		}
		/// <summary>
		/// Runs the item's own click action, then MenuItemClicked, then may close the menu. The
		/// finally block clears lastSelectedItem even if a handler throws.
		/// </summary>
		internal void ItemSelected(ContextMenuItemView item)
		{
			if (item == null || item.Disabled)
				return;

			try
			{
				lastSelectedItem = item.ItemData;
				item.ItemData.InvokeClicked();

				if (this.MenuItemClicked != null)
					MenuItemClicked(this, item.ItemData);

				// Only a menu that is not embedded closes itself on selection.
				if (this.AutoCloseMenu && !this.IsEmbedded)
					this.Hide(item.ItemData);
			}
			finally
			{
				lastSelectedItem = null;
			}
		}
		/// <summary>
		/// Re-raises a submenu click with this menu as sender, so a click deep in the chain reaches
		/// the root. Submenus always report AutoCloseMenu as false, so only the root closes the
		/// chain; an embedded root just folds its submenu.
		/// </summary>
		private void OnChildItemClick(ContextMenuView menu, ContextMenuItem item)
		{
			if (this.MenuItemClicked != null)
				MenuItemClicked(this, item);

			if (this.AutoCloseMenu)
			{
				if (!this.IsEmbedded)
					this.Hide(item);
				else
				{
					this.HideChildMenu();
					this.ItemHovered(null);
				}
			}
		}


		/// <summary>
		/// Cannot change while shown and throws if tried. A change swaps the style key, refreshes
		/// visual state and notifies submenus, which are listening to this property.
		/// </summary>
		public bool Highlighted
		{
			get
			{
				return this.highlighted;
			}
			set
			{
				if (this.highlighted == value)
					return;

				if (this.IsShown)
					throw new InvalidOperationException("Cannot set highlighted property when menu is visible.");

				this.highlighted = value;
				RefreshStyleKey();

				this.RefreshVisualStyle();

				this.OnPropertyChanged("Highlighted");
			}
		}
		public bool HasTitle
		{
			get
			{
				return this.hasTitle;
			}
			set
			{
				if (this.hasTitle == value)
					return;

				this.hasTitle = value;
				this.RefreshVisualStyle();
				this.OnPropertyChanged("HasTitle");
			}
		}
		public bool HasCloseButton
		{
			get
			{
				return this.hasCloseButton;
			}
			set
			{
				if (this.hasCloseButton == value)
					return;

				this.hasCloseButton = value;
				this.RefreshVisualStyle();
				this.OnPropertyChanged("HasCloseButton");
			}
		}
		public bool HasIcons
		{
			get
			{
				return this.hasIcons;
			}
			set
			{
				if (this.hasIcons == value)
					return;

				this.hasIcons = value;
				this.RefreshVisualStyle();
				this.OnPropertyChanged("HasIcons");
			}
		}

		/// <summary>
		/// A non-empty title turns HasTitle on. Clearing the title leaves HasTitle as it was.
		/// </summary>
		public string Title
		{
			get { return this.title; }
			set
			{
				if (this.title == value)
					return;

				this.title = value;
				if (this.titleElement != null)
					this.titleElement.Text = value;

				if (!string.IsNullOrEmpty(this.title))
					this.HasTitle = true;

				this.OnPropertyChanged("Title");
			}
		}

		/// <summary>
		/// While shown, the getter returns the mirrored anchor if SetRuntimeOverrides made one. The
		/// setter only invalidates the arrange of a visual parent, and popup placement follows on
		/// the next UpdateTransform.
		/// </summary>
		public GlobalPoint StickTo
		{
			get { return this.IsShown && this.runtimeStick != null ? this.runtimeStick : this.stick; }
			set
			{
				if (this.stick == value)
					return;

				this.stick = value;
				UIElement parent = global::System.Windows.Media.VisualTreeHelper.GetParent(this) as UIElement;
				if (parent != null)
					parent.InvalidateArrange();

				this.OnPropertyChanged("StickTo");
			}
		}
		public Corners MenuCorners
		{
			// While shown, the getter returns the mirrored corners if SetRuntimeOverrides made
			// them; otherwise it returns the stored value.
			get { return this.IsShown && this.runtimeCorners.HasValue ? this.runtimeCorners.Value : this.menuCorners; }
			set
			{
				if (this.menuCorners == value)
					return;

				this.menuCorners = value;
				this.OnPropertyChanged("MenuCorners");
			}
		}
		public Corners TitleCorners
		{
			get { return this.IsShown && this.runtimeTitleCorners.HasValue ? this.runtimeTitleCorners.Value : this.titleCorners; }
			set
			{
				if (this.titleCorners == value)
					return;

				this.titleCorners = value;
				this.OnPropertyChanged("TitleCorners");
			}
		}


		/// <summary>
		/// An embedded menu counts as shown when it is Visible. A popup menu counts as shown only
		/// while it is the child of its own popup or the shared holder, and that popup is open.
		/// </summary>
		public bool IsShown
		{
			get
			{
				if (this.IsEmbedded)
					return this.Visibility == Visibility.Visible;

				return (this.selfPopup != null && this.selfPopup.Child == this && this.selfPopup.IsOpen) ||
					(ContextMenuView.menuHolder != null && ContextMenuView.menuHolder.Child == this && ContextMenuView.menuHolder.IsOpen);
			}
		}
		public bool IsHidden { get { return !this.IsShown; } }

		/// <summary>
		/// In the visual tree other than as a popup's child (on WPF that child's visual parent is
		/// the popup root, its logical parent the popup).
		/// </summary>
		private bool IsEmbedded
		{
			// True when the menu has a visual parent but its logical parent is not a Popup.
			get { return global::System.Windows.Media.VisualTreeHelper.GetParent(this) != null && !(this.Parent is Popup); }
		}

		/// <summary>
		/// Alignment actually used for placement. It is the runtime override while shown, if one
		/// exists, and otherwise the HorizontalAlignment property.
		/// </summary>
		private HorizontalAlignment ActualHorizontalAlignment
		{
			get { return (this.IsShown && this.runtimeHorizontalAlignment.HasValue) ? this.runtimeHorizontalAlignment.Value : this.HorizontalAlignment; }
		}
		private VerticalAlignment ActualVerticalAlignment
		{
			get { return (this.IsShown && this.runtimeVerticalAlignment.HasValue) ? this.runtimeVerticalAlignment.Value : this.VerticalAlignment; }
		}


		/// <summary>
		///     Hides you from visible existence, and not the parent.
		/// </summary>
		public bool AutoHideMenu
		{
			get { return parent == null ? autoHideEnabled : false; }
			set
			{
				if (autoHideEnabled == value)
					return;

				autoHideEnabled = value;
				OnPropertyChanged("AutoHideMenu");
			}
		}
		/// <summary>
		///     Hides you and the parent.
		/// </summary>
		public bool AutoCloseMenu
		{
			get { return parent == null ? autoCloseEnabled : false; }
			set
			{
				if (autoCloseEnabled == value)
					return;

				autoCloseEnabled = value;
				OnPropertyChanged("AutoCloseMenu");
			}
		}

		/// <summary>
		/// Guarded by autoHideGlobalHandleAdded, so repeated Show calls attach one handler. The
		/// handler is added with handledEventsToo set to true, so clicks already handled by other
		/// controls still reach it.
		/// </summary>
		private void AddGlobalLeftButtonDownHandler()
		{
			if (autoHideGlobalHandleAdded)
				return;

			if (this.rootMouseLeftButtonDown != null)
			{
				this.rootMouseLeftButtonDown.Detach();
				this.rootMouseLeftButtonDown = null;
			}

			this.rootMouseLeftButtonDown = new WeakEventListener<ContextMenuView, object, RoutedEventArgs>(this);
			this.rootMouseLeftButtonDown.OnEventAction = (instance, source, eventArgs) => instance.OnVisualRootMouseLeftButtonDown(source, eventArgs);
			this.rootMouseLeftButtonDown.OnDetachAction = weakEventListener => Application.Current.RootVisual.MouseLeftButtonDown -= weakEventListener.OnEvent;

			Application.Current.RootVisual.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.rootMouseLeftButtonDown.OnEvent), true);
			autoHideGlobalHandleAdded = true;

		}
		/// <summary>
		/// Detaches the listener and clears the flag. It does nothing if no handler was added.
		/// </summary>
		private void RemoveGlobalLeftButtonDownHandler()
		{
			if (!autoHideGlobalHandleAdded)
				return;

			if (this.rootMouseLeftButtonDown != null)
			{
				this.rootMouseLeftButtonDown.Detach();
				this.rootMouseLeftButtonDown = null;
			}
			autoHideGlobalHandleAdded = false;
		}
		/// <summary>
		/// Clicks inside this menu or any submenu below it are ignored, found by walking the child
		/// links. A click elsewhere, or one whose source is not a UIElement, hides the menu when
		/// AutoHideMenu is on; otherwise it only folds the submenus and clears the hover.
		/// </summary>
		private void OnVisualRootMouseLeftButtonDown(object sender, RoutedEventArgs e)
		{
			if (e.OriginalSource is UIElement)
			{
				UIElement orig = (UIElement)e.OriginalSource;

				List<UIElement> elements = new List<UIElement>();
				for (ContextMenuView c = this; c != null; c = c.child)
					elements.Add(c);

				foreach (var element in elements)
				{
					if (orig.IsChildOf(element))
						return;
				}
			}

			if (this.AutoHideMenu)
				this.Hide(null);
			else
			{
				this.HideChildMenu();
				this.ItemHovered(null);
			}
		}

		public event Action<ContextMenuView, ContextMenuItem> MenuItemClicked;
		public event Action<ContextMenuView> MenuClosedFromButton;


		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Creates the shared holder once. It also hooks the root visual's LayoutUpdated, so
		/// whichever root menu is in the holder is repositioned on every layout pass.
		/// </summary>
		private static void InitializePopup()
		{
			if (menuHolder != null)
				return;

			menuHolder = new Popup();
			((FrameworkElement)(Application.Current.RootVisual)).LayoutUpdated += OnLayoutUpdated;
		}
		/// <summary>
		/// Only a ContextMenuView child is repositioned. Its UpdateTransform also walks down to its
		/// open submenus.
		/// </summary>
		private static void OnLayoutUpdated(object sender, EventArgs e)
		{
			if (menuHolder == null || menuHolder.Child == null || !(menuHolder.Child is ContextMenuView))
				return;

			((ContextMenuView)menuHolder.Child).UpdateTransform();
		}

		/// <summary>
		/// Throws once Dispose has run, and Hide always calls Dispose, so a hidden instance cannot
		/// be reopened.
		/// </summary>
		public void Show()
		{
			if (this.disposed)
				throw new InvalidOperationException("You can only show a context menu view once!");

			// A root menu without a logical parent first hides whatever root menu occupies the
			// shared holder, keeping one root popup at a time. A menu already in the holder has
			// the popup as Parent and is not hidden here.
			if (this.Parent == null)
			{
				if (parent == null)
					ContextMenuView.HideMenu();
			}

			this.AddGlobalLeftButtonDownHandler();
			if (this.parent == null)
			{
				// alright, which means we're not a child.
				// is anything already popped up by this menu?
				if (global::System.Windows.Media.VisualTreeHelper.GetParent(this) != null)
				{
					OnPropertyChanged("IsShown");
					OnPropertyChanged("IsHidden");

					if (Visibility != Visibility.Visible)
						Visibility = Visibility.Visible;
					this.RefreshVisualStyle();

					this.LayoutUpdated += (s, a) => this.UpdateTransform();
					return;
				}
				// Only root popup menus start loading placeholder items.
				this.LoadAsyncItems();
				ContextMenuView.InitializePopup();
			}
			else
			{
				// if this is a child, then we gotta get our own poppup...
				if (this.selfPopup == null)
					this.selfPopup = new Popup();
			}
			// whatever we'll use to show, it needs to be connected to the first
			//  visual child of the all-powerful "layout root" (that you're not allowed to touch)
			Popup popup = this.selfPopup ?? ContextMenuView.menuHolder;
			// A popup that is not yet in the visual tree is added to the first Panel found by a
			// depth-first search from the root visual. Null entries are skipped, and because
			// children are pushed in order, later children are searched first.
			if (global::System.Windows.Media.VisualTreeHelper.GetParent(popup) == null)
			{
				Stack<DependencyObject> items = new Stack<DependencyObject>();
				items.Push(Application.Current.RootVisual);

				while (items.Count > 0)
				{
					DependencyObject item = items.Pop();
					if (item == null)
						continue;

					if (item is Panel)
					{
						// we just need to add the menus holder popup to the root visual
						(item as Panel).Children.Add(popup);
						break;
					}
					for (int i = 0; i < global::System.Windows.Media.VisualTreeHelper.GetChildrenCount(item); i++)
						items.Push(global::System.Windows.Media.VisualTreeHelper.GetChild(item, i));
				}
			}
			// The popup is emptied before this menu is assigned as its child.
			if (popup.Child != null)
				popup.Child = null;

			popup.Child = this;
			// IsShown is still false here, so this first UpdateTransform uses the stored
			// placement. The overrides take effect in later passes: the root visual's
			// LayoutUpdated for root menus, or the parent's UpdateTransform for submenus.
			this.SetRuntimeOverrides();
			this.UpdateTransform();
			popup.IsOpen = true;

			this.OnPropertyChanged("IsShown");
			this.OnPropertyChanged("IsHidden");

			// Raised after opening, so bindings re-read connector and corner getters that now
			// return any overrides.
			this.FireRuntimePropertyChangedEvents();
		}
		private void LoadAsyncItems()
		{
			foreach (ContextMenuItem item in this.rootItem.Items)
			{
				if (item is ContextMenuPlaceholderItem)
				{
					ContextMenuPlaceholderItem placeholderItem = (ContextMenuPlaceholderItem)item;
					placeholderItem.ItemsLoaded += OnPlaceholderItemsLoaded;
					placeholderItem.LoadAsync();
				}
			}
		}
		/// <summary>
		/// Replaces the placeholder's view with views for the loaded items, at the same index.
		/// Inserting the reversed list keeps the order: loaded [a, b] inserts b, then a before it,
		/// giving a, b. If no view for the placeholder is found, nothing changes, and a null array
		/// just removes the placeholder.
		/// </summary>
		private void OnPlaceholderItemsLoaded(ContextMenuPlaceholderItem sender, ContextMenuItem[] items)
		{
			if (this.presenter == null)
				base.ApplyTemplate();

			int index = 0;
			for (; index < this.presenter.Children.Count; index++)
			{
				if (this.presenter.Children[index] is ContextMenuItemView && ((ContextMenuItemView)this.presenter.Children[index]).ItemData == sender)
					break;
			}
			if (index >= this.presenter.Children.Count)
				return;

			this.presenter.Children.RemoveAt(index);
			foreach (ContextMenuItem item in (items ?? new ContextMenuItem[0]).Reverse())
				this.presenter.Children.Insert(index, new ContextMenuItemView(this, item));
		}

		/// <summary>
		/// Puts the menu's left edge at the anchor and centres it vertically, with the connector on
		/// the left. The other three ShowAt methods follow the same pattern for their side.
		/// </summary>
		public void ShowAtRight(UIElement component)
		{
			this.StickTo = GlobalRelativePoint.Create(component, double.NaN, double.NaN, 0.0, double.NaN);
			this.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Left;
			this.VerticalAlignment = global::System.Windows.VerticalAlignment.Center;
			this.HasLeftConnector = true;
			this.Show();
		}
		public void ShowAtLeft(UIElement component)
		{
			this.StickTo = GlobalRelativePoint.Create(component, 0.0, double.NaN, double.NaN, double.NaN);
			this.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Right;
			this.VerticalAlignment = global::System.Windows.VerticalAlignment.Center;
			this.HasRightConnector = true;
			this.Show();
		}
		public void ShowAtTop(UIElement component)
		{
			this.StickTo = GlobalRelativePoint.Create(component, double.NaN, 0.0, double.NaN, double.NaN);
			this.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Center;
			this.VerticalAlignment = global::System.Windows.VerticalAlignment.Bottom;
			this.HasBottomConnector = true;
			this.Show();
		}
		public void ShowAtBottom(UIElement component)
		{
			this.StickTo = GlobalRelativePoint.Create(component, double.NaN, double.NaN, double.NaN, 0.0);
			this.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Center;
			this.VerticalAlignment = global::System.Windows.VerticalAlignment.Top;
			this.HasTopConnector = true;
			this.Show();
		}

		/// <summary>
		/// Does nothing without an anchor or when the menu already has a visual parent. If
		/// measuring against the root visual throws, the method returns before the old overrides
		/// are cleared.
		/// </summary>
		private void SetRuntimeOverrides()
		{
			if (this.StickTo == null || global::System.Windows.Media.VisualTreeHelper.GetParent(this) != null)
				return;

			Rect area = Rect.Empty;
			try
			{
				area = new Rect(new Point(0, 0), Application.Current.RootVisual.RenderSize);
				this.Measure(new Size(area.Width, area.Height));
			}
			catch { return; }

			// All overrides are cleared first, so a placement that now fits uses the stored
			// settings again.
			this.runtimeHasBottomConnector = null;
			this.runtimeHasLeftConnector = null;
			this.runtimeHasRightConnector = null;
			this.runtimeHasTopConnector = null;
			this.runtimeHorizontalAlignment = null;
			this.runtimeVerticalAlignment = null;
			this.runtimeStick = null;

			this.runtimeCorners = null;
			this.runtimeTitleCorners = null;

			double left, top;
			bool overV, overH;
			// The check uses the stored fields, not the getters, so earlier overrides cannot
			// influence it.
			if (ComputeMenuPosition(stick, this.HorizontalAlignment, this.VerticalAlignment, hasRightConnector, hasTopConnector, hasLeftConnector, hasBottomConnector, area, out left, out top, out overV, out overH))
				// all is well! no need to override!
				return;

			// A side connector with horizontal overflow flips the menu to the other side. For
			// example, ShowAtRight near the right edge becomes a right connector, Right alignment,
			// a mirrored anchor and mirrored corners. Top and bottom overrides stay null.
			if ((hasRightConnector || hasLeftConnector) && overH)
			{
				this.runtimeHasLeftConnector = !this.hasLeftConnector;
				this.runtimeHasRightConnector = !this.hasRightConnector;
				this.runtimeHorizontalAlignment = ReverseAlignment(this.HorizontalAlignment);
				this.runtimeStick = ReverseGlobalPoint(this.stick, true, false);
				this.runtimeCorners = ReverseCorners(this.menuCorners, true, false);
				this.runtimeTitleCorners = GetTitleCorners(this.runtimeCorners.Value);
			}
			else if ((hasBottomConnector || hasTopConnector) && overV)
			{
				this.runtimeHasTopConnector = !this.hasTopConnector;
				this.runtimeHasBottomConnector = !this.hasBottomConnector;
				this.runtimeVerticalAlignment = ReverseAlignment(this.VerticalAlignment);
				this.runtimeStick = ReverseGlobalPoint(this.stick, false, true);
				this.runtimeCorners = ReverseCorners(this.menuCorners, false, true);
				this.runtimeTitleCorners = GetTitleCorners(this.runtimeCorners.Value);
			}
			else if (!hasRightConnector && !hasLeftConnector && !hasTopConnector && !hasBottomConnector)
			{
				if ((this.HorizontalAlignment == global::System.Windows.HorizontalAlignment.Left || this.HorizontalAlignment == global::System.Windows.HorizontalAlignment.Right) &&
					ComputeMenuPosition(
						ReverseGlobalPoint(this.stick, true, false),
						ReverseAlignment(this.HorizontalAlignment),
						this.VerticalAlignment,
						false, false, false, false,
						area,
						out left, out top, out overV, out overH))
				{
					this.runtimeStick = ReverseGlobalPoint(this.stick, true, false);
					this.runtimeHorizontalAlignment = ReverseAlignment(this.HorizontalAlignment);
					this.runtimeCorners = ReverseCorners(this.menuCorners, true, false);
					this.runtimeTitleCorners = GetTitleCorners(this.runtimeCorners.Value);
				}
				else if ((this.VerticalAlignment == global::System.Windows.VerticalAlignment.Top || this.VerticalAlignment == global::System.Windows.VerticalAlignment.Bottom) &&
					ComputeMenuPosition(
						ReverseGlobalPoint(this.stick, false, true),
						this.HorizontalAlignment,
						ReverseAlignment(this.VerticalAlignment),
						false, false, false, false,
						area,
						out left, out top, out overV, out overH))
				{
					this.runtimeStick = ReverseGlobalPoint(this.stick, false, true);
					this.runtimeVerticalAlignment = ReverseAlignment(this.VerticalAlignment);
					this.runtimeCorners = ReverseCorners(this.menuCorners, false, true);
					this.runtimeTitleCorners = GetTitleCorners(this.runtimeCorners.Value);
				}
				else if ((this.HorizontalAlignment == global::System.Windows.HorizontalAlignment.Left || this.HorizontalAlignment == global::System.Windows.HorizontalAlignment.Right) &&
					(this.VerticalAlignment == global::System.Windows.VerticalAlignment.Top || this.VerticalAlignment == global::System.Windows.VerticalAlignment.Bottom) &&
					ComputeMenuPosition(
						ReverseGlobalPoint(this.stick, true, true),
						ReverseAlignment(this.HorizontalAlignment),
						ReverseAlignment(this.VerticalAlignment),
						false, false, false, false,
						area,
						out left, out top, out overV, out overH))
				{
					this.runtimeStick = ReverseGlobalPoint(this.stick, true, true);
					this.runtimeHorizontalAlignment = ReverseAlignment(this.HorizontalAlignment);
					this.runtimeVerticalAlignment = ReverseAlignment(this.VerticalAlignment);
					this.runtimeCorners = ReverseCorners(this.menuCorners, true, true);
					this.runtimeTitleCorners = GetTitleCorners(this.runtimeCorners.Value);
				}
			}
		}
		/// <summary>
		/// Only connector and corner changes are announced. Alignment and StickTo overrides raise
		/// no PropertyChanged.
		/// </summary>
		private void FireRuntimePropertyChangedEvents()
		{
			if (this.runtimeHasBottomConnector.HasValue)
				OnPropertyChanged("HasBottomConnector");
			if (this.runtimeHasLeftConnector.HasValue)
				OnPropertyChanged("HasLeftConnector");
			if (this.runtimeHasRightConnector.HasValue)
				OnPropertyChanged("HasRightConnector");
			if (this.runtimeHasTopConnector.HasValue)
				OnPropertyChanged("HasTopConnector");

			if (this.runtimeCorners.HasValue)
				OnPropertyChanged("MenuCorners");
			if (this.runtimeTitleCorners.HasValue)
				OnPropertyChanged("TitleCorners");
		}
		/// <summary>
		/// A result corner is set when its mirror along a requested axis is present. Top-left, for
		/// example, comes from bottom-left when flipping vertically or from top-right when flipping
		/// horizontally. A submenu's TR|BL|BR flipped horizontally gives TL|BL|BR.
		/// </summary>
		private static Corners ReverseCorners(Corners corners, bool horizontally, bool vertically)
		{
			Corners result = Corners.None;

			if (!(((corners & Corners.UseBottomLeft) != Corners.UseBottomLeft || !vertically) && ((corners & Corners.UseTopRight) != Corners.UseTopRight || !horizontally)))
				result |= Corners.UseTopLeft;

			if (!(((corners & Corners.UseBottomRight) != Corners.UseBottomRight || !vertically) && ((corners & Corners.UseTopLeft) != Corners.UseTopLeft || !horizontally)))
				result |= Corners.UseTopRight;

			if (!(((corners & Corners.UseTopRight) != Corners.UseTopRight || !vertically) && ((corners & Corners.UseBottomLeft) != Corners.UseBottomLeft || !horizontally)))
				result |= Corners.UseBottomRight;

			if (!(((corners & Corners.UseTopLeft) != Corners.UseTopLeft || !vertically) && ((corners & Corners.UseBottomRight) != Corners.UseBottomRight || !horizontally)))
				result |= Corners.UseBottomLeft;

			return result;
		}
		/// <summary>
		/// Keeps only the top two corners, because the title sits along the top edge.
		/// </summary>
		private static Corners GetTitleCorners(Corners menuCorners)
		{
			return menuCorners & (Corners.UseTopLeft | Corners.UseTopRight);
		}
		/// <summary>
		/// Along each flipped axis, swaps the opposite offsets and negates them. For example, left
		/// 5 and right 10 become left -10 and right -5. Points that are not GlobalRelativePoint are
		/// returned unchanged.
		/// </summary>
		private static GlobalPoint ReverseGlobalPoint(GlobalPoint source, bool horizontally, bool vertically)
		{
			if (source is GlobalRelativePoint)
			{
				GlobalRelativePoint p = (GlobalRelativePoint)source;

				double left = horizontally ? -p.OffsetRight : p.OffsetLeft;
				double right = horizontally ? -p.OffsetLeft : p.OffsetRight;
				double top = vertically ? -p.OffsetBottom : p.OffsetTop;
				double bottom = vertically ? -p.OffsetTop : p.OffsetBottom;

				return new GlobalRelativePoint(p.Rectangle, left, top, right, bottom);
			}
			else return source;
		}
		/// <summary>
		/// Swaps Left and Right. Center and Stretch come back unchanged.
		/// </summary>
		private static HorizontalAlignment ReverseAlignment(HorizontalAlignment align)
		{
			if (align == System.Windows.HorizontalAlignment.Left)
				return System.Windows.HorizontalAlignment.Right;
			else if (align == System.Windows.HorizontalAlignment.Right)
				return System.Windows.HorizontalAlignment.Left;
			else return align;
		}
		private static VerticalAlignment ReverseAlignment(VerticalAlignment align)
		{
			if (align == System.Windows.VerticalAlignment.Top)
				return System.Windows.VerticalAlignment.Bottom;
			else if (align == System.Windows.VerticalAlignment.Bottom)
				return System.Windows.VerticalAlignment.Top;
			else return align;
		}

		/// <summary>
		/// Without an anchor, or when the menu is collapsed, this only forwards to an open submenu,
		/// and only when the menu is in the visual tree.
		/// </summary>
		private void UpdateTransform()
		{
			if (this.StickTo == null || this.Visibility == Visibility.Collapsed)
			{
				if (child != null && global::System.Windows.Media.VisualTreeHelper.GetParent(this) != null)
				{
					// sometimes this menu is still validating, But we're already being show, and the layout is updating our transform
					//		via the rootVisual's layout event
					child.UpdateTransform();
				}
				return;
			}

			Rect area = Rect.Empty;
			try
			{
				area = new Rect(new Point(0, 0), Application.Current.RootVisual.RenderSize);
				this.Measure(new Size(area.Width, area.Height));
			}
			catch { return; }

			double left, top;
			bool overV, overH;
			ComputeMenuPosition(
				StickTo, this.ActualHorizontalAlignment, this.ActualVerticalAlignment, HasRightConnector, HasTopConnector, HasLeftConnector, HasBottomConnector,
				area,
				out left, out top, out overV, out overH);

			// An anchor that resolves to NaN hides the root menu in the shared holder, even when
			// this is a submenu.
			if (double.IsNaN(left) || double.IsNaN(top))
				HideMenu();
			else
			{
				var popup = selfPopup ?? ContextMenuView.menuHolder;
				if (popup != null && popup.Child == this)
				{
					// where we are in the world of the root visual...
					left = Math.Max(area.Left, Math.Min(left, area.Width - this.DesiredSize.Width));
					top = Math.Max(area.Top, Math.Min(top, area.Height - this.DesiredSize.Height));
					// On WPF the popup is a window of the menu's size: the popup is placed there,
					// relative to the root visual, and the menu is not moved inside it.
					popup.Placement = PlacementMode.Relative;
					popup.PlacementTarget = Application.Current.RootVisual;
					popup.HorizontalOffset = Math.Round(left);
					popup.VerticalOffset = Math.Round(top);
					left = top = 0;
				}

				this.RenderTransform = new TranslateTransform() { X = Math.Round(left), Y = Math.Round(top) };

				if (root != null)
				{
					// The connector is centred on the anchor in the menu's own coordinates. With
					// p.Y = 40.3 and ConnectorHeight 12, the offset is 40.3 - 6 + 1 = 35.3,
					// because any fractional part adds 1.
					Point p = StickTo.GetPoint(root);
					double decimalHeight = p.Y - Math.Floor(p.Y);
					double offsetV = p.Y - (ConnectorHeight / 2) + Math.Ceiling(decimalHeight);

					ConnectorVerticalOffset = offsetV;

					double decimalWidth = p.X - Math.Floor(p.X);
					double offsetH = p.X - (ConnectorWidth / 2) + Math.Ceiling(decimalWidth);

					ConnectorHorizontalOffset = offsetH;
				}

				// Submenus are repositioned after their parent, so they follow it.
				if (child != null)
					child.UpdateTransform();
			}
		}

		/// <summary>
		///     Computes the position in "Application.Current.RootVisual" of this menu, while taking it's alignments into account.
		/// </summary>
		private bool ComputeMenuPosition(GlobalPoint stickTo, HorizontalAlignment hAlign, VerticalAlignment vAlign, bool hasRightConnector, bool hasTopConnector, bool hasLeftConnector, bool hasBottomConnector, Rect area,
			out double left, out double top,
			out bool overflowVertical, out bool overflowHorizontal)
		{
			overflowVertical = overflowHorizontal = false;

			Point p = (stickTo ?? this.StickTo).GetPoint(Application.Current.RootVisual);
			left = p.X;
			top = p.Y;

			if (double.IsNaN(left) || double.IsNaN(top))
			{
				left = top = double.NaN;
				return false;
			}

			if (hAlign == global::System.Windows.HorizontalAlignment.Center)
				left = left - (this.DesiredSize.Width / 2);
			else if (hAlign == global::System.Windows.HorizontalAlignment.Right)
				left = left - this.DesiredSize.Width;

			if (vAlign == global::System.Windows.VerticalAlignment.Center)
				top = top - (this.DesiredSize.Height / 2);
			else if (vAlign == global::System.Windows.VerticalAlignment.Bottom)
				top = top - this.DesiredSize.Height;

			// A left or right connector shifts the menu vertically by half the connector height. A
			// top or bottom connector shifts it horizontally by half the connector width.
			bool hasVerticalConnector = hasRightConnector || hasLeftConnector;
			bool hasHorizontalConnector = hasTopConnector || hasBottomConnector;

			// oh man, we need to offset based on the connector's offset...
			if (hasVerticalConnector)
			{
				if (vAlign == global::System.Windows.VerticalAlignment.Top)
					top = top - (ConnectorHeight / 2);
				else if (vAlign == global::System.Windows.VerticalAlignment.Bottom)
					top = top + (ConnectorHeight / 2);
				// otherwise it's center, and that just needs to not move, because the connector will be placed in the middle automatically
			}
			if (hasHorizontalConnector)
			{
				if (hAlign == global::System.Windows.HorizontalAlignment.Left)
					left = left - (ConnectorWidth / 2);
				else if (hAlign == global::System.Windows.HorizontalAlignment.Right)
					left = left + (ConnectorWidth / 2);
				// same as above, nothing happen's when it's in dead center...
			}

			overflowHorizontal = (left < area.Left) || ((left + this.DesiredSize.Width) > area.Right);
			overflowVertical = (top < area.Top) || ((top + this.DesiredSize.Height) > area.Bottom);

			return !overflowHorizontal && !overflowVertical;
		}


		public void Hide()
		{
			this.Hide(null);
		}
		/// <summary>
		/// The order is: close the submenu chain, detach the global handler, clear the hover, then
		/// dispose the item tree. An embedded root only collapses after that.
		/// </summary>
		private void Hide(ContextMenuItem selectedItem)
		{
			if (!this.IsShown)
				return;

			this.HideChildMenu();
			this.RemoveGlobalLeftButtonDownHandler();
			this.ItemHovered(null);
			this.Dispose();

			if (this.parent == null)
			{
				// i'm the "root" context menu, and if I'm currently a child in an embedded tree, then I need to
				//  disappear but not dispose my popups
				// Embedded root menus only collapse, and return before IsShown/IsHidden and
				// MenuHidden are raised.
				if (this.IsEmbedded)
				{
					this.Visibility = Visibility.Collapsed;
					return;
				}
				// Ensures the shared holder exists before it is used below.
				ContextMenuView.InitializePopup();
			}
			else
			{
				// if this is a child, then we gotta get our own poppup...
				if (this.selfPopup == null)
					this.selfPopup = new Popup();
			}

			// Closes the popup and disposes its child. For this menu that second Dispose returns
			// at once because of the disposed flag.
			Popup popup = this.selfPopup ?? ContextMenuView.menuHolder;
			{
				popup.IsOpen = false;
				if (popup.Child != null)
				{
					if (popup.Child is IDisposable)
						((IDisposable)popup.Child).Dispose();

					popup.Child = null;
				}
			}

			this.OnPropertyChanged("IsShown");
			this.OnPropertyChanged("IsHidden");
			if (this.MenuHidden != null)
				this.MenuHidden(this, new ContextMenuHiddenEventArgs(selectedItem ?? lastSelectedItem));
		}
		/// <summary>
		/// Hides the child and unsubscribes from its clicks, so a folded submenu no longer forwards
		/// clicks.
		/// </summary>
		private void HideChildMenu()
		{
			if (this.child != null)
			{
				this.child.Hide(null);
				this.child.MenuItemClicked -= OnChildItemClick;
				this.child = null;
			}
		}
		/// <summary>
		/// Where the shown menu is stuck to, or null when no menu is shown.
		/// </summary>
		public static GlobalPoint GetStickTo()
		{
			return IsMenuVisible ? ((ContextMenuView)ContextMenuView.menuHolder.Child).StickTo : null;
		}

		/// <summary>
		/// Hides only the root menu held in the shared popup. Its submenus close through its Hide.
		/// </summary>
		public static void HideMenu()
		{
			if (ContextMenuView.menuHolder != null && ContextMenuView.menuHolder.Child != null && ContextMenuView.menuHolder.Child is ContextMenuView)
				((ContextMenuView)ContextMenuView.menuHolder.Child).Hide(null);
		}
		/// <summary>
		/// Checks only that the holder holds a menu, not whether it is open. Hide clears the
		/// holder's Child, which makes this false.
		/// </summary>
		public static bool IsMenuVisible
		{
			get
			{
				return ContextMenuView.menuHolder != null && ContextMenuView.menuHolder.Child != null && ContextMenuView.menuHolder.Child is ContextMenuView;
			}
		}

		private static void OnConnectorSizeChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
		{
			if (target is ContextMenuView)
				((ContextMenuView)target).UpdateTransform();
		}

		/// <summary>
		/// Indexes run over all items, secondary ones included. An item that is absent, or a null
		/// Items list, gives -1.
		/// </summary>
		internal int IndexOf(ContextMenuItem item)
		{
			if (this.rootItem.Items == null)
				return -1;
			return rootItem.Items.IndexOf(item);
		}
		internal bool IsFirstSibling(ContextMenuItem item)
		{
			int index = this.IndexOf(item);
			return index == 0;
		}
		internal bool IsLastSibling(ContextMenuItem item)
		{
			int index = this.IndexOf(item);
			return index == (this.rootItem.Items.Count - 1);
		}
		internal bool IsInnerSibling(ContextMenuItem item)
		{
			int index = this.IndexOf(item);
			return index > 0 && index < (this.rootItem.Items.Count - 1);
		}



		/// <summary>
		/// Disposes the whole item tree iteratively. Each item's children are pushed before the
		/// item itself is disposed. Popups and handlers are left to Hide, and the flag makes later
		/// Show calls throw.
		/// </summary>
		public void Dispose()
		{
			if (this.disposed)
				return;

			Stack<ContextMenuItem> items = new Stack<ContextMenuItem>();
			items.Push(rootItem);
			while (items.Count > 0)
			{
				ContextMenuItem item = items.Pop();
				if (item == null)
					continue;

				foreach (ContextMenuItem citem in item.Items)
				{
					items.Push(citem);
				}

				item.Dispose();
			}
			disposed = true;
		}
	}
}
