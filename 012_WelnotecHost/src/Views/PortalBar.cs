/*
 * Provides a templated bar of toggle buttons for home, folders, search, recent items and actions.
 * CurrentView holds the open panel, and setting it rechecks the buttons and raises
 * CurrentViewChanged. Clicking a panel's button opens that panel and runs its Show action, or
 * closes it to None if it was already open. The home button opens no panel and only asks the
 * controller to go home. Template parts are optional, and any missing one is skipped.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Welnotec.Host.Views
{
	[TemplatePart(Name = PartHomeButtonName, Type = typeof(ToggleButton))]
	[TemplatePart(Name = PartFoldersButtonName, Type = typeof(ToggleButton))]
	[TemplatePart(Name = PartSearchButtonName, Type = typeof(ToggleButton))]
	[TemplatePart(Name = PartRecentButtonName, Type = typeof(ToggleButton))]
	[TemplatePart(Name = PartActionsButtonName, Type = typeof(ToggleButton))]
	public class PortalBar : ContentControl
	{
		#region Constants

		/// <summary>
		/// These strings must match the part names in the control template, since GetTemplateChild
		/// looks the buttons up by them.
		/// </summary>
		private const string PartHomeButtonName = "PART_HomeButton";
		private const string PartFoldersButtonName = "PART_FoldersButton";
		private const string PartSearchButtonName = "PART_SearchButton";
		private const string PartRecentButtonName = "PART_RecentButton";
		private const string PartActionsButtonName = "PART_ActionsButton";

		#endregion // Constants

		#region Members

		private ToggleButton homeButton;
		private ToggleButton foldersButton;
		private ToggleButton searchButton;
		private ToggleButton recentButton;
		private ToggleButton actionsButton;
		/// <summary>
		/// Only the home button uses the controller; while it is null, home only unchecks itself.
		/// </summary>
		private IFrontendController controller;
		private CurrentViewPanel currentView;

		#endregion // Members

		#region Constructor

		public PortalBar()
		{
		}

		#endregion // Constructor

		#region Properties

		public Action ShowFoldersAction { get; set; }
		public Action ShowAdvancedSearchAction { get; set; }
		public Action ShowPortalAction { get; set; }
		public Action ShowRecentFoldersAction { get; set; }
		public event EventHandler CurrentViewChanged;
		
		public CurrentViewPanel CurrentView
		{
			get
			{
				return this.currentView;
			}
			// Rechecks the buttons and raises CurrentViewChanged on every set, even when the value
			// does not change.
			set
			{
				this.currentView = value;
				this.RefreshCurrentView();
				if (this.CurrentViewChanged != null)
					this.CurrentViewChanged(this, EventArgs.Empty);
			}
		}

		#endregion // Properties

		#region Template Events

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Handlers are removed from the previous template's buttons before the new parts are
			// looked up, so applying a template again leaves no stale or doubled Click handlers.
			if (this.homeButton != null)
				this.homeButton.Click -= OnHomeButtonClick;
			this.homeButton = GetTemplateChild(PartHomeButtonName) as ToggleButton;
			if (this.homeButton != null)
				this.homeButton.Click += OnHomeButtonClick;

			if (this.foldersButton != null)
				this.foldersButton.Click -= OnFoldersButtonClick;
			this.foldersButton = GetTemplateChild(PartFoldersButtonName) as ToggleButton;
			if (this.foldersButton != null)
				this.foldersButton.Click += OnFoldersButtonClick;

			if (this.searchButton != null)
				this.searchButton.Click -= OnSearchButtonClick;
			this.searchButton = GetTemplateChild(PartSearchButtonName) as ToggleButton;
			if (this.searchButton != null)
				this.searchButton.Click += OnSearchButtonClick;

			if (this.recentButton != null)
				this.recentButton.Click -= OnRecentButtonClick;
			this.recentButton = GetTemplateChild(PartRecentButtonName) as ToggleButton;
			if (this.recentButton != null)
				this.recentButton.Click += OnRecentButtonClick;

			if (this.actionsButton != null)
				this.actionsButton.Click -= OnActionsButtonClick;
			this.actionsButton = GetTemplateChild(PartActionsButtonName) as ToggleButton;
			if (this.actionsButton != null)
				this.actionsButton.Click += OnActionsButtonClick;

			// Brings the new buttons' checked states in line with the current panel.
			this.RefreshCurrentView();
		}

		#endregion // Template Events

		#region Public Methods

		public IFrontendController Controller
		{
			get
			{
				return this.controller;
			}
			set
			{
				this.controller = value;
			}
		}

		#endregion // Public Methods

		#region Local Methods

		/// <summary>
		/// Home is always unchecked because it is not a panel; each other button is checked only
		/// when CurrentView names its panel. This also overrides the check a ToggleButton gives
		/// itself when clicked.
		/// </summary>
		private void RefreshCurrentView()
		{
			if (this.homeButton != null)
			{
				this.homeButton.IsChecked = false;
			}
			if (this.foldersButton != null)
			{
				this.foldersButton.IsChecked = this.CurrentView == CurrentViewPanel.Folders;
			}
			if (this.searchButton != null)
			{
				this.searchButton.IsChecked = this.CurrentView == CurrentViewPanel.Search;
			}
			if (this.recentButton != null)
			{
				this.recentButton.IsChecked = this.CurrentView == CurrentViewPanel.Recent;
			}
			if (this.actionsButton != null)
			{
				this.actionsButton.IsChecked = this.CurrentView == CurrentViewPanel.Actions;
			}
		}

		#endregion // Local Methods

		#region UI Event Handlers

		/// <summary>
		/// Unchecks home right after its click, then navigates home; CurrentView is not changed, so
		/// an open panel stays marked.
		/// </summary>
		private void OnHomeButtonClick(object sender, RoutedEventArgs e)
		{
			this.RefreshCurrentView();
			if (this.controller != null)
				this.controller.GoHome();
		}

		/// <summary>
		/// Example: with Search open, a click here sets Folders, which unchecks Search, checks
		/// Folders and then calls ShowFoldersAction; a second click sets None and calls no action.
		/// The search, recent and actions handlers follow the same pattern.
		/// </summary>
		private void OnFoldersButtonClick(object sender, RoutedEventArgs e)
		{
			if (this.CurrentView == CurrentViewPanel.Folders)
			{
				this.CurrentView = CurrentViewPanel.None;
			}
			else
			{
				this.CurrentView = CurrentViewPanel.Folders;
				if (this.ShowFoldersAction != null)
					this.ShowFoldersAction();
			}
		}

		private void OnSearchButtonClick(object sender, RoutedEventArgs e)
		{
			if (this.CurrentView == CurrentViewPanel.Search)
			{
				this.CurrentView = CurrentViewPanel.None;
			}
			else
			{
				this.CurrentView = CurrentViewPanel.Search;
				if (this.ShowAdvancedSearchAction != null)
					this.ShowAdvancedSearchAction();
			}
		}

		private void OnRecentButtonClick(object sender, RoutedEventArgs e)
		{
			if (this.CurrentView == CurrentViewPanel.Recent)
			{
				this.CurrentView = CurrentViewPanel.None;
			}
			else
			{
				this.CurrentView = CurrentViewPanel.Recent;
				if (this.ShowRecentFoldersAction != null)
					this.ShowRecentFoldersAction();
			}
		}

		/// <summary>
		/// Opening the actions panel runs ShowPortalAction; closing it runs nothing.
		/// </summary>
		private void OnActionsButtonClick(object sender, RoutedEventArgs e)
		{
			if (this.CurrentView == CurrentViewPanel.Actions)
			{
				this.CurrentView = CurrentViewPanel.None;
			}
			else
			{
				this.CurrentView = CurrentViewPanel.Actions;
				if (this.ShowPortalAction != null)
					this.ShowPortalAction();
			}
		}

		#endregion // UI Event Handlers
	}
}
