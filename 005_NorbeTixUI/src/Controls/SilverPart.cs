/*
 * Implements a templated panel with a title header, collapsible content, header buttons for
 * expand, collapse, help, actions and close, and a hover menu placed on an adorner layer.
 * Appearance flags arrive by two routes: a nullable designer override pushes its value into the
 * matching dependency property, and when the override is null, UpdateSilverPartProperties fills
 * that property from the portal settings for the current SilverPartType. Most of these dependency
 * properties run PerformLayout when their value changes. Template parts are fetched in
 * OnApplyTemplate, and the layout methods return early until then, so settings made earlier take
 * effect when the template arrives. On the first Loaded event a PageContext is resolved, and
 * InitializePart then picks the style key and reads portal settings; while collapsed, the height
 * requests shrink to the header height plus the root margins.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;
using System.Security;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Design.Properties;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using DecisionsFramework.SL;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services.Portal;
using System.Windows.Controls.Primitives;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// OnApplyTemplate also looks up PART_Shadow, the five PART_*HeaderButton parts,
    /// PART_ContentPresenter and a part named Border, none of which are declared here; a missing
    /// part comes back null, and a part of the wrong type makes the cast in OnApplyTemplate throw.
    /// </summary>
    [TemplatePart ( Name="PART_Root", Type=typeof ( FrameworkElement ) )]
    [TemplatePart ( Name="PART_ContentRow", Type=typeof ( RowDefinition ) )]
    [TemplatePart ( Name="PART_SecondHeaderRow", Type=typeof ( RowDefinition ) )]
    [TemplatePart ( Name="PART_HeaderRoot", Type=typeof ( Grid ) )]
    [TemplatePart ( Name="PART_TitleText", Type=typeof ( TextBlock ) )]
    [TemplatePart ( Name="PART_TitleBorder", Type=typeof ( Border ) )]
    public class SilverPart : SilverFormComponentBase, ISilverFormPositionAwareComponent
    {
        #region Dependency Properties

        /// <summary>
        /// Changing the title re-runs UpdateTitleLayout, which re-truncates the collapsed caption
        /// to the header width and refreshes its tooltip; before the template is applied that call
        /// returns at once.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register ( "Title", typeof ( string ), typeof ( SilverPart ), new PropertyMetadata ( "Part Title", OnTitleChanged ) );
        /// <summary>
        /// Name of a folder data element looked up in GetTitle; its string value replaces Title
        /// only while UseCustomTitle is true and a PageContext is present.
        /// </summary>
        public static readonly DependencyProperty FolderDataNameProperty = DependencyProperty.Register ( "FolderDataName", typeof(string), typeof(SilverPart), new PropertyMetadata ( "", OnFolderDataNameChanged ) );

        // Show or Hide the Header of this Component
        public static readonly DependencyProperty IsHeaderVisibleProperty = DependencyProperty.Register ( "IsHeaderVisible", typeof ( Boolean ), typeof ( SilverPart ), new PropertyMetadata ( true, OnIsHeaderVisibleChanged ) );

        /// <summary>
        /// The registered callback is empty, so changing this runs no layout. The CLR setter below
        /// is the only place the value is clamped to IsHeaderVisible; calling SetValue directly on
        /// this property skips that rule.
        /// </summary>
        public static readonly DependencyProperty ShowActionsOnHeaderProperty = DependencyProperty.Register ( "ShowActionsOnHeader", typeof ( Boolean ), typeof ( SilverPart ), new PropertyMetadata ( false, OnActionItemsPositionChanged ) );
        /// <summary>
        /// Collapsing hides the content row and makes RequestedHeight, RequestedMinHeight and
        /// RequestedMaxHeight all report CollapsedHeight once the template root exists.
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register ( "IsCollapsed", typeof ( Boolean ), typeof ( SilverPart ), new PropertyMetadata ( false, OnIsCollapsedChanged ) );

        /// <summary>
        /// Default true. PerformLayout maps it to the opacity of the template's PART_Shadow effect,
        /// 1 or 0, so the effect object itself stays in place.
        /// </summary>
        public static readonly DependencyProperty HasShadowProperty = DependencyProperty.Register ( "HasShadow", typeof(Boolean), typeof(SilverPart), new PropertyMetadata ( true, OnHasShadowChanged ) );
        /// <summary>
        /// SetTitleSize reads this: true gives a header minimum height of 19 and a 12-point title,
        /// false gives 25 and 14.
        /// </summary>
        public static readonly DependencyProperty SmallTitleProperty = DependencyProperty.Register ( "SmallTitle", typeof(Boolean), typeof(SilverPart), new PropertyMetadata ( false, OnSmallTitleChanged ) );
        /// <summary>
        /// Only the hover handlers read this: with ShowMenus true and ShowActionsOnHeader false,
        /// entering the part shows the adorner-layer action menu.
        /// </summary>
        public static readonly DependencyProperty ShowMenusProperty = DependencyProperty.Register ( "ShowMenus", typeof(Boolean), typeof(SilverPart), new PropertyMetadata ( true, OnShowMenusChanged ) );
        /// <summary>
        /// No change callback is registered, so assigning it, including from portal settings,
        /// triggers no layout pass here.
        /// </summary>
        public static readonly DependencyProperty ShowActionsAsIconsProperty = DependencyProperty.Register ( "ShowActionsAsIcons", typeof(Boolean), typeof(SilverPart), new PropertyMetadata ( false ) );
        /// <summary>
        /// Style key names stored for the actions menu and its icon form; this class only holds
        /// them.
        /// </summary>
        public static readonly DependencyProperty ActionsMenuStyleKeyProperty = DependencyProperty.Register ( "ActionsMenuStyleKey", typeof(String), typeof(SilverPart), new PropertyMetadata ( "SilverPartActions" ) );
        public static readonly DependencyProperty ActionsIconStyleKeyProperty = DependencyProperty.Register ( "ActionsIconsStyleKey", typeof(String), typeof(SilverPart), new PropertyMetadata ( "SilverPartIconActions" ) );

        /// <summary>
        /// IsClosable and IsCollapsable each count as an available action in OnMouseEnter, so
        /// either one lets the hover menu appear even when GetActionsMenuItems returns nothing.
        /// </summary>
        public static readonly DependencyProperty IsClosableProperty = DependencyProperty.Register ( "IsClosable", typeof(Boolean), typeof(SilverPart), new PropertyMetadata ( false, OnIsClosableChanged ) );
        public static readonly DependencyProperty IsCollapsableProperty = DependencyProperty.Register ( "IsCollapsable", typeof(Boolean), typeof(SilverPart), new PropertyMetadata ( true, OnIsCollapsableChanged ) );

        /// <summary>
        /// Integer margins with no change callback; UpdatePositionBasedMargins uses the outer value
        /// on each side whose position flag is set and the inner value on the others, and only that
        /// method moves them onto the template root.
        /// </summary>
        public static readonly DependencyProperty HorizontalInnerMarginProperty = DependencyProperty.Register ( "HorizontalInnerMargin", typeof ( int ), typeof ( SilverPart ), new PropertyMetadata ( 0 ) );
        public static readonly DependencyProperty HorizontalOuterMarginProperty = DependencyProperty.Register ( "HorizontalOuterMargin", typeof ( int ), typeof ( SilverPart ), new PropertyMetadata ( 0 ) );
        public static readonly DependencyProperty VerticalInnerMarginProperty = DependencyProperty.Register ( "VerticalInnerMargin", typeof ( int ), typeof ( SilverPart ), new PropertyMetadata ( 0 ) );
        public static readonly DependencyProperty VerticalOuterMarginProperty = DependencyProperty.Register ( "VerticalOuterMargin", typeof ( int ), typeof ( SilverPart ), new PropertyMetadata ( 0 ) );

        /// <summary>
        /// When false, UpdatePartsLayout sets the template Border's thickness to zero; when true,
        /// it restores the thickness captured in OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty ShowBorderProperty = DependencyProperty.Register ( "ShowBorder", typeof ( bool ), typeof ( SilverPart ), new PropertyMetadata ( true, OnShowBorderChanged ) );
        /// <summary>
        /// When true, UpdatePartsLayout paints the template Border with a new transparent brush;
        /// when false, it restores the brush captured in OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty IsBackgroundTransparentProperty = DependencyProperty.Register ( "IsBackgroundTransparent", typeof ( bool ), typeof ( SilverPart ), new PropertyMetadata ( false, OnIsBackgroundTransparentChanged ) );

        #endregion // Dependency Properties

        #region Public Events

        /// <summary>
        /// Raised at the end of Close, after the part is hidden and its notification-bus listeners
        /// are removed; UIDispose also reaches it through Close.
        /// </summary>
        public event EventHandler Closed;
        /// <summary>
        /// MenuShown and MenuHidden concern the context menu that ShowActionsMenu opens, not the
        /// hover menu, and pass that menu as the sender.
        /// </summary>
        public event EventHandler MenuShown;
        public event EventHandler MenuHidden;
        #endregion // Public Events

        #region Private Fields

        /// <summary>
        /// Layer name shared by ShowLayerActionMenu and HideLayerActionMenu; both resolve the hover
        /// menu's adorner layer through it, so the adorner added by one is found by the other.
        /// </summary>
        public const string SILVERPART_MENU_LAYER = "SilverPartMenuLayer";
        /// <summary>
        /// Labels handed to SilverPartPropertyEditor on each bool? portal property below; the null
        /// state of those properties defers to the portal settings for the part type.
        /// </summary>
        private const string DEFAULT_STRING = "Use portal settings";
        private const string TRUE_STRING = "Yes";
        private const string FALSE_STRING = "No";

        /// <summary>
        /// Template root; it receives the position-based margins, and CollapsedHeight adds its top
        /// and bottom margins to the header height. Null until OnApplyTemplate runs.
        /// </summary>
        protected FrameworkElement silverPartRoot;
        private RowDefinition contentRow;
        private TextBlock titleText;
        private DropShadowEffect shadowEffect;
        private Grid headerRoot;
        private Border titleBorder;
        /// <summary>
        /// Border thickness and background captured from the template in OnApplyTemplate, so
        /// UpdatePartsLayout can restore them after ShowBorder, IsBackgroundTransparent or
        /// collapsing has replaced them.
        /// </summary>
        private Thickness oldTitleBorderThickness;
        private Thickness oldBorderThickness;
        private Brush oldBackgroundBrush;
        private Border silverPartBorder;
        private ContentPresenter contentPresenter;
        /// <summary>
        /// Header buttons whose Click handlers are attached in SubscribeToTemplatePartEvents; each
        /// is null when the template lacks that part, and every subscribe and unsubscribe step
        /// checks for that.
        /// </summary>
        private Button actionHeaderButton;
        private Button helpHeaderButton;
        private Button collapseHeaderButton;
        private Button expandHeaderButton;
        private Button closeHeaderButton;

        /// <summary>
        /// Last state passed to VisualStateManager; UpdatePartsLayout reads it to pick the
        /// collapsed header's corners, all rounded in Normal and all but bottom-right in MouseOver.
        /// </summary>
        private string currentVisualState = "Normal";
        /// <summary>
        /// Hover menu currently placed on the adorner layer, or null; ShowLayerActionMenu creates
        /// it and HideLayerActionMenu disposes and clears it.
        /// </summary>
        private SilverpartActions actions;
        private PageContext context;
        private List<ContextMenuItem> actionsMenuItems = new List<ContextMenuItem>(  );
        /// <summary>
        /// Set once OnApplyTemplate has started; the layout methods return early before that, so
        /// dependency property callbacks fired while properties are set earlier do nothing, and
        /// OnApplyTemplate then applies everything in one pass.
        /// </summary>
        private bool templateApplied;
        /// <summary>
        /// Last value asked of ShowActionsOnHeader, kept even while a hidden header forces the
        /// stored value to false, so showing the header again restores the request.
        /// </summary>
        private bool desiredShowActionsOnHeader;
        /// <summary>
        /// Stays null until InitializePart finds a portal settings service;
        /// UpdateSilverPartProperties returns at once while it is null.
        /// </summary>
        private PortalSettings portalSettings;
        /// <summary>
        /// Lets the SilverPartType branch of OnPropertyChanged reapply the style key and portal
        /// defaults only after InitializePart has run.
        /// </summary>
        private bool isPartInitialized;
        protected string[] listenerIds;
        /// <summary>
        /// Defaults to all four side flags, so until SetPosition is called every side takes the
        /// outer margin.
        /// </summary>
        protected SilverFormComponentPosition position = SilverFormComponentPosition.Left | SilverFormComponentPosition.Right | SilverFormComponentPosition.Top | SilverFormComponentPosition.Bottom;
        private SilverPartType silverPartType = SilverPartType.BaseContent;
        /// <summary>
        /// NaN means the designer set no value; the DesignerRequested* getters test this with
        /// double.IsNaN and then fall back to another height.
        /// </summary>
        private double designerRequestedHeight = double.NaN;
        private double designerRequestedMinHeight = double.NaN;
        private double designerRequestedMaxHeight = double.NaN;

        /// <summary>
        /// Designer overrides for portal settings: a value is pushed into the matching dependency
        /// property, while null lets UpdateSilverPartProperties fill that property from the portal
        /// setting for this part type.
        /// </summary>
        private bool? hasDarkTheme;
        private bool? actionsAsIcons;
        private bool? showShadow;
        private bool? hideTitleBar;
        private bool? actionsOnTitlebar;
        private bool? hasSmallTitlebar;
        private bool? hideActionMenu;
        private bool? isClosable;
        private bool? isCollapsable;
        private bool? isBorderVisible;
        private bool? isTransparent;
        #endregion // Private Fields

        #region Public Properties

        [WritableValue]
        [PropertyClassification ( 0, "Caption", new string[] { "Settings" } )]
        public string Title
        {
            get
            {
                return ( string )GetValue ( TitleProperty );
            }
            set
            {
                SetValue ( TitleProperty, value );
                OnPropertyChanged( "Title" );
            }
        }
        private static void OnTitleChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            // The property is registered with SilverPart as owner, so d here is a SilverPart or a
            // subclass of it.
            SilverPart component = d as SilverPart;
            component.UpdateTitleLayout ( );
        }

        [WritableValue]
        [PropertyClassification ( 1, "Folder Data Name", new string[] { "Settings" } )]
        [PropertyHiddenByValue ( "UseCustomTitle", false, true )]
        public string FolderDataName
        {
            get
            {
                return ( string )GetValue ( FolderDataNameProperty );
            }
            set
            {
                SetValue ( FolderDataNameProperty, value );
                OnPropertyChanged( "FolderDataName" );
            }
        }
        private static void OnFolderDataNameChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            SilverPart component = d as SilverPart;
            component.UpdateTitleLayout ( );
        }

        [PropertyHidden]
        public bool IsHeaderVisible
        {
            get
            {
                return ( bool )GetValue ( IsHeaderVisibleProperty );
            }
            // The header rule is enforced through ShowActionsOnHeader, which is assigned after
            // IsHeaderVisible itself changes.
            set
            {
                SetValue ( IsHeaderVisibleProperty, value );
                // Re-assigning the remembered request lets the ShowActionsOnHeader setter clamp it
                // against the new visibility: with a request of true, hiding the header stores
                // false and showing it again stores true.
                ShowActionsOnHeader = this.desiredShowActionsOnHeader;
                OnPropertyChanged( "IsHeaderVisible" );
            }
        }
        private static void OnIsHeaderVisibleChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            SilverPart component = d as SilverPart;

            component.PerformLayout ( );
        }
        [PropertyHidden]
        public bool ShowActionsOnHeader
        {
            get
            {
                return ( bool )GetValue ( ShowActionsOnHeaderProperty );
            }
            set
            {
                // The request is stored before clamping, so IsHeaderVisible can replay it later;
                // the dependency property itself only holds true while the header is visible.
                desiredShowActionsOnHeader = value;
                if ( this.IsHeaderVisible )
                {
                    SetValue ( ShowActionsOnHeaderProperty, value );
                }
                else
                {
                    SetValue ( ShowActionsOnHeaderProperty, false );
                }
                OnPropertyChanged( "ShowActionsOnHeader" );
            }
        }
        private static void OnActionItemsPositionChanged ( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
        }
        [WritableValue]
        [PropertyClassification ( 10, "Is Collapsed", new string[] { "Settings" } )]
        public bool IsCollapsed
        {
            get
            {
                return ( bool )GetValue ( IsCollapsedProperty );
            }
            set
            {
                SetValue ( IsCollapsedProperty, value );
                OnPropertyChanged( "IsCollapsed" );
            }
        }
        private static void OnIsCollapsedChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            SilverPart component = d as SilverPart;
            component.PerformLayout ( );
        }

        [PropertyHidden]
        public bool HasShadow
        {
            get
            {
                return ( bool )GetValue ( HasShadowProperty );
            }
            set
            {
                SetValue ( HasShadowProperty, value );
                OnPropertyChanged( "HasShadow" );
            }
        }
        private static void OnHasShadowChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            SilverPart component = d as SilverPart;
            component.PerformLayout ( );
        }

        [PropertyHidden]
        public bool SmallTitle
        {
            get
            {
                return ( bool )GetValue ( SmallTitleProperty );
            }
            set
            {
                SetValue ( SmallTitleProperty, value );
                OnPropertyChanged( "SmallTitle" );
            }
        }
        private static void OnSmallTitleChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            SilverPart component = d as SilverPart;
            component.PerformLayout ( );
        }

        [PropertyHidden]
        public bool ShowMenus
        {
            get
            {
                return ( bool )GetValue ( ShowMenusProperty );
            }
            set
            {
                SetValue ( ShowMenusProperty, value );
                OnPropertyChanged( "ShowMenus" );
            }
        }
        private static void OnShowMenusChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            SilverPart component = d as SilverPart;
            component.PerformLayout ( );
        }

        [PropertyHidden]
        public bool ShowActionsAsIcons
        {
            get
            {
                return ( bool )GetValue ( ShowActionsAsIconsProperty );
            }
            set
            {
                SetValue ( ShowActionsAsIconsProperty, value );
                OnPropertyChanged( "ShowActionsAsIcons" );
            }
        }

        [PropertyHidden]
        public string ActionsMenuStyleKey
        {
            get
            {
                return ( string )GetValue ( ActionsMenuStyleKeyProperty );
            }
            set
            {
                SetValue ( ActionsMenuStyleKeyProperty, value );
                OnPropertyChanged( "ActionsMenuStyleKey" );
            }
        }

        [PropertyHidden]
        public string ActionsIconsStyleKey
        {
            get
            {
                return ( string )GetValue ( ActionsIconStyleKeyProperty );
            }
            set
            {
                SetValue ( ActionsIconStyleKeyProperty, value );
                OnPropertyChanged( "ActionsIconsStyleKey" );
            }
        }

        [PropertyHidden]
        public bool IsClosable
        {
            get
            {
                return ( bool )GetValue ( IsClosableProperty );
            }
            set
            {
                SetValue ( IsClosableProperty, value );
                OnPropertyChanged( "IsClosable" );
            }
        }
        private static void OnIsClosableChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            SilverPart component = d as SilverPart;
            component.PerformLayout ( );
        }

        [PropertyHidden]
        public bool IsCollapsable
        {
            get
            {
                return ( bool )GetValue ( IsCollapsableProperty );
            }
            set
            {
                SetValue ( IsCollapsableProperty, value );
                OnPropertyChanged( "IsCollapsable" );
            }
        }
        private static void OnIsCollapsableChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            SilverPart component = d as SilverPart;
            component.PerformLayout ( );
        }

        [PropertyHidden]
        public int HorizontalInnerMargin
        {
            get
            {
                return ( int )GetValue ( HorizontalInnerMarginProperty );
            }
            set
            {
                SetValue ( HorizontalInnerMarginProperty, value );
            }
        }

        [PropertyHidden]
        public int HorizontalOuterMargin
        {
            get
            {
                return ( int )GetValue ( HorizontalOuterMarginProperty );
            }
            set
            {
                SetValue ( HorizontalOuterMarginProperty, value );
            }
        }

        [PropertyHidden]
        public int VerticalInnerMargin
        {
            get
            {
                return ( int )GetValue ( VerticalInnerMarginProperty );
            }
            set
            {
                SetValue ( VerticalInnerMarginProperty, value );
            }
        }

        [PropertyHidden]
        public int VerticalOuterMargin
        {
            get
            {
                return ( int )GetValue ( VerticalOuterMarginProperty );
            }
            set
            {
                SetValue ( VerticalOuterMarginProperty, value );
            }
        }

        [PropertyHidden]
        public bool ShowBorder
        {
            get
            {
                return ( bool )GetValue ( ShowBorderProperty );
            }
            set
            {
                SetValue ( ShowBorderProperty, value );
                OnPropertyChanged( "ShowBorderProperty" );
            }
        }
        private static void OnShowBorderChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            SilverPart component = d as SilverPart;
            component.PerformLayout ( );
        }

        [PropertyHidden]
        public bool IsBackgroundTransparent
        {
            get
            {
                return ( bool )GetValue ( IsBackgroundTransparentProperty );
            }
            set
            {
                SetValue ( IsBackgroundTransparentProperty, value );
                OnPropertyChanged( "IsBackgroundTransparent" );
            }
        }
        private static void OnIsBackgroundTransparentChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            SilverPart component = d as SilverPart;
            component.PerformLayout ( );
        }

        #endregion // Public Properties

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="SilverPart"/> class.
        /// </summary>
        public SilverPart ( )
            : base()
        {
            // The PageContext lookup and InitializePart wait for the first Loaded event rather
            // than running in the constructor.
            this.Loaded += new RoutedEventHandler ( OnSilverPartLoaded );
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        public override void Initialize ( )
        {
            base.Initialize( );
            // Sometime even the test harness fails to detach from events, so we check here to make sure it has occurred.
            if ( ( EnvironmentState & ( SilverEnvironmentState.Design | SilverEnvironmentState.Runtime ) ) == 0 )
            {
                // Before a template is applied every part field is null, so each unsubscribe step
                // is skipped and this does nothing.
                this.UnsubscribeToTemplatePartEvents ( );
            }
        }

        private void OnSilverPartLoaded ( object sender, RoutedEventArgs e )
        {
            // Loaded can fire each time the element enters the tree; detaching here keeps
            // initialization to the first time.
            this.Loaded -= OnSilverPartLoaded;

            // A context from the provider extenders wins; otherwise one is built from the host's
            // registration and folder parameters plus the current service user context.
            PageContext context = Providers.Extenders.GetProvidedStuff<PageContext> ( this );
            if ( context == null )
                context = new PageContext ( SilverUtils.GetHostParameter ( SilverUtils.SilverApplication.ElementRegistrationIdKey, string.Empty ), SilverUtils.GetHostParameter ( SilverUtils.SilverApplication.FolderIdKey, null ) ) { UserContext = SilverServices.Context }; // This is testing mode
            
            // When DelayedInitialization is true, nothing in this class calls InitializePart, so
            // Context, PageId, FolderId and UserContext stay null and no style key or portal
            // defaults are applied until the owner calls it.
            if (!DelayedInitialization)
                InitializePart(context);
        }

        /// <summary>
        /// Stores the context, sets the theme style key for the part type, and, when a portal
        /// settings service exists, keeps its settings and applies the portal defaults. An override
        /// should call this base method, since isPartInitialized is only set here.
        /// </summary>
        public virtual void InitializePart(PageContext context)
        {
            this.context = context;

            // This type-to-style-key mapping is repeated in the SilverPartType branch of
            // OnPropertyChanged, so a new part type has to be added to both; a type outside these
            // four keeps whatever style key it already had.
            if (silverPartType == SilverPartType.BaseContent)
            {
                ThemeManager.SetStyleKey(this, "SilverPart");
            }
            else if (silverPartType == SilverPartType.Container)
            {
                ThemeManager.SetStyleKey(this, "SilverPart_Type3");
            }
            else if (silverPartType == SilverPartType.Child)
            {
                ThemeManager.SetStyleKey(this, "SilverPart_Type2");
            }
            else if (silverPartType == SilverPartType.Chromeless)
            {
                ThemeManager.SetStyleKey(this, "SilverPart_Chromeless");
            }

            // Without the service, portalSettings stays null, so UpdateSilverPartProperties never
            // applies portal defaults or margins and only overrides set explicitly take effect.
            if (LocalServicesHelper.PortalSettingsService != null)
            {
                this.portalSettings = LocalServicesHelper.PortalSettingsService.PortalSettings;
                UpdateSilverPartProperties();
            }

            // From here on, changing SilverPartType reapplies the style key and the portal
            // defaults immediately.
            isPartInitialized = true;
        }

        /// <summary>
        /// Gets the actions menu items.
        /// </summary>
        /// <returns></returns>
        public virtual ContextMenuItem[] GetActionsMenuItems ( )
        {
            // The base list is empty, so HasActions is false and ShowActionsMenu returns at once
            // unless a subclass overrides this; HasActions calls it on every read, so an override
            // runs often.
            return new ContextMenuItem[0];
        }

        public void SetPosition ( SilverFormComponentPosition position )
        {
            // Equal flags return early and skip the margin recompute.
            if ( this.position == position )
                return;

            this.position = position;
            UpdatePositionBasedMargins();
        }

        /// <summary>
        /// Example with VerticalOuterMargin 10, VerticalInnerMargin 4, HorizontalOuterMargin 8,
        /// HorizontalInnerMargin 2 and position Left|Top: the margin comes out as Top 10, Bottom 4,
        /// Left 8, Right 2.
        /// </summary>
        protected virtual void UpdatePositionBasedMargins ( )
        {
            // Returns while no template root exists; OnApplyTemplate calls this again once the
            // root is known.
            if ( this.silverPartRoot == null )
                return;

            Thickness margin = new Thickness();
            margin.Top = ( position & SilverFormComponentPosition.Top ) == SilverFormComponentPosition.Top ? this.VerticalOuterMargin : this.VerticalInnerMargin;
            margin.Bottom = ( position & SilverFormComponentPosition.Bottom ) == SilverFormComponentPosition.Bottom ? this.VerticalOuterMargin : this.VerticalInnerMargin;
            margin.Left = ( position & SilverFormComponentPosition.Left ) == SilverFormComponentPosition.Left ? this.HorizontalOuterMargin : this.HorizontalInnerMargin;
            margin.Right = ( position & SilverFormComponentPosition.Right ) == SilverFormComponentPosition.Right ? this.HorizontalOuterMargin : this.HorizontalInnerMargin;

            this.silverPartRoot.Margin = margin;
        }

        /// <summary>
        /// Gets the active context in scope.
        /// </summary>
        [PropertyHidden]
        public PageContext Context
        {
            get
            {
                return context;
            }
        }

        /// <summary>
        /// Gets the Page Id
        /// </summary>
        protected string PageId
        {
            get
            {
                // Null means there is no context yet, while an empty string means a context whose
                // page id is null, so callers can tell the two cases apart; FolderId follows the
                // same rule.
                return context != null ? ( context.PageId ?? string.Empty ) : null;
            }
        }

        /// <summary>
        /// Gets the Folder Id
        /// </summary>
        protected string FolderId
        {
            get
            {
                return context != null ? ( context.FolderId ?? string.Empty ) : null;
            }
        }

        /// <summary>
        /// Gets the user context.
        /// </summary>
        protected AbstractUserContext UserContext
        {
            get
            {
                return context != null ? context.UserContext : null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this silver partnhas actions.
        /// </summary>
        /// <value><c>true</c> if this instance has actions; otherwise, <c>false</c>.</value>
        [PropertyHidden]
        public bool HasActions
        {
            get
            {
                // Design mode reports no actions, so neither the hover menu test nor
                // ShowActionsMenu counts menu items in the designer.
                if ( IsInDesignMode )
                    return false;

                return GetActionsMenuItems().Length > 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this silver part has help.
        /// </summary>
        /// <value><c>true</c> if this instance has help; otherwise, <c>false</c>.</value>
        [PropertyHidden]
        public bool HasHelp
        {
            get
            {
                // Fixed false here; its only use in this class is the actionsExist test in
                // OnMouseEnter.
                return false;
            }
        }

        /// <summary>
        /// Property CustomTitle.
        /// </summary>
        [PropertyClassification(0, "Use Custom Title", new String [] { "Settings" })]
        [WritableValue]
        public bool UseCustomTitle
        {
            get { return useCustomTitle; }
            set
            {
                // The UseCustomTitle branch of OnPropertyChanged reacts to this notification by
                // calling UpdateTitleLayout, so GetTitle is evaluated again.
                useCustomTitle = value;
                OnPropertyChanged("UseCustomTitle");
            }
        }
        private bool useCustomTitle;  


        /// <summary>
        /// Gets a value indicating whether this silver part initialization is delayed.
        /// </summary>
        [PropertyHidden]
        public bool DelayedInitialization { get; set; }

        #endregion // Construction

        #region Portal Properties
        /// <summary>
        /// Property SilverPartType.
        /// </summary>
        [PropertyClassification(0, "Part Type", new String[] { "Settings" })]
        [WritableValue]
        public SilverPartType SilverPartType
        {
            get { return silverPartType; }
            set
            {
                // Only records the type; the SilverPartType branch of OnPropertyChanged applies
                // the style key and portal defaults once InitializePart has run, and before that
                // InitializePart picks the type up itself.
                silverPartType = value;
                OnPropertyChanged("SilverPartType");
            }
        }

        /// <summary>
        /// Property HasDarkTheme
        /// </summary>
        [PropertyClassification(1, "Use Dark Theme", new String[] {"Settings"})]
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? HasDarkTheme
        {
            get { return hasDarkTheme; }
            set
            {
                // Null resets the flavour to Unset in OnPropertyChanged rather than re-reading the
                // portal, which sets this override apart from the others.
                hasDarkTheme = value;
                OnPropertyChanged("HasDarkTheme");
            }
        }

        /// <summary>
        /// Property ShowShadow.
        /// </summary>
        [PropertyClassification(2, "Shadow Is Visible", new String[] { "Settings" })]
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? ShowShadow
        {
            get { return showShadow; }
            set
            {
                showShadow = value;
                OnPropertyChanged("ShowShadow");
            }
        }

        /// <summary>
        /// Property HideActionMenu.
        /// </summary>
        [PropertyClassification(3, "Hide Actions Menu", new String[] { "Settings" })]
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? HideActionMenu
        {
            get { return hideActionMenu; }
            set
            {
                hideActionMenu = value;
                OnPropertyChanged("HideActionMenu");
            }
        }

        /// <summary>
        /// Property ActionsAsIcons.
        /// </summary>
        [PropertyClassification(4, "Show Actions as Icons", new String[] { "Settings" })]
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? ActionsAsIcons
        {
            get { return actionsAsIcons; }
            set
            {
                actionsAsIcons = value;
                OnPropertyChanged("ActionsAsIcons");
            }
        }

        /// <summary>
        /// Property HideTitleBar.
        /// </summary>
        [PropertyClassification(5, "Hide Titlebar", new String[] { "Settings" })]
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? HideTitleBar
        {
            get { return hideTitleBar; }
            set
            {
                hideTitleBar = value;
                OnPropertyChanged("HideTitleBar");
            }
        }

        /// <summary>
        /// Property ShowSmallTitleRow.
        /// </summary>
        [PropertyClassification(6, "Use Small Titlebar", new String[] { "Settings" })]
        [WritableValue]
        [PropertyHiddenByValue("HideTitleBar", true, true)]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? HasSmallTitleBar
        {
            get { return hasSmallTitlebar; }
            set
            {
                hasSmallTitlebar = value;
                OnPropertyChanged("HasSmallTitleBar");
            }
        }

        /// <summary>
        /// Property ActionsOnTitlebar.
        /// </summary>
        [PropertyClassification(7, "Show Titlebar Controls", new String [] { "Settings" })]
        [WritableValue]
        [PropertyHiddenByValue("HideTitleBar", true, true)]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? ActionsOnTitlebar
        {
            get { return actionsOnTitlebar; }
            set
            {
                actionsOnTitlebar = value;
                OnPropertyChanged("ActionsOnTitlebar");
            }
        }    

        /// <summary>
        /// Property IsClosable.
        /// </summary>
        [PropertyClassification(8, "Is Closable", new String [] { "Settings" })]
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? IsSilverPartClosable
        {
            get { return isClosable; }
            set
            {
                isClosable = value;
                OnPropertyChanged("IsSilverPartClosable");
            }
        }

        /// <summary>
        ///  Property IsCollapsable.
        /// </summary>
        [PropertyClassification(9, "Is Collapsable", new String [] { "Settings" })]
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? IsSilverPartCollapsable
        {
            get { return isCollapsable; }
            set
            {
                isCollapsable = value;
                OnPropertyChanged("IsSilverPartCollapsable");
            }
        }

        /// <summary>
        /// Property IsBorderVisible.
        /// </summary>
        [PropertyClassification(11, "Border Visible", new String [] { "Settings" })]
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? IsBorderVisible
        {
            get { return isBorderVisible; }
            set
            {
                isBorderVisible = value;
                OnPropertyChanged("IsBorderVisible");
            }
        }

        /// <summary>
        /// Property IsTransparent.
        /// </summary>
        [PropertyClassification(12, "Use Transparent Background", new String [] { "Settings" })]
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? IsTransparent
        {
            get { return isTransparent; }
            set
            {
                isTransparent = value;
                OnPropertyChanged("IsTransparent");
            }
        }

        /// <summary>
        /// Applies the portal property overrides when one of them changes.
        /// </summary>
        protected override void OnPropertyChanged ( object sender, PropertyChangedEventArgs e )
        {
            // Each portal override maps onto one dependency property: a value is pushed straight
            // into it, inverted for HideActionMenu and HideTitleBar, and null re-runs
            // UpdateSilverPartProperties so the portal values for this type refill every property
            // whose override is null.
            base.OnPropertyChanged( sender, e );

            if ( e.PropertyName == "SilverPartType" )
            {
                // Before InitializePart, a type change is only recorded; InitializePart applies
                // the style key later.
                if ( isPartInitialized )
                {
                    if ( silverPartType == SilverPartType.BaseContent )
                        ThemeManager.SetStyleKey( this, "SilverPart" );
                    else if ( silverPartType == SilverPartType.Container )
                        ThemeManager.SetStyleKey( this, "SilverPart_Type3" );
                    else if ( silverPartType == SilverPartType.Child )
                        ThemeManager.SetStyleKey( this, "SilverPart_Type2" );
                    else if ( silverPartType == SilverPartType.Chromeless )
                        ThemeManager.SetStyleKey( this, "SilverPart_Chromeless" );

                    UpdateSilverPartProperties();
                }
            }
            else if ( e.PropertyName == "HasDarkTheme" )
            {
                // Null gives Unset, true gives Dark and false gives Light; the portal setting is
                // not consulted here, only in UpdateSilverPartProperties.
                Themes.Background flavour = Themes.Background.Unset;
                if ( hasDarkTheme.HasValue )
                    flavour = hasDarkTheme.Value ? Themes.Background.Dark : Themes.Background.Light;

                ThemeManager.SetFlavour( this, flavour );
            }
            else if ( e.PropertyName == "ShowShadow" )
            {
                // For example, ShowShadow false sets HasShadow false, whose callback runs
                // PerformLayout and drops the shadow opacity to 0; setting ShowShadow back to null
                // re-reads the portal shadow setting for this type.
                if ( showShadow.HasValue )
                    HasShadow = showShadow.Value;
                else
                    UpdateSilverPartProperties();
            }
            else if ( e.PropertyName == "HideActionMenu" )
            {
                if ( hideActionMenu.HasValue )
                    ShowMenus = !hideActionMenu.Value;
                else
                    UpdateSilverPartProperties();
            }
            else if ( e.PropertyName == "ActionsAsIcons" )
            {
                if ( actionsAsIcons.HasValue )
                    ShowActionsAsIcons = actionsAsIcons.Value;
                else
                    UpdateSilverPartProperties();
            }
            else if ( e.PropertyName == "HideTitleBar" )
            {
                // HideTitleBar true sets IsHeaderVisible false, whose setter also forces the
                // stored ShowActionsOnHeader to false while keeping the earlier request.
                if ( hideTitleBar.HasValue )
                    IsHeaderVisible = !hideTitleBar.Value;
                else
                    UpdateSilverPartProperties();
            }
            else if ( e.PropertyName == "HasSmallTitleBar" )
            {
                if ( hasSmallTitlebar.HasValue )
                    SmallTitle = hasSmallTitlebar.Value;
                else
                    UpdateSilverPartProperties();
            }
            else if ( e.PropertyName == "ActionsOnTitlebar" )
            {
                // Goes through the ShowActionsOnHeader setter, so while the header is hidden the
                // stored value stays false and the request is kept for later.
                if ( actionsOnTitlebar.HasValue )
                    ShowActionsOnHeader = actionsOnTitlebar.Value;
                else
                    UpdateSilverPartProperties();
            }
            else if ( e.PropertyName == "IsSilverPartClosable" )
            {
                if ( isClosable.HasValue )
                    IsClosable = isClosable.Value;
                else
                    UpdateSilverPartProperties();
            }
            else if ( e.PropertyName == "IsSilverPartCollapsable" )
            {
                if ( isCollapsable.HasValue )
                    IsCollapsable = isCollapsable.Value;
                else
                    UpdateSilverPartProperties();
            }
            else if ( e.PropertyName == "IsBorderVisible" )
            {
                if ( isBorderVisible.HasValue )
                    ShowBorder = isBorderVisible.Value;
                else
                    UpdateSilverPartProperties();
            }
            else if ( e.PropertyName == "IsTransparent" )
            {
                if ( isTransparent.HasValue )
                    IsBackgroundTransparent = isTransparent.Value;
                else
                    UpdateSilverPartProperties();
            }
            else if ( e.PropertyName == "UseCustomTitle" )
            {
                // UpdateTitleLayout returns until the template and the header root exist.
                UpdateTitleLayout();
            }
        }

        /// <summary>
        /// Takes the values that are not set on the part from the portal settings of its type.
        /// </summary>
        private void UpdateSilverPartProperties ( )
        {
            // Nothing happens until InitializePart has obtained portal settings.
            if ( this.portalSettings == null )
                return;

            PortalSettings settings = this.portalSettings;

            // Each block below runs only when its override is null and reads the portal field for
            // the current part type. Each assignment goes through a property setter, and most of
            // those properties run PerformLayout when their value changes, so one call can lay out
            // the part several times.
            if ( !hasDarkTheme.HasValue )
            {
                bool dark = false;
                // A part type outside the four cases leaves dark false, so the flavour is left
                // untouched.
                switch ( silverPartType )
                {
                    case SilverPartType.BaseContent: dark = settings.SilverPartBaseHasDarkTheme; break;
                    case SilverPartType.Container: dark = settings.SilverPartContainerHasDarkTheme; break;
                    case SilverPartType.Child: dark = settings.SilverPartChildHasDarkTheme; break;
                    case SilverPartType.Chromeless: dark = settings.SilverPartChromelessHasDarkTheme; break;
                }

                Themes.Background flavour = ThemeManager.GetFlavour( this );
                // The portal can switch the flavour to Dark but never sets Light, so a part that
                // is already dark stays dark when the portal setting for its type is false.
                if ( dark && flavour != Themes.Background.Dark )
                    ThemeManager.SetFlavour( this, Themes.Background.Dark );
            }

            if ( !showShadow.HasValue )
            {
                switch ( silverPartType )
                {
                    case SilverPartType.BaseContent: HasShadow = settings.SilverPartBaseHasShadow; break;
                    case SilverPartType.Container: HasShadow = settings.SilverPartContainerHasShadow; break;
                    case SilverPartType.Child: HasShadow = settings.SilverPartChildHasShadow; break;
                    case SilverPartType.Chromeless: HasShadow = settings.SilverPartChromelessHasShadow; break;
                }
            }

            if ( !actionsAsIcons.HasValue )
            {
                switch ( silverPartType )
                {
                    case SilverPartType.BaseContent: ShowActionsAsIcons = settings.SilverPartBaseShowActionsAsIcons; break;
                    case SilverPartType.Container: ShowActionsAsIcons = settings.SilverPartContainerShowActionsAsIcons; break;
                    case SilverPartType.Child: ShowActionsAsIcons = settings.SilverPartChildShowActionsAsIcons; break;
                    case SilverPartType.Chromeless: ShowActionsAsIcons = settings.SilverPartChromelessShowActionsAsIcons; break;
                }
            }

            if ( !hideTitleBar.HasValue )
            {
                switch ( silverPartType )
                {
                    // The portal field names hiding, so it is inverted; the IsHeaderVisible setter
                    // then re-clamps ShowActionsOnHeader against the new visibility.
                    case SilverPartType.BaseContent: IsHeaderVisible = !settings.SilverPartBaseHideHeader; break;
                    case SilverPartType.Container: IsHeaderVisible = !settings.SilverPartContainerHideHeader; break;
                    case SilverPartType.Child: IsHeaderVisible = !settings.SilverPartChildHideHeader; break;
                    case SilverPartType.Chromeless: IsHeaderVisible = !settings.SilverPartChromelessHideHeader; break;
                }
            }

            if ( !hasSmallTitlebar.HasValue )
            {
                switch ( silverPartType )
                {
                    case SilverPartType.BaseContent: SmallTitle = settings.SilverPartBaseSmallTitle; break;
                    case SilverPartType.Container: SmallTitle = settings.SilverPartContainerSmallTitle; break;
                    case SilverPartType.Child: SmallTitle = settings.SilverPartChildSmallTitle; break;
                    case SilverPartType.Chromeless: SmallTitle = settings.SilverPartChromelessSmallTitle; break;
                }
            }

            if ( !actionsOnTitlebar.HasValue )
            {
                switch ( silverPartType )
                {
                    // These assignments go through the clamping setter: with the header hidden, a
                    // portal value of true is remembered as the request while the stored value
                    // becomes false.
                    case SilverPartType.BaseContent: ShowActionsOnHeader = settings.SilverPartBaseShowActionsOnHeader; break;
                    case SilverPartType.Container: ShowActionsOnHeader = settings.SilverPartContainerShowActionsOnHeader; break;
                    case SilverPartType.Child: ShowActionsOnHeader = settings.SilverPartChildShowActionsOnHeader; break;
                    case SilverPartType.Chromeless: ShowActionsOnHeader = settings.SilverPartChromelessShowActionsOnHeader; break;
                }
            }

            if ( !hideActionMenu.HasValue )
            {
                switch ( silverPartType )
                {
                    // Inverted, since the portal field names hiding the menu.
                    case SilverPartType.BaseContent: ShowMenus = !settings.SilverPartBaseHideActionMenu; break;
                    case SilverPartType.Container: ShowMenus = !settings.SilverPartContainerHideActionMenu; break;
                    case SilverPartType.Child: ShowMenus = !settings.SilverPartChildHideActionMenu; break;
                    case SilverPartType.Chromeless: ShowMenus = !settings.SilverPartChromelessHideActionMenu; break;
                }
            }

            if ( !isClosable.HasValue )
            {
                switch ( silverPartType )
                {
                    case SilverPartType.BaseContent: IsClosable = settings.SilverPartBaseIsClosable; break;
                    case SilverPartType.Container: IsClosable = settings.SilverPartContainerIsClosable; break;
                    case SilverPartType.Child: IsClosable = settings.SilverPartChildIsClosable; break;
                    case SilverPartType.Chromeless: IsClosable = settings.SilverPartChromelessIsClosable; break;
                }
            }

            if ( !isCollapsable.HasValue )
            {
                switch ( silverPartType )
                {
                    case SilverPartType.BaseContent: IsCollapsable = settings.SilverPartBaseIsCollapsable; break;
                    case SilverPartType.Container: IsCollapsable = settings.SilverPartContainerIsCollapsable; break;
                    case SilverPartType.Child: IsCollapsable = settings.SilverPartChildIsCollapsable; break;
                    case SilverPartType.Chromeless: IsCollapsable = settings.SilverPartChromelessIsCollapsable; break;
                }
            }

            if ( !isBorderVisible.HasValue )
            {
                switch ( silverPartType )
                {
                    case SilverPartType.BaseContent: ShowBorder = settings.SilverPartBaseHasBorder; break;
                    case SilverPartType.Container: ShowBorder = settings.SilverPartContainerHasBorder; break;
                    case SilverPartType.Child: ShowBorder = settings.SilverPartChildHasBorder; break;
                    case SilverPartType.Chromeless: ShowBorder = settings.SilverPartChromelessHasBorder; break;
                }
            }

            if ( !isTransparent.HasValue )
            {
                switch ( silverPartType )
                {
                    case SilverPartType.BaseContent: IsBackgroundTransparent = settings.SilverPartBaseIsTransparent; break;
                    case SilverPartType.Container: IsBackgroundTransparent = settings.SilverPartContainerIsTransparent; break;
                    case SilverPartType.Child: IsBackgroundTransparent = settings.SilverPartChildIsTransparent; break;
                    case SilverPartType.Chromeless: IsBackgroundTransparent = settings.SilverPartChromelessIsTransparent; break;
                }
            }

            // Margins have no per-part override, so for any of the four types every run past the
            // null check replaces all four margins with the portal values, and the root margin is
            // then recomputed from the position flags.
            switch ( silverPartType )
            {
                case SilverPartType.BaseContent:
                    VerticalOuterMargin = settings.SilverPartBaseVerticalMarginAtBorder;
                    HorizontalOuterMargin = settings.SilverPartBaseHorizontalMarginAtBorder;
                    VerticalInnerMargin = settings.SilverPartBaseVerticalMarginInside;
                    HorizontalInnerMargin = settings.SilverPartBaseHorizontalMarginInside;
                    break;
                case SilverPartType.Container:
                    VerticalOuterMargin = settings.SilverPartContainerVerticalMarginAtBorder;
                    HorizontalOuterMargin = settings.SilverPartContainerHorizontalMarginAtBorder;
                    VerticalInnerMargin = settings.SilverPartContainerVerticalMarginInside;
                    HorizontalInnerMargin = settings.SilverPartContainerHorizontalMarginInside;
                    break;
                case SilverPartType.Child:
                    VerticalOuterMargin = settings.SilverPartChildVerticalMarginAtBorder;
                    HorizontalOuterMargin = settings.SilverPartChildHorizontalMarginAtBorder;
                    VerticalInnerMargin = settings.SilverPartChildVerticalMarginInside;
                    HorizontalInnerMargin = settings.SilverPartChildHorizontalMarginInside;
                    break;
                case SilverPartType.Chromeless:
                    VerticalOuterMargin = settings.SilverPartChromelessVerticalMarginAtBorder;
                    HorizontalOuterMargin = settings.SilverPartChromelessHorizontalMarginAtBorder;
                    VerticalInnerMargin = settings.SilverPartChromelessVerticalMarginInside;
                    HorizontalInnerMargin = settings.SilverPartChromelessHorizontalMarginInside;
                    break;
            }

            UpdatePositionBasedMargins();
        }
        #endregion // Portal Properties
        #region Protected Properties / Methods

        /// <summary>
        /// Called when [apply template].
        /// </summary>
        public override void OnApplyTemplate ( )
        {
            // Handlers are removed from the previous template's parts before the fields are
            // overwritten; otherwise those buttons would keep calling into this part.
            UnsubscribeToTemplatePartEvents ( );

            base.OnApplyTemplate();

            this.templateApplied = true;

            this.silverPartRoot = (FrameworkElement)GetTemplateChild( "PART_Root" );
            this.contentRow = (RowDefinition)GetTemplateChild( "PART_ContentRow" );
            this.titleText = ( TextBlock )GetTemplateChild( "PART_TitleText" );
            // Each lookup is a direct cast, so a part of a different type throws
            // InvalidCastException, while a missing part leaves the field null.
            this.shadowEffect = ( DropShadowEffect )GetTemplateChild( "PART_Shadow" );
            this.headerRoot = ( Grid )GetTemplateChild ( "PART_HeaderRoot" );
            this.titleBorder = ( Border )GetTemplateChild ( "PART_TitleBorder" );
            this.actionHeaderButton = ( Button )GetTemplateChild ( "PART_ActionHeaderButton" );
            this.helpHeaderButton = ( Button )GetTemplateChild ( "PART_HelpHeaderButton" );
            this.collapseHeaderButton = ( Button )GetTemplateChild ( "PART_CollapseHeaderButton" );
            this.expandHeaderButton = ( Button )GetTemplateChild ( "PART_ExpandHeaderButton" );
            this.closeHeaderButton = ( Button )GetTemplateChild ( "PART_CloseHeaderButton" );
            this.silverPartBorder = ( Border )GetTemplateChild ( "Border" );
            this.contentPresenter = ( ContentPresenter )GetTemplateChild ( "PART_ContentPresenter" );

            SubscribeToTemplatePartEvents();

            // Captured before PerformLayout runs: layout may zero the thickness or swap in a
            // transparent brush, and capturing afterwards would store those replaced values as the
            // ones to restore.
            if (this.titleBorder != null)
                this.oldTitleBorderThickness = this.titleBorder.BorderThickness;

            if (this.silverPartBorder != null)
            {
                this.oldBorderThickness = this.silverPartBorder.BorderThickness;
                this.oldBackgroundBrush = this.silverPartBorder.Background;
            }
            
            // Applies every flag that was set before the template existed, then places the root
            // margin.
            PerformLayout();
            UpdatePositionBasedMargins();
        }

        /// <summary>
        /// Hides the part instead of removing it from the tree: the hover menu goes first, then the
        /// notification-bus listeners, then Closed is raised.
        /// </summary>
        public virtual void Close ( )
        {
            HideLayerActionMenu();
            this.Visibility = Visibility.Collapsed;
            NotificationBusUtils.RemoveListeners ( this );
            if ( this.Closed != null )
                this.Closed( this, EventArgs.Empty );
        }

        /// <summary>
        /// Builds a new ContextMenuView from GetActionsMenuItems on each call, placed relative to
        /// target with the offset -15, 15 and set to close and hide itself; nothing happens while
        /// HasActions is false.
        /// </summary>
        public virtual void ShowActionsMenu ( UIElement target )
        {
            if (!HasActions)
                return;

            ContextMenuView menu = new ContextMenuView( GetActionsMenuItems() );
            menu.StickTo = GlobalRelativePoint.Create(target, -15, 15);
            menu.HorizontalAlignment = HorizontalAlignment.Left;
            menu.VerticalAlignment = VerticalAlignment.Top;
            menu.AutoCloseMenu = true;
            menu.AutoHideMenu = true;
            // The handler captures menu, so MenuHidden receives that menu as its sender.
            menu.MenuHidden += ( sender, args ) =>
                {
                    if (MenuHidden != null) MenuHidden(menu, EventArgs.Empty);
                };

            menu.Show();

            // Raise early, cannot guarentee this method gets executed only once.
            // This DOES need to be done AFTER WE SHOW the menu

            if (MenuShown != null)
            {
                MenuShown(menu, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The base behaviour shows a fixed message box; the help header button is the only caller
        /// in this class.
        /// </summary>
        public virtual void ShowHelp()
        {
            MessageBox.Show( "Showing help for silverpart" );
        }

        #endregion // Protected Properties / Methods

        #region Private Methods

        /// <summary>
        /// UnsubscribeToTemplatePartEvents removes exactly these handlers; a handler added here
        /// must be removed there too, or applying a new template leaves it attached to the old
        /// parts.
        /// </summary>
        private void SubscribeToTemplatePartEvents ( )
        {
            if ( this.expandHeaderButton != null )
            {
                this.expandHeaderButton.Click += OnExpandHeaderButtonClick;
            }
            if ( this.helpHeaderButton != null )
            {
                this.helpHeaderButton.Click += OnHelpHeaderButtonClick;
            }
            if ( this.collapseHeaderButton != null )
            {
                this.collapseHeaderButton.Click += OnCollapseHeaderButtonClick;
            }
            if ( this.actionHeaderButton != null )
            {
                this.actionHeaderButton.Click += OnActionHeaderButtonClick;
            }
            if ( this.closeHeaderButton != null )
            {
                this.closeHeaderButton.Click += OnCloseHeaderButtonClick;
            }
            if ( this.headerRoot != null )
            {
                // A header resize re-truncates the collapsed title, since the width budget in
                // UpdateTitleLayout comes from the header's ActualWidth.
                this.headerRoot.SizeChanged += this.OnHeaderRootSizeChanged;
            }
        }

        private void UnsubscribeToTemplatePartEvents ( )
        {
            if ( this.expandHeaderButton != null )
            {
                this.expandHeaderButton.Click -= OnExpandHeaderButtonClick;
            }
            if ( this.helpHeaderButton != null )
            {
                this.helpHeaderButton.Click -= OnHelpHeaderButtonClick;
            }
            if ( this.collapseHeaderButton != null )
            {
                this.collapseHeaderButton.Click -= OnCollapseHeaderButtonClick;
            }
            if ( this.actionHeaderButton != null )
            {
                this.actionHeaderButton.Click -= OnActionHeaderButtonClick;
            }
            if ( this.closeHeaderButton != null )
            {
                this.closeHeaderButton.Click -= OnCloseHeaderButtonClick;
            }
            if ( this.headerRoot != null )
            {
                this.headerRoot.SizeChanged -= this.OnHeaderRootSizeChanged;
            }
        }

        private void PerformLayout ( )
        {
            // Before the template exists there are no parts to update; OnApplyTemplate calls this
            // again.
            if ( !this.templateApplied )
                return;

            if ( this.shadowEffect != null )
            {
                // Only the opacity changes, so the effect stays attached to the template.
                this.shadowEffect.Opacity = this.HasShadow ? 1 : 0;
            }
            UpdatePartsLayout();
        }

        private void UpdateTitleLayout ( )
        {
            // The header width sets the truncation budget, so nothing is done without the header
            // root.
            if ( !this.templateApplied || null == this.headerRoot )
                return;

            string title = GetTitle();

            // The budget is the header width minus a fixed 100, so a header 300 wide leaves 200
            // for the title; a header narrower than 100 gives a non-positive budget and truncation
            // is skipped.
            string renderedText = GetTextOnOneRow (
                title,
                titleText.FontFamily,
                titleText.FontSize,
                titleText.FontWeight,
                this.headerRoot.ActualWidth - 100 );

            // The tooltip with the full Title is set only when collapsed, with the header visible,
            // and when truncation changed the text; in every other case the tooltip is cleared so
            // an earlier one does not linger.
            if ( IsCollapsed && IsHeaderVisible && this.titleText != null && renderedText != title )
            {
                ToolTip toolTip = new ToolTip();
                ThemeManager.SetStyleKey(toolTip, "ToolTip");
                toolTip.Placement = PlacementMode.Mouse;
                toolTip.PlacementTarget = headerRoot;
                toolTip.Content = this.Title;
                ToolTipService.SetToolTip( this.titleText, toolTip );
            }
            else
            {
                ToolTipService.SetToolTip( this.titleText, null );
            }

            // The full parts layout follows so the header text, border and sizes match the new
            // truncation.
            UpdatePartsLayout ();
        }

        /// <summary>
        /// Updates border, background, header and content from the current flags, announces the
        /// height properties and passes layout on to siblings; it does nothing before the template
        /// is applied.
        /// </summary>
        private void UpdatePartsLayout ( )
        {
            if ( !this.templateApplied )
                return;

            if ( this.silverPartBorder != null )
            {
                if ( this.ShowBorder )
                {
                    this.silverPartBorder.BorderThickness = this.oldBorderThickness;
                }
                else
                {
                    this.silverPartBorder.BorderThickness = new Thickness(0);
                }
            }

            if ( this.silverPartBorder != null )
            {
                if ( this.IsBackgroundTransparent )
                {
                    this.silverPartBorder.Background = new SolidColorBrush( Colors.Transparent );
                }
                else
                {
                    this.silverPartBorder.Background = this.oldBackgroundBrush;
                }
            }

            // Header and content handling need the content row, the title text and the header
            // root; without any of them only border and background are updated.
            if ( this.contentRow != null && this.titleText != null && this.headerRoot != null )
            {
                string title = GetTitle();

                if ( !IsCollapsed )
                {
                    if ( IsHeaderVisible )
                    {
                        // Expanded with a header: the full title is shown, the header border is
                        // restored and the title size follows SmallTitle.
                        this.titleText.Text = title;
                        this.headerRoot.Visibility = Visibility.Visible;
                        this.titleBorder.BorderThickness = this.oldTitleBorderThickness;
                        SetTitleSize();
                    }
                    else
                    {
                        this.headerRoot.Visibility = Visibility.Collapsed;
                    }

                    this.contentPresenter.Visibility = Visibility.Visible;

                    // The content row takes the remaining space, and only the header's top corners
                    // are rounded.
                    contentRow.Height = new GridLength( 1, GridUnitType.Star );
                    this.titleBorder.CornerRadius = new CornerRadius(6, 6, 0, 0);
                }
                else
                {
                    // Collapsed: the content is hidden and its row shrinks to zero, leaving only
                    // the header.
                    this.contentPresenter.Visibility = Visibility.Collapsed;
                    contentRow.Height = new GridLength( 0, GridUnitType.Pixel );

                    if ( IsHeaderVisible )
                    {

                        // Uses the same width budget as UpdateTitleLayout, so both compute the
                        // same truncated text.
                        this.titleText.Text = GetTextOnOneRow (
                            title,
                            titleText.FontFamily,
                            titleText.FontSize,
                            titleText.FontWeight,
                            this.headerRoot.ActualWidth - 100 );

                        this.titleBorder.BorderThickness = new Thickness( 0 );
                    }

                    // The header is made visible even when IsHeaderVisible is false, so a
                    // collapsed part always shows its header bar.
                    this.headerRoot.Visibility = Visibility.Visible;
                    SetTitleSize();

                    // In the MouseOver state the bottom-right corner stays square; otherwise all
                    // four corners are rounded.
                    if ( this.currentVisualState == "MouseOver" )
                        this.titleBorder.CornerRadius = new CornerRadius(6, 6, 0, 6);
                    else
                        this.titleBorder.CornerRadius = new CornerRadius(6);
                }
            }

            // The Requested*Height getters answer differently when collapsed, so listeners are
            // told to re-read them after every layout pass.
            OnPropertyChanged( "RequestedHeight" );
            OnPropertyChanged( "DesignerRequestedHeight" );

            UpdateSiblingsLayout();
        }

        private string GetTitle()
        {
            // FEATURE 8746
            string title = this.Title;
            // The folder lookup runs only when UseCustomTitle is true and a context exists;
            // otherwise Title is returned unchanged.
            if ( this.UseCustomTitle && this.context != null )
            {
                // see if we can hit up a folder data

                object titleValue = null;
                
                DataPair titleData = NorbeTix.UI.LocalServices.FolderDataHelper.GetDataElement(this.context.FolderId, this.FolderDataName);
                if (titleData != null)
                {
                    // The as string cast turns a non-string OutputValue into null, and a null
                    // value or a missing element keeps Title.
                    titleValue = titleData.OutputValue as string;
                }

                if ( titleValue != null )
                    title = titleValue as string;
            }
            return title;
        }

        /// <summary>
        /// Callers only reach this after checking headerRoot, which is not tested for null here.
        /// </summary>
        private void SetTitleSize()
        {
             if ( SmallTitle )
            {
                headerRoot.MinHeight = 19;
                if ( titleText != null )
                    titleText.FontSize = 12;
            }
            else
            {
                headerRoot.MinHeight = 25;
                if ( titleText != null )
                    titleText.FontSize = 14;
            }
        }

        /// <summary>
        /// Truncates and appends "..." to text, until rendered text fits the available space.
        /// </summary>
        private string GetTextOnOneRow ( string text, FontFamily fontFamily, double fontSize, FontWeight fontWeight, double avilableWidth )
        {
            // Each pass cuts one more character from the end and appends " ...": for a
            // 16-character title the first pass keeps 14 characters, the next 13, and so on until
            // the text fits or nothing is left. Running out, and also a one-character or empty
            // text, gives an empty string; a non-positive width skips the loop.
            TextBlock tb = new TextBlock(  );
            tb.FontFamily = fontFamily;
            tb.FontSize = fontSize;
            tb.FontWeight = fontWeight;
            tb.Text = text;
            int index = 0;
            if ( avilableWidth > 0 )
            {
                // The loop stops when the text fits or when no character would remain ahead of the
                // ellipsis.
                while ( tb.ActualWidth >= avilableWidth && text.Length - 1 - index > 0 )
                {
                    index++;
                    tb.Text = text.Remove( text.Length - 1 - index, 1 + index ) + " ...";
                    // Re-measured with unlimited space before the next width test.
                    tb.Measure( new Size( double.MaxValue, double.MaxValue ) );
                }
            }

            // text.Length - 1 - index is the number of characters kept before the ellipsis; when
            // it is 0 or less, an empty string is returned.
            return text.Length - 1 - index > 0 ? tb.Text : string.Empty;
        }

        #endregion // Private Methods

        #region Event Handlers

        private void OnHeaderRootSizeChanged ( object sender, SizeChangedEventArgs e )
        {
            UpdateTitleLayout();
        }

        /// <summary>
        /// Called when [mouse enter].
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseEnter ( MouseEventArgs e )
        {
            // The hover menu appears only outside design mode, when at least one action exists,
            // menus are enabled and actions are not shown on the header.
            base.OnMouseEnter(e);

            if ( IsInDesignMode )
                return;

            bool actionsExist =
                this.IsClosable ||
                this.IsCollapsable ||
                HasActions ||
                HasHelp;

            if ( !actionsExist )
                return;

            if ( ShowMenus && !ShowActionsOnHeader )
            {
                // The state is set before UpdatePartsLayout because the collapsed header's corner
                // radius depends on it.
                this.currentVisualState = "MouseOver";
                VisualStateManager.GoToState( this, this.currentVisualState, true );
                UpdatePartsLayout();
                ShowLayerActionMenu();
            }
        }

        /// <summary>
        /// Not wired to MouseLeave; OnRootVisualMouseMove calls it once the pointer is outside both
        /// the part and its hover menu, so the pointer can move onto the menu without closing it.
        /// </summary>
        private void OnSilverPartMouseLeave ( object sender, MouseEventArgs e )
        {
            if ( ShowMenus && !ShowActionsOnHeader )
            {
                HideLayerActionMenu();

                this.currentVisualState = "Normal";
                VisualStateManager.GoToState( this, this.currentVisualState, true );
                UpdatePartsLayout();
            }
        }

        private void HideLayerActionMenu ( )
        {
            // Root mouse tracking is dropped first; every step is null-guarded, so this also runs
            // when no menu is shown.
            DetachFromVisualRootEvents ();
            IAdornerLayerProvider provider = Providers.Extenders.GetProvidedStuff<IAdornerLayerProvider>( this );
            if ( provider != null )
            {
                IAdornerLayer layer = provider.GetAdornerLayer( SILVERPART_MENU_LAYER );
                if ( layer != null )
                {
                    // The adorner is keyed by the template Border, or by the part itself before
                    // one exists; this must match the element passed to EnsureAdorner.
                    layer.RemoveAdorners( this.silverPartBorder ?? (UIElement)this );
                }
            }

            if ( this.actions != null )
            {
                this.actions.Dispose();
                this.actions = null;
            }
        }

        private void ShowLayerActionMenu ( )
        {
            IAdornerLayerProvider provider = Providers.Extenders.GetProvidedStuff<IAdornerLayerProvider>( this );
            if ( provider != null )
            {
                // A new actions control is created on each hover and linked back to this part; if
                // the layer lookup fails it is still held and disposed at the next hide, and root
                // mouse tracking is not started.
                this.actions = new SilverpartActions();
                this.actions.SilverPart = this;
                this.actions.HorizontalAlignment = HorizontalAlignment.Right;
                this.actions.VerticalAlignment = VerticalAlignment.Top;
                IAdornerLayer layer = provider.GetAdornerLayer( SILVERPART_MENU_LAYER );
                if ( layer != null )
                {
                    layer.EnsureAdorner( this.silverPartBorder ?? (UIElement)this, this.actions, 1, 1 );
                    AttachToVisualRootEvents ();
                }
            }
        }

        /// <summary>
        /// Subscription to the application root's MouseMove; its actions receive the part as a
        /// parameter instead of capturing this.
        /// </summary>
        WeakEventListener< SilverPart, object, MouseEventArgs > rootMouseHandler;
        private void AttachToVisualRootEvents ( )
        {
            // An earlier subscription is detached first, so repeated hovers do not stack MouseMove
            // handlers.
            if ( rootMouseHandler != null )
            {
                rootMouseHandler.Detach ();
                rootMouseHandler = null;
            }
            rootMouseHandler = new WeakEventListener<SilverPart, object, MouseEventArgs>(this);
            rootMouseHandler.OnEventAction = ( instance, source, eventArgs ) => instance.OnRootVisualMouseMove ( source, eventArgs );
            // Detach runs this action, which removes the handler from the root visual.
            rootMouseHandler.OnDetachAction = ( weakEventListener ) => Application.Current.RootVisual.MouseMove -= weakEventListener.OnEvent;
            Application.Current.RootVisual.MouseMove += rootMouseHandler.OnEvent;
        }

        private void DetachFromVisualRootEvents ( )
        {
            if ( rootMouseHandler != null )
            {
                rootMouseHandler.Detach ();
                rootMouseHandler = null;
            }
        }

        private void OnRootVisualMouseMove ( object sender, MouseEventArgs e )
        {
            GlobalPoint point = new GlobalPoint(e);

            // Starts as inside; when no hover menu exists both checks are skipped and the pointer
            // never counts as having left.
            bool inActions = true;
            
            if ( this.actions != null )
            {
                inActions = point.IsInside( this.actions );
            }

            if ( !inActions )
            {
                // Outside the menu, the pointer still counts as inside while it is over the part
                // itself.
                inActions = point.IsInside(this);
            }

            if ( !inActions )
            {
                OnSilverPartMouseLeave(sender, e);
            }
        }

        private void OnExpandHeaderButtonClick ( object sender, RoutedEventArgs e )
        {
            // Setting IsCollapsed runs PerformLayout through its change callback, which shows or
            // hides the content; the collapse button below does the same with true.
            IsCollapsed = false;
        }

        private void OnCollapseHeaderButtonClick ( object sender, RoutedEventArgs e )
        {
            IsCollapsed = true;
        }

        private void OnHelpHeaderButtonClick ( object sender, RoutedEventArgs e )
        {
            ShowHelp();
        }

        private void OnActionHeaderButtonClick ( object sender, RoutedEventArgs e )
        {
            ShowActionsMenu( this.actionHeaderButton );
        }

        private void OnCloseHeaderButtonClick ( object sender, RoutedEventArgs e )
        {
            Close();
        }

        #endregion // Event Handlers

        #region RequestedHeight Override

        /// <summary>
        /// NaN without a template root; otherwise the top and bottom root margins plus a header
        /// height of 20 with SmallTitle or 25 without. Margins of 10 and 4 with a normal title give
        /// 39.
        /// </summary>
        private double CollapsedHeight
        {
            get
            {
                if ( this.silverPartRoot == null )
                    return double.NaN;
                else
                {
                    double height = this.silverPartRoot.Margin.Bottom + this.silverPartRoot.Margin.Top;
                    if ( SmallTitle )
                        height += 20;
                    else
                        height += 25;

                    return height;
                }
            }
        }

        /// <summary>
        /// Gets / sets the requested height of the component.
        /// </summary>
        [PropertyHidden]
        public override double RequestedHeight
        {
            get
            {
                // While collapsed with a template root, the collapsed height replaces the base
                // value; the base value itself is left as it was and is reported again on
                // expanding.
                if ( IsCollapsed && silverPartRoot != null )
                {
                    return this.CollapsedHeight;
                }
                
                return base.RequestedHeight;
            }
            set
            {
                // The base keeps the value even while collapsed, so the getter can return it once
                // the part expands.
                base.RequestedHeight = value;

                if ( this.designerRequestedHeight != double.NaN )
                {
                    this.designerRequestedHeight = value;
                    OnPropertyChanged( "DesignerRequestedHeight" );
                }
            }
        }

        /// <summary>
        /// Gets / sets the requested max height of the component.
        /// </summary>
        [PropertyHidden]
        public override double RequestedMaxHeight
        {
            get
            {
                if ( IsCollapsed && silverPartRoot != null )
                {
                    return this.CollapsedHeight;
                }
                
                return base.RequestedMaxHeight;
            }
            set
            {
                base.RequestedMaxHeight = value;
            }
        }

        /// <summary>
        /// Gets / sets the requested min height of the component.
        /// </summary>
        [PropertyHidden]
        public override double RequestedMinHeight
        {
            get
            {
                if ( IsCollapsed && silverPartRoot != null )
                {
                    return this.CollapsedHeight;
                }

                return base.RequestedMinHeight;
            }
            set
            {
                base.RequestedMinHeight = value;
            }
        }

        /// <summary>
        /// Gets / sets the height set in the designer.
        /// </summary>
        [PropertyClassification ( 20, "Height", new string[] { "Size" } )]
        [WritableValue]
        public double DesignerRequestedHeight
        {
            get
            {
                // An unset designer height falls back to RequestedHeight, which is the collapsed
                // height while collapsed.
                if ( double.IsNaN( this.designerRequestedHeight ) )
                    return RequestedHeight;

                return this.designerRequestedHeight;
            }
            set
            {
                this.designerRequestedHeight = value;
                if ( this.designerRequestedHeight != double.NaN )
                    RequestedHeight = this.designerRequestedHeight;
            }
        }

        /// <summary>
        /// Gets / sets the maximum height set in the designer.
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValue ( "SetMaxSize", true, false )]
        [PropertyClassification ( 20, "Maximum Height", new string[] { "Size", "Maximum" } )]
        public double DesignerRequestedMaxHeight
        {
            get
            {
                // An unset maximum follows DesignerRequestedHeight, so with only a height of 200
                // set the maximum also reads 200; DesignerRequestedMinHeight works the same way.
                if ( double.IsNaN( this.designerRequestedMaxHeight ) )
                    return DesignerRequestedHeight;

                return this.designerRequestedMaxHeight;
            }
            set
            {
                this.designerRequestedMaxHeight = value;
                if ( this.designerRequestedHeight != double.NaN )
                    RequestedMaxHeight = this.designerRequestedMaxHeight;
            }
        }

        /// <summary>
        /// Gets / sets the minimum height set in the designer.
        /// </summary>
        [PropertyClassification ( 20, "Minimum Height", new string[] { "Size", "Minimum" } )]
        [WritableValue]
        [PropertyHiddenByValue ( "SetMinSize", true, false )]
        public double DesignerRequestedMinHeight
        {
            get
            {
                if ( double.IsNaN( this.designerRequestedMinHeight ) )
                    return DesignerRequestedHeight;

                return this.designerRequestedMinHeight;
            }
            set
            {
                this.designerRequestedMinHeight = value;
                if ( this.designerRequestedMinHeight != double.NaN )
                    RequestedMinHeight = this.designerRequestedMinHeight;
            }
        }

        #endregion // RequestedHeight Override
        #region Protected Methods
        /// <summary>
        /// Handles the exception.
        /// </summary>
        /// <param name="ex">The ex.</param>
        protected void HandleException(Exception ex)
        {
            // Passes the exception to OnPartException through SilverDispatcher.BeginInvoke instead
            // of calling it directly; overriding OnPartException changes how errors are shown.
            SilverDispatcher.BeginInvoke(
                this,
                OnPartException, ex);
        }

        /// <summary>
        /// Sets the is busy.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        protected virtual void SetIsBusy(Boolean value)
        {
            // IsBusy is also assigned through SilverDispatcher.BeginInvoke rather than directly in
            // the caller's flow.
            SilverDispatcher.BeginInvoke(
                this,
                new Action( delegate ()
                    {
                        IsBusy = value;
                    } ) );
        }

        /// <summary>
        /// Called when [silver part exception].
        /// </summary>
        /// <param name="ex">The ex.</param>
        protected virtual void OnPartException(Exception ex)
        {
            // The default handling shows the error popup.
            SilverErrorPopup.ShowExeption(ex);
        }

        /// <summary>
        /// This should be overriden to subscribe to any notification bus events.
        /// </summary>
        protected virtual void SubscribeToNotificationBusEvents()
        {

        }

        /// <summary>
        /// Closes the part when disposing.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void UIDispose ( bool disposing )
        {
            // Disposing closes the part, so the hover menu is removed, the listeners are removed
            // and Closed is raised.
            if ( disposing )
            {
                this.Close();
            }
        }
        #endregion // Protected Methods
    }
}
