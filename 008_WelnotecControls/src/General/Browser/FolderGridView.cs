/*
 * Shows the contents of one folder in a report grid, with an optional rich-text header and a
 * folder action menu above it. Rows come from FolderGridHelper in one of two ways: fetched by
 * FolderId (InitializeAsync, Refresh) or built from arrays passed to Load. They are held in
 * gridDataSource, which the grid is initialized with. Threads are split through SilverDispatcher:
 * service lookups run off the UI thread, and grid and header changes are sent back to it. FolderId
 * should be set before anything that fetches rows or header data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Workers;
using Welnotec.Controls.ReportDesigner;
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;

namespace Welnotec.Controls.General.Browser
{
	public partial class FolderGridView : ContentControl
	{
		/// <summary>
		/// Backs ShowHidden; it starts false, so SetupDataGrid applies the hidden-row filter on the
		/// first load.
		/// </summary>
		private bool showHidden;

		/// <summary>
		/// Load methods replace this collection, while the Refresh overloads edit it in place, so
		/// the grid receives individual inserts, replacements and removals.
		/// </summary>
		private ObservableCollection<ReportRow> gridDataSource;

		/// <summary>
		/// Registered with a default of true.
		/// </summary>
		public static readonly DependencyProperty AllowToggleHiddenProperty = DependencyProperty.Register("AllowToggleHidden", typeof(bool), typeof(FolderGridView), new PropertyMetadata(true));

		public string FolderId { get; set; }

		/// <summary>
		/// The setter touches the grid at once, adding FilterHiddenRows when false and removing it
		/// when true, so it must run on the UI thread.
		/// </summary>
		public bool ShowHidden
		{
			get
			{
				return showHidden;
			}
			set
			{
				showHidden = value;
				if (!showHidden)
				{
					grid.SetFilter(FilterHiddenRows);
				}
				else
				{
					grid.RemoveFilter(FilterHiddenRows);
				}
			}
		}

		public bool AllowToggleHidden
		{
			get
			{
				return (bool)GetValue(AllowToggleHiddenProperty);
			}
			set
			{
				SetValue(AllowToggleHiddenProperty, value);
			}
		}

		public FolderGridView()
		{
			// Set before InitializeComponent so bindings in the markup resolve against this
			// control from the start.
			base.DataContext = this;
			InitializeComponent();
			gridDataSource = new ObservableCollection<ReportRow>();
			grid.ColumnsFillEntireWidth = true;
			// PreviewHeight is set only once the grid has loaded, not in the constructor.
			grid.Loaded += delegate
			{
				grid.PreviewHeight = 150.0;
			};
		}

		/// <summary>
		/// Returns without waiting for the data when called on the UI thread, because LoadData
		/// hands itself off to a background thread; worker may be null.
		/// </summary>
		public void InitializeAsync(IBackgroundWorker worker)
		{
			if (worker != null)
			{
				worker.ShowMessage("Loading browser data");
			}

			ClearBrowser();
			LoadData();
		}

		/// <summary>
		/// Builds rows from the given array without asking the folder service for rows; the header
		/// is still looked up by FolderId.
		/// </summary>
		public void Load(EntityHeaderData[] entities)
		{
			ClearBrowser();
			gridDataSource = new ObservableCollection<ReportRow>(FolderGridHelper.BuildRowsForEntities(entities));
			SetupDataGrid();
			RefreshHeader();
		}

		public void Load(FolderForTree[] folders)
		{
			ClearBrowser();
			gridDataSource = new ObservableCollection<ReportRow>(FolderGridHelper.BuildRowsForFolders(folders));
			SetupDataGrid();
			RefreshHeader();
		}

		private void LoadData()
		{
			// On the UI thread the method restarts itself on a background thread, so the blocking
			// folder-service call does not stall the UI.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(LoadData);
				return;
			}

			// Replaces the collection instance rather than filling the old one, so SetupDataGrid
			// must hand the new instance to the grid.
			gridDataSource = new ObservableCollection<ReportRow>(FolderGridHelper.GetRows(FolderId));
			SetupDataGrid();
			RefreshHeader();
		}

		private void SetupDataGrid()
		{
			// LoadData calls this from a background thread; Send re-enters it on the UI thread,
			// where the grid can be touched.
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(SetupDataGrid);
			}
			else
			{
				grid.InitializeGrid(FolderGridHelper.Columns, gridDataSource, FolderId);
				// While hidden rows are not shown, the filter is set again after each grid
				// initialization.
				if (!showHidden)
				{
					grid.SetFilter(FilterHiddenRows);
				}
			}
		}

		public void Refresh()
		{
			// Snapshots the current rows before fetching, so the diff runs against what the grid
			// holds. The fetch runs on the calling thread, and only the collection edits are sent
			// to the UI thread.
			IEnumerable<ReportRow> oldItems = gridDataSource.ToArray();
			IEnumerable<ReportRow> newItems = FolderGridHelper.GetRows(FolderId);
			SilverDispatcher.Send(RefreshGridDataSource, oldItems, newItems);
			RefreshHeader();
		}

		public void Refresh(string[] entityIds)
		{
			// GetRowsByIds excludes hidden entities here, so an id that is now hidden yields no
			// row and its existing grid row is left unchanged.
			IEnumerable<ReportRow> items = FolderGridHelper.GetRowsByIds(entityIds);
			SilverDispatcher.Send(RefreshGridDataSource, items);
			RefreshHeader();
		}

		public void RefreshHeader()
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(RefreshHeader);
				return;
			}

			// The lookup runs off the UI thread; the FolderViewData overload then updates the
			// controls on the UI thread.
			FolderViewData folderViewData = LocalServicesHelper.CachingService.GetFolderViewData(FolderId);
			SilverDispatcher.Send(RefreshHeader, folderViewData);
		}

		public void RefreshFilters()
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(RefreshFilters);
			}
			else
			{
				// Reads the check box on the UI thread and routes the value through ShowHidden,
				// which sets or removes the grid filter.
				ShowHidden = (bool)checkHidden.IsChecked;
			}
		}

		private void RefreshHeader(FolderViewData folderViewData)
		{
			// The header starts collapsed and stays collapsed when there is no view data or no
			// HeaderDisplay.
			headerContent.Visibility = Visibility.Collapsed;
			if (folderViewData == null || string.IsNullOrEmpty(folderViewData.HeaderDisplay))
			{
				return;
			}

			headerContent.Visibility = Visibility.Visible;
			RichAreaUtils.SetHtml(rich, folderViewData.HeaderDisplay ?? "");
			// When the HTML produced no blocks, a fallback shows the folder name and description
			// as bold-labelled paragraphs.
			if (rich.Document.Blocks.Count == 0)
			{
				string sourceText = $"<html><body><p><span style=\"font-weight:bold\">Name:</span><span> {folderViewData.FolderName}</span></p><p><span style=\"font-weight:bold\">Description:</span><span> {folderViewData.FolderDescription}</span></p></body></html>";
				RichAreaUtils.SetHtml(rich, sourceText);
			}

			folderActions.Visibility = Visibility.Collapsed;
			folderActions.Children.Clear();
			folderActions.ApplyTemplate();
			string parentFolderId = null;
			// Only the first parent is used. A null first entry gives an empty id, and no parents
			// at all leaves null.
			if (folderViewData.Parents.Length > 0)
			{
				parentFolderId = ((folderViewData.Parents[0] != null) ? folderViewData.Parents[0].FolderId : string.Empty);
			}

			ContextMenuItem[] menuItems = ContextMenuItemsBuilder.BuildActions(folderViewData.FolderActions, typeof(Folder).FullName, FolderId, parentFolderId, true, false, false);
			// The action panel is made visible only when at least one menu item was built.
			if (menuItems != null && menuItems.Length != 0)
			{
				ContextMenuView contextMenuView = new ContextMenuView(menuItems);
				contextMenuView.HorizontalAlignment = HorizontalAlignment.Right;
				contextMenuView.VerticalAlignment = VerticalAlignment.Top;
				contextMenuView.HasTitle = false;
				contextMenuView.MenuCorners = Corners.All;
				contextMenuView.Highlighted = true;
				contextMenuView.Margin = new Thickness(1.0);
				contextMenuView.HasIcons = false;
				contextMenuView.AutoCloseMenu = true;
				folderActions.Children.Add(contextMenuView);
				contextMenuView.Show();
				folderActions.Visibility = Visibility.Visible;
			}
		}

		private void OnCheckHiddenChanged(object sender, RoutedEventArgs e)
		{
			RefreshFilters();
		}

		/// <summary>
		/// Grid filter predicate, where true keeps the item. It reads a public Hidden property by
		/// reflection; items without one, or whose value is not a bool, are kept, so only Hidden ==
		/// true removes an item.
		/// </summary>
		private bool FilterHiddenRows(object obj)
		{
			PropertyInfo property = obj.GetType().GetProperty("Hidden");
			if (property != null && property.GetValue(obj, null) is bool)
			{
				return !(bool)property.GetValue(obj, null);
			}

			return true;
		}

		public void ClearBrowser()
		{
			// Send runs the reset on the UI thread; the old collection is emptied before the
			// grid's data source is cleared.
			SilverDispatcher.Send(delegate
			{
				gridDataSource.Clear();
				grid.DataSource = null;
				headerContent.Visibility = Visibility.Collapsed;
			});
		}

		private void RefreshGridDataSource(IEnumerable<ReportRow> oldItems, IEnumerable<ReportRow> newItems)
		{
			// Rows are matched by ReportRowsAreSame, which compares the first DataPair (the Id),
			// and a matched pair counts as a change when ReportRowIsChanged returns true.
			Difference<ReportRow>[] differences = ArrayUtilities.GetDifferences(oldItems, newItems, (ReportRow a, ReportRow b) => ReportRowsAreSame(a, b), (ReportRow a, ReportRow b) => ReportRowIsChanged(a, b)).ToArray();
			// Edits are applied in the order GetDifferences returns them, using its indexes:
			// SecondIndex for adds and changes, FirstIndex for removals.
			foreach (Difference<ReportRow> difference in differences)
			{
				if (difference.Type == DifferenceType.Add)
				{
					gridDataSource.Insert(difference.SecondIndex, difference.Second);
				}

				if (difference.Type == DifferenceType.Change)
				{
					gridDataSource[difference.SecondIndex] = difference.Second;
				}

				if (difference.Type == DifferenceType.Remove)
				{
					gridDataSource.RemoveAt(difference.FirstIndex);
				}
			}
		}

		private void RefreshGridDataSource(IEnumerable<ReportRow> items)
		{
			foreach (ReportRow item in items)
			{
				// Rows are matched by Id. Items with no existing row are ignored, so this overload
				// only replaces rows and never adds any.
				int index = ArrayUtilities.IndexOf(gridDataSource, item, ReportRowsAreSame, out var _);
				if (index > -1)
				{
					gridDataSource[index] = item;
				}
			}
		}

		private static bool ReportRowsAreSame(ReportRow a, ReportRow b)
		{
			if (a == null)
			{
				throw new ArgumentNullException("a");
			}

			if (b == null)
			{
				throw new ArgumentNullException("a");
			}

			if (a.Data.Length != b.Data.Length)
			{
				throw new ArgumentOutOfRangeException("b");
			}

			// Identity is Equals on the first DataPair's value, which both helper builders fill
			// with the entity or folder id; that value must be non-null.
			return a.Data[0].OutputValue.Equals(b.Data[0].OutputValue);
		}

		private static bool ReportRowIsChanged(ReportRow a, ReportRow b)
		{
			if (a == null)
			{
				throw new ArgumentNullException("a");
			}

			if (b == null)
			{
				throw new ArgumentNullException("a");
			}

			if (a.Data.Length != b.Data.Length)
			{
				throw new ArgumentOutOfRangeException("b");
			}

			bool changed = false;
			// Compares the pairs by position. A differing Name, or a value that differs under
			// Equals, marks the row changed and ends the loop; two nulls count as equal. E.g. if
			// only ModifiedDate differs, at index 3, the loop returns true after four checks.
			for (int i = 0; i < a.Data.Length; i++)
			{
				if (a.Data[i].Name != b.Data[i].Name)
				{
					changed = true;
				}
				else if (a.Data[i].OutputValue != null)
				{
					changed = !a.Data[i].OutputValue.Equals(b.Data[i].OutputValue);
				}
				else
				{
					changed = b.Data[i].OutputValue != null;
				}

				if (changed)
				{
					break;
				}
			}

			return changed;
		}
	}
}
