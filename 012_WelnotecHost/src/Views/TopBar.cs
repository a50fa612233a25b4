/*
 * Builds and runs the portal's top bar, a templated ContentControl that finds its named template
 * parts, wires their clicks and passes most of them to an IFrontendController. Assigning
 * Controller subscribes to the controller's toolbar-mode, logo and chrome-setting events. The
 * chrome setting decides whether the layout root and toolbar host are shown, and the toolbar mode
 * switches the shared search placeholder between a search bar and breadcrumbs. The search bar,
 * breadcrumbs, submenu and impersonate picker are created in code inside placeholder grids. A
 * folder refresh that arrives before the template is applied is held in pending fields and
 * replayed once the views exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using NorbeTix.UI;
using NorbeTix.UI.Controls;

using Welnotec.Core;
using Welnotec.Core.Controls;
using NorbeTix.UI.LocalServices;

using Welnotec.Host.LocalServices;
using Welnotec.Host.NavigationData;

using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;

namespace Welnotec.Host.Views
{
	// The attributes list template parts for tooling; OnApplyTemplate looks each part up with
	// GetTemplateChild and skips any part the template lacks.
	[TemplatePart( Name = PartSilverLogoName, Type = typeof( SilverLogo ) )]
	[TemplatePart( Name = PartSubmenuAlignGuideName, Type = typeof( Grid ) )]
	[TemplatePart( Name = PartToolbarContainerName, Type = typeof( Grid ) )]
	[TemplatePart( Name = PartToolbarButtonsPlaceholderName, Type = typeof( Grid ) )]
	[TemplatePart( Name = PartSearchToolbarPlaceholderName, Type = typeof( Grid ) )]
	[TemplatePart( Name = PartActionButtonPlaceholderName, Type = typeof( Grid ) )]
	[TemplatePart( Name = PartSubmenuViewPlaceholder, Type = typeof( Grid ) )]
	[TemplatePart( Name = PartButtonGoHomeName, Type = typeof( ButtonBase ) )]
	[TemplatePart( Name = PartToggleAdvancedSearchName, Type = typeof( ToggleButton ) )]
	[TemplatePart( Name = PartToggleFoldersControlName, Type = typeof( ToggleButton ) )]
	[TemplatePart( Name = PartNavigateBackButtonName, Type = typeof( Button ) )]
	[TemplatePart( Name = PartNavigateForwardName, Type = typeof( Button ) )]
	[TemplatePart( Name = PartRefreshButtonName, Type = typeof( Button ) )]
	[TemplatePart( Name = PartActionsButtonName, Type = typeof( Button ) )]
	[TemplatePart( Name = PartSettingsButtonName, Type = typeof( Button ) )]
	[TemplatePart( Name = PartAccountButtonName, Type = typeof( Button ) )]
	[TemplatePart( Name = PartLogoutButtonName, Type = typeof( Button ) )]
	[TemplatePart( Name = PartLockButtonName, Type = typeof( Button ) )]
	[TemplatePart( Name = PartAboutButtonName, Type = typeof( Button ) )]
	[TemplatePart( Name = PartApplicationsButtonName, Type = typeof( Button ) )]
	[TemplatePart( Name = PartImpersonatePickerPlaceholderName, Type = typeof( Grid ) )]
	[TemplatePart( Name = PartSloganName, Type = typeof( TextBlock ) )]
	[TemplatePart( Name = PartToolbarHostName, Type = typeof( Border ) )]
	public class TopBar : ContentControl
	{
		#region Part Names
		// These strings must match the x:Name values in the control template; a name that matches
		// nothing yields null and that element's feature is skipped.
		private const string PartSilverLogoName = "PART_SilverLogo";
		private const string PartSubmenuAlignGuideName = "PART_SubmenuAlignment";
		private const string PartToolbarContainerName = "PART_ToolbarContainer";
		private const string PartToolbarButtonsPlaceholderName = "PART_ToolbarButtonsPlaceholder";
		private const string PartSearchToolbarPlaceholderName = "PART_SearchToolbarPlaceholder";
		private const string PartActionButtonPlaceholderName = "PART_ActionButtonPlaceholder";
		private const string PartSubmenuViewPlaceholder = "PART_SubmenuViewPlaceholder";

		// The go-home button is looked up under "PART_MyAccount", so that template element
		// triggers navigation to the user's home folder.
		private const string PartButtonGoHomeName = "PART_MyAccount";
		private const string PartToggleAdvancedSearchName = "PART_ToggleAdvancedSearch";
		private const string PartToggleFoldersControlName = "PART_ToggleFoldersControl";
		private const string PartNavigateBackButtonName = "PART_NavigateBackButton";
		private const string PartNavigateForwardName = "PART_NavigateForwardButton";
		private const string PartRefreshButtonName = "PART_RefreshButton";
		private const string PartActionsButtonName = "PART_ActionsButton";
		private const string PartSettingsButtonName = "PART_Settings";
		private const string PartAccountButtonName = "PART_AccountButton";
		private const string PartLogoutButtonName = "PART_LogoutButton";
		private const string PartLockButtonName = "PART_Lock";
		private const string PartAboutButtonName = "PART_AboutButton";
		private const string PartApplicationsButtonName = "PART_ApplicationsButton";
		private const string PartOpenUserPortalButtonName = "PART_OpenUserPortal";
		private const string PartOpenStudioPortalButtonName = "PART_OpenStudioPortal";
		private const string PartImpersonatePickerPlaceholderName = "PART_ImpersonatePickerHost";
		private const string PartSloganName = "PART_Slogan";

		private const string PartLayoutRootName = "PART_LayoutRoot";
		private const string PartToolbarHostName = "PART_ToolbarHost";
		#endregion

		#region Member Variables

		// Only assigned through the Controller property, whose setter moves the event
		// subscriptions from the old controller to the new one.
		private IFrontendController controller;
		private SilverLogo logo;
		private Grid submenuAlignGuide;
		private Grid toolbarContainer;
		private Grid toolbarButtons;
		private Grid impersonatePickerHost;
		private ButtonBase navigateHome;
		private ToggleButton toggleAdvancedSearch;
		private ToggleButton toggleFoldersControl;
		private Grid searchToolbarHost;
		// Both views are created in OnApplyTemplate and share the search toolbar placeholder;
		// UpdateToolbarMode keeps exactly one of them visible.
		private SearchBarView searchControl;
		private BreadcrumbsView breadcrumbsView;
		private Button navigateBack;
		private Button navigateForward;
		private Button refresh;
		private Grid actionsHost;
		private Button actions;
		private Grid submenuHost;
		private SubmenuView submenuView;
		private Button settingsButton;
		private Button applications;
		private Button account;
		private Button logout;
		private Button lockButton;
		private Button about;
		private Button openUserPortal;
		private Button openStudioPortal;
		private TextBlock txtSlogan;

		private Grid layoutRoot;
		private Border toolbarHost;

		// These hold the folder id passed to UpdateMenuItems while the submenu or breadcrumbs view
		// does not exist yet; OnApplyTemplate replays and clears them. Only the most recent id is
		// kept.
		private string pendingSubmenuRefreshFolderId;
		private string pendingBreadcrumbsRefreshFolderId;

		#endregion

		#region Construction

		public TopBar()
		{
			// Clears any listeners the notification bus holds for this instance before the two
			// subscriptions below are added.
			NotificationBusUtils.RemoveListeners(this);

			// subscribe to translation updates to correctly display the TopBar items with the correct language
			NotificationsHelper.Instance.SubscribeToNotificationBus<LanguageUpdateComplete>("TRANSLATION_SERVICE_BUS",
				OnLanguageUpdateComplete, MessageThreadOption.SynchronizationContext);

			// Portal settings changes come on the Welnotec bus and, like translations, are
			// delivered on the synchronization context.
			NotificationsHelper.Instance.SubscribeToNotificationBus<PortalSettingsChanged>(KnownNotificationBuses.WelnotecNotificationBus,
				OnPortalSettingsChanged, MessageThreadOption.SynchronizationContext);
		}

		private void OnLanguageUpdateComplete(LanguageUpdateComplete message)
		{
			TranslateLabels();
		}

		private void OnPortalSettingsChanged(PortalSettingsChanged message)
		{
			// A null message is ignored; any other message refreshes the menus for the folder
			// NavigationService reports as current.
			if (message == null)
				return;

			// The refresh runs through StartSafeThread; UpdateMenuItems either updates the views
			// directly or stores the id as pending.
			SilverDispatcher.StartSafeThread(() => UpdateMenuItems(NavigationService.Instance.CurrentFolderId));
		}

		#endregion

		#region Overrides

		// The template can be applied more than once, so each button follows one pattern: detach
		// the handler from the previously found element, look up the new element, then attach.
		// This keeps handlers off stale elements and stops a single click from running twice.
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			#region Element Setup
			// The layout root and toolbar host are only stored here; UpdateChromeSetting later
			// sets their visibility.
			layoutRoot = GetTemplateChild(PartLayoutRootName) as Grid;
			toolbarHost = GetTemplateChild(PartToolbarHostName) as Border;

			this.logo = GetTemplateChild(PartSilverLogoName) as SilverLogo;

			this.submenuAlignGuide = GetTemplateChild(PartSubmenuAlignGuideName) as Grid;

			this.toolbarContainer = GetTemplateChild( PartToolbarContainerName ) as Grid;

			this.toolbarButtons = GetTemplateChild( PartToolbarButtonsPlaceholderName ) as Grid;

			if ( this.navigateHome != null )
				this.navigateHome.Click -= OnNavigateHomeClicked;

			this.navigateHome = GetTemplateChild( PartButtonGoHomeName ) as ButtonBase;
			if ( this.navigateHome != null )
				this.navigateHome.Click += OnNavigateHomeClicked;

			if ( this.toggleAdvancedSearch != null )
				this.toggleAdvancedSearch.Click -= OnToggleAdvancedSearchClick;

			this.toggleAdvancedSearch = GetTemplateChild( PartToggleAdvancedSearchName ) as ToggleButton;
			if ( this.toggleAdvancedSearch != null )
				this.toggleAdvancedSearch.Click += OnToggleAdvancedSearchClick;

			if ( this.toggleFoldersControl != null )
				this.toggleFoldersControl.Click -= OnToggleFoldersClick;

			this.toggleFoldersControl = GetTemplateChild( PartToggleFoldersControlName ) as ToggleButton;
			if ( this.toggleFoldersControl != null )
				this.toggleFoldersControl.Click += OnToggleFoldersClick;

			// Emptying the old placeholder detaches the previous search bar and breadcrumbs before
			// fresh instances are created for the new template.
			if ( this.searchToolbarHost != null )
			{
				this.searchToolbarHost.Children.Clear();
			}
			this.searchToolbarHost = GetTemplateChild( PartSearchToolbarPlaceholderName ) as Grid;
			if ( this.searchToolbarHost != null )
			{
				// The search bar starts collapsed and the breadcrumbs start visible, which matches
				// the non-search toolbar mode. The search bar spans two columns, while the
				// breadcrumbs take the grid's default cell.
				this.searchControl = new SearchBarView { Visibility = Visibility.Collapsed };
				Grid.SetColumnSpan( this.searchControl, 2 );
				this.breadcrumbsView = new BreadcrumbsView { Visibility = Visibility.Visible };
				this.searchToolbarHost.Children.Add( this.searchControl );
				this.searchToolbarHost.Children.Add( this.breadcrumbsView );
				// toolbar refresh came before placeholder was instantiated
				if (pendingBreadcrumbsRefreshFolderId != null)
				{
                    breadcrumbsView.UpdateMenuItems(pendingBreadcrumbsRefreshFolderId);
                    pendingBreadcrumbsRefreshFolderId = null;
				}
			}

			if ( this.navigateBack != null )
				this.navigateBack.Click -= OnNavigateBackClick;

			this.navigateBack = GetTemplateChild( PartNavigateBackButtonName ) as Button;
			if ( this.navigateBack != null )
				this.navigateBack.Click += OnNavigateBackClick;

			if ( this.navigateForward != null )
				this.navigateForward.Click -= OnNavigateForwardClick;

			this.navigateForward = GetTemplateChild( PartNavigateForwardName ) as Button;
			if ( this.navigateForward != null )
				this.navigateForward.Click += OnNavigateForwardClick;

			if ( this.refresh != null )
				this.refresh.Click -= OnRefreshClicked;

			this.refresh = GetTemplateChild( PartRefreshButtonName ) as Button;
			if ( this.refresh != null )
				this.refresh.Click += OnRefreshClicked;

			this.actionsHost = GetTemplateChild( PartActionButtonPlaceholderName ) as Grid;

			if ( this.actions != null )
				this.actions.Click -= OnActionsClick;

			this.actions = GetTemplateChild( PartActionsButtonName ) as Button;
			if ( this.actions != null )
				this.actions.Click += OnActionsClick;

			// The old SubmenuView unsubscribes from its notifications before it is removed, so the
			// discarded view stops reacting to bus messages.
			if ( this.submenuHost != null )
			{
				if ( this.submenuView != null )
					this.submenuView.UnsubscribeFromNotifications();
				this.submenuHost.Children.Clear();
			}
			this.submenuHost = GetTemplateChild( PartSubmenuViewPlaceholder ) as Grid;
			if ( this.submenuHost != null )
			{
				this.submenuView = new SubmenuView();
				this.submenuHost.Children.Add( this.submenuView );
                // Replays a refresh that UpdateMenuItems received before this view existed, then
                // clears it so it is not applied again on a later template.
                if (pendingSubmenuRefreshFolderId != null)
                {
                    submenuView.UpdateMenuItems(pendingSubmenuRefreshFolderId);
                    pendingSubmenuRefreshFolderId = null;
                }
			}

			if ( this.settingsButton != null )
				this.settingsButton.Click -= OnSettingsClick;

			this.settingsButton = GetTemplateChild( PartSettingsButtonName ) as Button;
			if ( this.settingsButton != null )
				this.settingsButton.Click += OnSettingsClick;

			if ( this.applications != null )
				this.applications.Click -= OnApplicationsClicked;

			this.applications = GetTemplateChild( PartApplicationsButtonName ) as Button;
			if ( this.applications != null )
				this.applications.Click += OnApplicationsClicked;

			if ( this.account != null )
				this.account.Click -= OnAccountClicked;

			this.account = GetTemplateChild( PartAccountButtonName ) as Button;
			if ( this.account != null )
				this.account.Click += OnAccountClicked;

			if ( this.logout != null )
				this.logout.Click -= OnLogoutClick;

			this.logout = GetTemplateChild( PartLogoutButtonName ) as Button;
			if ( this.logout != null )
				this.logout.Click += OnLogoutClick;

			if ( this.lockButton != null )
				this.lockButton.Click -= OnLockClick;

			this.lockButton = GetTemplateChild( PartLockButtonName ) as Button;
			if ( this.lockButton != null )
				this.lockButton.Click += OnLockClick;

			if ( this.about != null )
				this.about.Click -= OnAboutClick;

			this.about = GetTemplateChild( PartAboutButtonName ) as Button;
			if ( this.about != null )
				this.about.Click += OnAboutClick;

			if (this.openUserPortal != null)
				this.openUserPortal.Click -= OnOpenUserPortalClick;

			this.openUserPortal = GetTemplateChild(PartOpenUserPortalButtonName) as Button;
			if (this.openUserPortal != null)
				this.openUserPortal.Click += OnOpenUserPortalClick;

			if (this.openStudioPortal != null)
				this.openStudioPortal.Click -= OnOpenStudioPortalClick;

			this.openStudioPortal = GetTemplateChild(PartOpenStudioPortalButtonName) as Button;
			if (this.openStudioPortal != null)
				this.openStudioPortal.Click += OnOpenStudioPortalClick;

			if (this.impersonatePickerHost != null)
			{
				this.impersonatePickerHost.Children.Clear();
			}
			this.impersonatePickerHost = GetTemplateChild(PartImpersonatePickerPlaceholderName) as Grid;
			if (this.impersonatePickerHost != null)
			{
				// The picker text shows the impersonated account's email while AccountService
				// reports impersonation, and "As..." otherwise. Neither text goes through
				// TranslateLabels.
				var impersonatePicker = new ImpersonatePicker() { Cursor = Cursors.Hand };
				if (AccountService.Instance.IsImpersonating)
				{
					impersonatePicker.PickerText = String.Format("As {0}", AccountService.Instance.Account.EmailAddress);
				}
				else
				{
					impersonatePicker.PickerText = "As...";
				}
				this.impersonatePickerHost.Children.Add(impersonatePicker);
			}

			// The slogan style comes from PortalSettingsServiceHelper; it is set only here, when
			// the template is applied.
			txtSlogan = GetTemplateChild(PartSloganName) as TextBlock;
			if (txtSlogan != null)
				txtSlogan.Style = PortalSettingsServiceHelper.GetSloganStyle;

			#endregion

			// Runs after every part lookup so the controller's chrome, logo and toolbar mode are
			// pushed into the newly found elements, and then the button captions are set.
			OnControllerChanged();
			TranslateLabels();
		}

		// Sets button captions by using the English caption as the translation key. Buttons the
		// template lacks are skipped. It also runs on LanguageUpdateComplete, so captions follow a
		// language change without re-templating.
		private void TranslateLabels()
		{
			if (settingsButton != null)
				settingsButton.Content = TranslationService.Instance.GetTranslation("Settings");
			if (account != null)
				account.Content = TranslationService.Instance.GetTranslation("My Account");
			if (about != null)
				about.Content = TranslationService.Instance.GetTranslation("About");
			if (lockButton != null)
				lockButton.Content = TranslationService.Instance.GetTranslation("Lock");
			if (logout != null)
				logout.Content = TranslationService.Instance.GetTranslation("Logout");
			if (actions != null)
				actions.Content = TranslationService.Instance.GetTranslation("Actions");
		}

		#endregion

		#region Actions/Delegates
		// Supplied by the host and invoked by the folder and advanced-search toggles; when unset,
		// a toggle click only unchecks the other toggle.
		public Action ShowFoldersAction { get; set; }

		public Action ShowAdvancedSearchAction { get; set; }
		#endregion

		#region Controller

		// The setter removes the three handlers from the previous controller before attaching them
		// to the new one. Reassigning the same instance therefore leaves a single subscription.
		// Assigning null detaches and leaves the visuals as they were, because OnControllerChanged
		// runs only for a non-null value.
		public IFrontendController Controller
		{
			get
			{
				return controller;
			}
			set
			{
				if ( controller != null )
				{
					controller.ToolbarModeChanged -= OnToolbarModeChanged;
					controller.LogoChanged -= OnControllerLogoChanged;
					controller.ChromeSettingChanged -= OnControllerChromeSettingChanged;
				}
				controller = value;
				if ( controller != null )
				{
					controller.ToolbarModeChanged += OnToolbarModeChanged;
					controller.LogoChanged += OnControllerLogoChanged;
					controller.ChromeSettingChanged += OnControllerChromeSettingChanged;
					OnControllerChanged();
				}
			}
		}

		private void OnControllerChromeSettingChanged(object sender, ChromeSettingEventArgs e)
		{
			this.UpdateChromeSetting();
		}

		private void OnControllerLogoChanged(object sender, EventArgs e)
		{
			this.UpdateLogo();
		}

		// Brings the search bar's controller reference, the chrome visibility, the logo and the
		// toolbar mode in line with the current controller.
		private void OnControllerChanged()
		{
			if ( searchControl != null )
				searchControl.SetController( controller );
			UpdateChromeSetting();
			UpdateLogo();
			UpdateToolbarMode(controller.ToolbarMode);
		}

		private void UpdateLogo()
		{
			if ( this.logo != null )
				this.logo.LogoImageSource = controller.LogoSource;
		}

		// With no controller nothing changes. With no chrome setting, the layout root and toolbar
		// host are both shown. With NoDisplay, Local or LocalShowToolbar, the whole layout root is
		// collapsed. With any other setting, the root is shown and the toolbar host follows the
		// rule below.
		private void UpdateChromeSetting()
		{
			if ( controller != null )
			{
				if ( controller.HasChromeSetting )
				{
					if ( controller.ChromeSetting == ChromeSetting.NoDisplay )
					{
						if (this.layoutRoot != null)
							this.layoutRoot.Visibility = Visibility.Collapsed;
					}
					else if ( controller.ChromeSetting == ChromeSetting.Local ||
						controller.ChromeSetting == ChromeSetting.LocalShowToolbar )
					{
						if (this.layoutRoot != null)
							this.layoutRoot.Visibility = Visibility.Collapsed;
					}
					else
					{
						if (this.layoutRoot != null)
							this.layoutRoot.Visibility = Visibility.Visible;

						// HideToolbar and CenterHideToolbar collapse only the toolbar host; Center
						// forces it visible; any other setting leaves the toolbar host's
						// visibility as it was.
						if ( controller.ChromeSetting == ChromeSetting.HideToolbar ||
							controller.ChromeSetting == ChromeSetting.CenterHideToolbar )
						{
							if (this.toolbarHost != null)
								this.toolbarHost.Visibility = Visibility.Collapsed;
						}
						else if ( controller.ChromeSetting == ChromeSetting.Center )
						{
							if (this.toolbarHost != null)
								this.toolbarHost.Visibility = Visibility.Visible;
						}
					}
				}
				else
				{
					if (this.layoutRoot != null)
						this.layoutRoot.Visibility = Visibility.Visible;

					if (this.toolbarHost != null)
						this.toolbarHost.Visibility = Visibility.Visible;
				}
			}
		}

		private void OnToolbarModeChanged(object sender, EventArgs e)
		{
			// Controller events may be raised off the UI thread; Send re-enters this same handler
			// on the UI thread before any element is touched.
			if ( !SilverDispatcher.IsOnUIThread )
			{
				SilverDispatcher.Send<object, EventArgs>( OnToolbarModeChanged, sender, e );
				return;
			}
			UpdateToolbarMode( controller.ToolbarMode );
		}

		// Search mode hides the breadcrumbs, activates the search bar and gives it focus. Any
		// other mode ends the search before collapsing the bar and then shows the breadcrumbs
		// again.
		private void UpdateToolbarMode( ToolbarMode mode )
		{
			if ( mode == ToolbarMode.Search )
			{
				if ( this.breadcrumbsView != null )
					this.breadcrumbsView.Visibility = Visibility.Collapsed;
				if ( this.searchControl != null )
				{
					this.searchControl.IsSearchActive = true;
					this.searchControl.Visibility = Visibility.Visible;
					this.searchControl.Focus();
				}
			}
			else
			{
				if ( this.searchControl != null )
				{
					this.searchControl.EndSearch();
					this.searchControl.Visibility = Visibility.Collapsed;
					this.searchControl.IsSearchActive = false;
				}
				if ( this.breadcrumbsView != null )
					this.breadcrumbsView.Visibility = Visibility.Visible;
			}
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			// Events already handled by a child control, such as a button inside the toolbar, do
			// not switch modes.
			if ( e.Handled )
				return;
			if ( this.toolbarContainer == null || this.breadcrumbsView == null )
				return;
			// The mouse arguments convert to a GlobalPoint, so the same point can be tested
			// against both elements.
			GlobalPoint pt = (MouseEventArgs)e;
			// A click on the toolbar area outside the breadcrumbs puts the controller into Search
			// mode, and the controller's ToolbarModeChanged then calls UpdateToolbarMode.
			if ( toolbarContainer.IsInside( pt ) && !breadcrumbsView.IsInside( pt ) )
			{
				if ( controller != null )
					controller.ToolbarMode = ToolbarMode.Search;
			}
		}

		#endregion

		#region Public Interface

		// Each view is handled on its own: an existing view refreshes now, and a missing one has
		// the id stored as pending for OnApplyTemplate. A later call before the template is
		// applied overwrites the stored id.
		internal void UpdateMenuItems( string folderId )
		{
            if ( this.submenuView != null )
				this.submenuView.UpdateMenuItems( folderId );
            else
                pendingSubmenuRefreshFolderId = folderId;
			if ( this.breadcrumbsView != null )
				this.breadcrumbsView.UpdateMenuItems( folderId );
            else
                pendingBreadcrumbsRefreshFolderId = folderId;
		}

		#endregion

		// Clicks on the home and account buttons both go to the user's home folder; like the other
		// navigation buttons, they do nothing without a controller.
		private void OnNavigateHomeClicked( object sender, RoutedEventArgs e )
		{
			if ( this.Controller != null )
				this.Controller.GoToUserHomeFolder();
		}

		private void OnNavigateBackClick( object sender, RoutedEventArgs e )
		{
			if ( this.Controller != null )
				this.Controller.GoBack();
		}

		private void OnNavigateForwardClick( object sender, RoutedEventArgs e )
		{
			if ( this.Controller != null )
				this.Controller.GoForward();
		}

		private void OnRefreshClicked( object sender, RoutedEventArgs e )
		{
			if ( this.Controller != null )
				this.Controller.Refresh();
		}

		// The two toggles are kept visually exclusive: clicking one unchecks the other before the
		// host's action runs.
		private void OnToggleAdvancedSearchClick( object sender, RoutedEventArgs e )
		{
			// Make sure toggle button looks up
			this.toggleFoldersControl.IsChecked = false;

			if (ShowAdvancedSearchAction != null)
				ShowAdvancedSearchAction(); // Invoke expand and show Advanced Search
		}

		private void OnToggleFoldersClick( object sender, RoutedEventArgs e )
		{
			// Make sure toggle button looks up
			this.toggleAdvancedSearch.IsChecked = false;

			if (ShowFoldersAction != null)
				ShowFoldersAction(); // Invoke expand and show Folders
		}

		private void OnActionsClick( object sender, RoutedEventArgs e )
		{
			if ( this.Controller == null )
				return;
			// Building the actions menu starts on a separate thread through StartThread;
			// ShowGlobalActions returns to the UI thread to show it.
			SilverDispatcher.StartThread( ShowGlobalActions );
		}

		private void OnSettingsClick( object sender, RoutedEventArgs e )
		{
			if ( this.Controller != null )
				this.Controller.GoToSettingsFolder();
		}

		private void OnApplicationsClicked(object sender, RoutedEventArgs e)
		{
			// The application store is reached by its folder path instead of a dedicated
			// controller method.
			if ( this.Controller != null )
                this.Controller.GoTo("System/Application Store");
		}

		private void OnAccountClicked( object sender, RoutedEventArgs e )
		{
			if ( this.Controller != null )
				this.Controller.GoToUserHomeFolder();
		}

		private void OnLogoutClick( object sender, RoutedEventArgs e )
		{
			if ( this.Controller != null )
				this.Controller.Logout();
		}

		private void OnLockClick( object sender, RoutedEventArgs e )
		{
			if ( this.Controller != null )
				this.Controller.LockPortal();
		}

		private void OnAboutClick( object sender, RoutedEventArgs e )
		{
			if ( this.Controller != null )
				this.Controller.ShowSystemInformation();
		}

		// The base URL gets a trailing slash if it lacks one, then the instance name and "/H/" are
		// appended. For example, base "portal" and instance "Main" give "portal/Main/H/".
		// RelativeOrAbsolute accepts either kind of base.
		private void OnOpenUserPortalClick(object sender, RoutedEventArgs e)
		{
			Uri portalUri = null;
			if (this.Controller != null)
			{
				string url = SilverApplication.ApplicationBaseURL;
				if (!url.EndsWith("/"))
				{
					url += "/";
				}
				portalUri = new Uri(string.Format("{0}{1}/H/", url, SilverApplication.Current.UserPortalSetupInfo.InstanceName), UriKind.RelativeOrAbsolute);
			}
			NavigationService.Instance.NavigateToUri(portalUri, false);
		}

		// Same construction as the user portal link but with "/Studio/" as the last segment, so
		// base "portal" and instance "Main" give "portal/Main/Studio/".
		private void OnOpenStudioPortalClick(object sender, RoutedEventArgs e)
		{
			Uri portalUri = null;
			if (this.Controller != null)
			{
				string url = SilverApplication.ApplicationBaseURL;
				if (!url.EndsWith("/"))
				{
					url += "/";
				}
				portalUri = new Uri(string.Format("{0}{1}/Studio/", url, SilverApplication.Current.UserPortalSetupInfo.InstanceName), UriKind.RelativeOrAbsolute);
			}
			NavigationService.Instance.NavigateToUri(portalUri, false);
		}

		// Runs off the UI thread. It looks up the current folder's navigation item and its action
		// headers, leaving the headers null when the item is not found. Both are then handed to
		// the controller on the UI thread to build the menu.
		private void ShowGlobalActions()
		{
			NavigationItem item = NavigationItemStorage.GetNavigationItemById( Controller.CurrentFolderId );
			ActionHeader[] itemActions = null;
			if ( item != null )
				itemActions = item.GetActionHeaders();
			SilverDispatcher.Send( delegate
			{
				// The controller builds the menu contents; this view only hosts them and is given
				// a close button.
				ContextMenuView menuView = new ContextMenuView( Controller.GetFrontendActionsMenu( item, itemActions ) );
				menuView.HasCloseButton = true;
				// Position the relative top right corner of the action menu
				// at 0 ( align right ) below the node (25) it is attached 
				// to.
				menuView.StickTo = GlobalRelativePoint.Create( actions, Double.NaN, 25, Double.NaN, Double.NaN );
				// Right and top alignment, together with the StickTo point, lay the menu out
				// leftward and downward from the actions button.
				menuView.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
				menuView.VerticalAlignment = System.Windows.VerticalAlignment.Top;
				// With these flags set, the menu closes and hides itself instead of being closed
				// by this control.
				menuView.AutoCloseMenu = true;
				menuView.AutoHideMenu = true;
				menuView.Show();
			} );
		}
	}
}
