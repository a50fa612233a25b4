/*
 * A portal page part that turns the text of a search box into a list of matching platform
 * entities. Each text change runs a folder-service search through SilverInvoker.SafeExecuteAsync,
 * over either every folder entity type or the configured Type subset. Up to ten results are
 * marshalled back with SilverDispatcher.Send and shown in a suggestion box attached to the text
 * box. A suggestion's context menu loads the entity's actions away from the UI thread. Clicking
 * any leaf menu item hides that suggestion box and detaches it. The constructor starts loading
 * AllTypes, which is both the choice list for Type and the type set for all-types searches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.ConfigurationStorage.HelperClasses;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities.validation.Rules;
using Welnotec.Core.Helpers;
using System.ComponentModel;

namespace Welnotec.Components.Page
{
	public partial class IncrementalSearchPart : SilverPart
	{

		#region Configuration Properties

		[EmptyStringRule]
		[WritableValue]
		[PropertyClassification(0, "Name", new[] { "Common" })]
		public string ComponentName
		{
			get { return (string)GetValue(ComponentNameProperty); }
			set
			{
				SetValue(ComponentNameProperty, value);
				OnPropertyChanged("ComponentName");
			}
		}

		/// <summary>
		/// The change callback copies every new name into Title, so setting ComponentName also
		/// renames the part.
		/// </summary>
		public static readonly DependencyProperty ComponentNameProperty = DependencyProperty.Register("ComponentName", typeof(string), typeof(IncrementalSearchPart), new PropertyMetadata(new PropertyChangedCallback(OnComponentNameChanged)));

		private static void OnComponentNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			IncrementalSearchPart comp = d as IncrementalSearchPart;
			comp.Title = comp.ComponentName;
		}

		private string[] type;
		private List<string> typesVal = new List<string>();
		private ObservableCollection<SuggestionEntity> entityitems;
		/// <summary>
		/// Rebuilt from AllTypes or Type at the start of every search.
		/// </summary>
		private EntityTypeInfo[] typesToSearch;
		/// <summary>
		/// Static, so it is shared by all instances and fetched only by the first constructor that
		/// finds it null.
		/// </summary>
		private static DecisionsFramework.ServiceLayer.Services.Portal.PortalSettings portalSettings;

		/// <summary>
		/// The choices come from the AllTypes property, and the picker is hidden while
		/// SearchAllTypes is true.
		/// </summary>
		[StringList("AllTypes")]
		[WritableValue]
		[PropertyHiddenByValue("SearchAllTypes", true, true)]
		[PropertyClassification(3, "Select Type", new string[] { "Search Configuration" })]
		public string[] Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
				OnPropertyChanged("Type");
			}
		}


		[WritableValue]
		[PropertyClassification(1, "Search in All Types", new[] { "Search Configuration" })]
		public bool SearchAllTypes
		{
			get { return (bool)GetValue(SearchAllTypesProperty); }
			set
			{
				SetValue(SearchAllTypesProperty, value);
				OnPropertyChanged("SearchAllTypes");
			}
		}

		/// <summary>
		/// Defaults to true, so a new part searches all types until the designer turns this off.
		/// </summary>
		public static readonly DependencyProperty SearchAllTypesProperty = DependencyProperty.Register("SearchAllTypes", typeof(bool), typeof(IncrementalSearchPart), new PropertyMetadata(true, new PropertyChangedCallback(OnSearchAllTypesChanged)));

		private DecisionsFramework.Log log = new Log("IncrementalSearchPart");

		private static void OnSearchAllTypesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			IncrementalSearchPart comp = new IncrementalSearchPart();
		}

		[PropertyHidden]
		public string[] AllTypes { get; set; }

		[WritableValue]
		[PropertyClassification(0, "Search Description in result", new[] { "Search Configuration" })]
		public bool ShowDescription { get; set; }

		#endregion

		public IncrementalSearchPart()
		{
			InitializeComponent();


			if (portalSettings == null)
			 	portalSettings = NorbeTix.UI.LocalServices.LocalServicesHelper.PortalSettingsService.PortalSettings;

			// For example, a slogan of "Portal" gives "Search Portal"; the ComponentName callback
			// also sets Title.
			ComponentName = "Search " + portalSettings.SloganText;
			Title = ComponentName;

			// Asynchronous: AllTypes stays null until the service replies, and an all-types search
			// made before then gets an empty type list through the null check in SearchItems.
			GetAllTypes();
		}

		public override void InitializePart(PageContext context)
		{
			base.InitializePart(context);
			// In the designer and before a state is set, hit testing is turned off so the search
			// box cannot be typed into.
			switch (EnvironmentState)
			{
				case SilverEnvironmentState.Design:
				case SilverEnvironmentState.Unknown:
					LayoutRoot.IsHitTestVisible = false;
					break;
			}
		}


		private void txtTextToSearch_TextChanged(object sender, SilverSearchBox.TextItemChangedEventArgs e)
		{
			// Writes the new text into the box so that the comparisons in SearchItems see the text
			// that was just typed.
			txtTextToSearch.Text = e.Data.ToString();
			SearchItems(e.Data.ToString());
		}

		public override ValidationIssue[] GetValidationIssues()
		{
			// The base result may be null, so an empty array stands in for it.
			List<ValidationIssue> errors = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

			// A fatal issue is raised only in specific-type mode with no type selected.
			if (!this.SearchAllTypes && DecisionsFramework.Utilities.ArrayUtilities.IsEmpty(this.Type))
			{
				errors.Add(new ValidationIssue()
				{
					Source = this.Type,
					Reason = "When searching for specific types, you must select at least one type",
					Level = BreakLevel.Fatal
				});
			}

			return errors.ToArray();
		}

		void GetAllTypes()
		{
			Welnotec.Core.Helpers.SilverInvoker.SafeExecuteAsync(() =>
			{
				string[] allTypeNames = SilverServices.DataStuctureService.GetAllFolderEntityTypes(SilverServices.Context);
				SilverDispatcher.Send(() =>
				{
					this.AllTypes = allTypeNames;
				});
			});
		}



		#region Search

		void SearchItems(string searchText)
		{
			if (SearchAllTypes)
			{
				typesToSearch = (this.AllTypes ?? new string[] {}).Select(t => new EntityTypeInfo() { EntityTypeName = t }).ToArray();
			}
			else
			{
				typesToSearch = (this.Type ?? new string[] {}).Select(t => new EntityTypeInfo() { EntityTypeName = t }).ToArray();

			}

			// Copied into a local so that a later search reassigning typesToSearch cannot change
			// the types this request sends.
			EntityTypeInfo[] searchTypes = typesToSearch;
			Core.Helpers.SilverInvoker.SafeExecuteAsync(() =>
			{
				// Empty text sends no request, and any suggestions already shown are left as they
				// are.
				if (!string.IsNullOrEmpty(searchText))
				{
					PlatformEntityData[] data = SilverServices.FolderService.SearchPlatformEntity(SilverServices.Context, searchText, searchTypes, true, this.ShowDescription);
					ObservableCollection<SuggestionEntity> results = new ObservableCollection<SuggestionEntity>();
					for (int i = 0; i < data.Length; i++)
					{
						results.Add(new SuggestionEntity(data[i]));

						// The list is capped at ten; with 25 matches, only the first ten in server
						// order are kept.
						if (results.Count == 10)
						{
							break;
						}
					}
					// With no matches the box is hidden rather than shown empty.
					if (results.Count == 0)
					{
						SilverDispatcher.Send(() =>
						{
							// Stale replies are dropped: if "ab" was typed and then "abc", the
							// reply for "ab" no longer matches the box text and does nothing.
							if (searchText == txtTextToSearch.Text)
								HideSuggestionBox();
						});
					}
					else
					{
						SilverDispatcher.Send(() =>
						{
							// Only a reply that still matches the box text replaces entityitems
							// and refreshes the list.
							if (searchText == txtTextToSearch.Text)
							{
								entityitems = results;
								ShowItems();
							}
						});

					}
				}

			});

		}
		private void ShowItems()
		{
			// The suggestion box is created on the first results and reused afterwards until
			// CloseSuggestionBox detaches it.
			NorbeTix.UI.Controls.SilverSuggestionBox suggestionBox = txtTextToSearch.GetValue(SilverSuggestionBox.AttachedSuggestionBoxProperty) as SilverSuggestionBox;
			if (suggestionBox == null)
			{
				suggestionBox = new SilverSuggestionBox();
				// Each suggestion's context-menu request is routed to
				// ShowContextMenuActionHandler.
				suggestionBox.ShowContextMenuAction = new System.Action<GlobalPoint, SuggestionEntity>(ShowContextMenuActionHandler);
				suggestionBox.IgnoreTextBoxEvents = true;
				// The server's matches (by description too) are shown as they come.
				suggestionBox.FilterSuggestions = false;
				txtTextToSearch.SetValue(SilverSuggestionBox.AttachedSuggestionBoxProperty, suggestionBox);
			}

			suggestionBox.DataItems = entityitems;
			suggestionBox.ShowSuggestions();
		}
		private void ShowContextMenuActionHandler(GlobalPoint stickTo, SuggestionEntity entity)
		{
			// When called on the UI thread, the handler restarts itself on another thread so that
			// LoadActionHeaders runs away from the UI, then returns to the UI thread with Send to
			// build the menu.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(ShowContextMenuActionHandler, stickTo, entity);
				return;
			}


			ActionHeader[] actions = ActionHelper.LoadActionHeaders(entity.EntityId, entity.EntityTypeName, false, null, false, null);

			SilverDispatcher.Send(() =>
			{
				// The menu items are built from the loaded action headers for this entity and its
				// folder.
				ContextMenuItem[] menuItems = ContextMenuItemsBuilder.BuildActions(actions, entity.EntityTypeName, entity.EntityId, entity.FolderId, true);

				ContextMenuView ctxMenu = new ContextMenuView(menuItems);
				ctxMenu.StickTo = stickTo;
				ctxMenu.HasTopConnector = true;
				ctxMenu.HorizontalAlignment = HorizontalAlignment.Center;
				ctxMenu.VerticalAlignment = VerticalAlignment.Top;
				ctxMenu.AutoCloseMenu = true;
				ctxMenu.AutoHideMenu = true;
				// Handlers are attached before Show so that every leaf item already closes the
				// suggestion box when clicked.
				AddClickHandler(menuItems);

				ctxMenu.Show();
			});
		}

		/// <summary>
		/// Recursive: items with children are descended into, and only leaf items get the click
		/// handler.
		/// </summary>
		void AddClickHandler(IEnumerable<ContextMenuItem> items)
		{
			foreach (ContextMenuItem item in items)
			{
				if (item.Items.Count > 0)
				{
					AddClickHandler(item.Items);
				}
				else
				{
					item.Click += (clickedItem) => CloseSuggestionBox();
				}
			}
		}

		void HideSuggestionBox()
		{
			SilverSuggestionBox suggestionBox = txtTextToSearch.GetValue(SilverSuggestionBox.AttachedSuggestionBoxProperty) as SilverSuggestionBox;
			if (suggestionBox != null)
			{
				suggestionBox.HideSuggestions();
			}
		}

		void CloseSuggestionBox()
		{
			HideSuggestionBox();
			// Clearing the attached property makes the next ShowItems create a new box and wire
			// its context-menu action again.
			txtTextToSearch.SetValue(SilverSuggestionBox.AttachedSuggestionBoxProperty, null);
		}

		#endregion




	}
}
