using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NorbeTix.UI;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Themes;
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.SL;

namespace Welnotec.Controls
{
	/// <summary>
	/// The picker body shared by the picker dialogs and the pick-existing controls: a tree built
	/// from the model's RootNavigationNode, a search over the model's data loader, and, when the
	/// server asks for it, a blind pick where the user types the name of the entity. The item
	/// picked last, from whichever of the three, is PickedItem.
	/// </summary>
	public partial class EntityPickerControl : UserControl
	{
		private Log log = new Log(typeof(EntityPickerControl));
		private BaseEntityPickerModel model;
		private EntityPickerItem pickedItem;
		/// <summary>
		/// Counts searches, so the answer of a search that was replaced or cancelled is dropped.
		/// </summary>
		private int searchNumber;

		public EntityPickerControl()
		{
			InitializeComponent();
			this.tree.SelectedNodeChanged += this.OnTreeSelectedNodeChanged;
		}

		/// <summary>
		/// Raised on the UI thread whenever the picked item changes; AddedItems holds the new
		/// EntityPickerItem, or nothing when the pick was cleared.
		/// </summary>
		public event SelectionChangedEventHandler SelectionChanged;

		public event Action SearchStartedAction;
		public event Action SearchCanceledAction;

		public BaseEntityPickerModel Model
		{
			get { return this.model; }
		}

		public EntityPickerItem PickedItem
		{
			get { return this.pickedItem; }
		}

		public void Initialize(BaseEntityPickerModel model)
		{
			if (model == null)
				throw new ArgumentNullException("model");

			this.model = model;
			if (!string.IsNullOrEmpty(model.StyleKey))
				ThemeManager.SetStyleKey(this, model.StyleKey);

			this.searchGrid.Visibility = model.HasSearch ? Visibility.Visible : Visibility.Collapsed;
			this.ShowTree();
			this.tree.RootModelNode = model.RootNavigationNode;

			// Whether the server wants a blind pick is a service call, so it is asked off the UI
			// thread; the tree stays until the answer says otherwise.
			SilverDispatcher.StartSafeThread(() =>
			{
				if (model.IsNeedToPickBlindly())
				{
					string identifier = model.GetBlindPickIdentifierDisplayName();
					SilverDispatcher.SafeSend(() => this.ShowBlindPick(identifier));
				}
			});
		}

		/// <summary>
		/// Drops the loader's cached favourites and rebuilds the tree from a fresh root node. The
		/// picked item is kept.
		/// </summary>
		public void Refresh()
		{
			if (this.model == null)
				return;

			this.model.DataLoader.Refresh();
			this.tree.RootModelNode = this.model.RootNavigationNode;
		}

		public string GetPickedEntityId()
		{
			return this.model == null ? null : this.model.GetEntityIdFromPickerItem(this.pickedItem);
		}

		public string GetPickedEntityName()
		{
			return this.model == null ? null : this.model.GetEntityNameFromPickerItem(this.pickedItem);
		}

		/// <summary>
		/// Records the picked entity in the user's recent picks, which the [Recent] branch of the
		/// tree shows next time. On the UI thread the service call moves to a worker thread.
		/// </summary>
		public void AddPickedEntityToRecent()
		{
			string entityId = GetPickedEntityId();
			if (string.IsNullOrEmpty(entityId))
				return;

			if (SilverDispatcher.IsOnUIThread)
				SilverDispatcher.StartSafeThread(() => AddToRecent(entityId));
			else
				AddToRecent(entityId);
		}

		private void AddToRecent(string entityId)
		{
			try
			{
				SilverServices.RecentPickedEntityService.AddRecentPickedEntity(SilverServices.Context, entityId);
			}
			catch (Exception ex)
			{
				// A failed note in the recent list does not undo the pick.
				log.LogError(this, ex);
			}
		}

		private void SetPickedItem(EntityPickerItem item)
		{
			if (this.pickedItem == item)
				return;

			EntityPickerItem old = this.pickedItem;
			this.pickedItem = item;

			SelectionChangedEventHandler handler = this.SelectionChanged;
			if (handler != null)
				handler(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent,
					old == null ? new object[0] : new object[] { old },
					item == null ? new object[0] : new object[] { item }));
		}

		#region Tree

		private void OnTreeSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
		{
			var pickable = args.NodeModel as IEntityPickerItemModel;
			if (pickable != null)
			{
				this.SetPickedItem(pickable.PickerItem);
				return;
			}

			// A folder is no pick. With a not selectable tree the folder doesn't even stay
			// selected; otherwise selecting it clears the pick.
			if (this.model != null && this.model.NotSelectableTree && args.NodeModel != null)
				this.tree.SelectedNode = null;
			else
				this.SetPickedItem(null);
		}

		private void ShowTree()
		{
			this.tree.Visibility = Visibility.Visible;
			this.lstSearchResults.Visibility = Visibility.Collapsed;
			this.blindPanel.Visibility = Visibility.Collapsed;
			this.btnCancelSearch.Visibility = Visibility.Collapsed;
			this.txtStatus.Text = string.Empty;
		}

		#endregion

		#region Search

		private void OnSearchKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
				this.StartSearch();
		}

		private void OnSearchClick(object sender, RoutedEventArgs e)
		{
			this.StartSearch();
		}

		private void OnCancelSearchClick(object sender, RoutedEventArgs e)
		{
			this.CancelSearch();
		}

		/// <summary>
		/// An empty search text goes back to the tree. Otherwise the loader searches off the UI
		/// thread, and the found entities replace the tree until the search is cleared.
		/// </summary>
		private void StartSearch()
		{
			if (this.model == null)
				return;

			string text = this.txtSearch.Text;
			if (string.IsNullOrWhiteSpace(text))
			{
				this.CancelSearch();
				return;
			}

			int number = ++this.searchNumber;
			this.tree.SelectedNode = null;
			this.SetPickedItem(null);
			this.tree.Visibility = Visibility.Collapsed;
			this.lstSearchResults.ItemsSource = null;
			this.lstSearchResults.Visibility = Visibility.Visible;
			this.btnCancelSearch.Visibility = Visibility.Visible;
			this.txtStatus.Text = "Searching...";

			if (this.SearchStartedAction != null)
				this.SearchStartedAction();

			BaseEntityPickerModel searchModel = this.model;
			SilverDispatcher.StartThread(() =>
			{
				EntityPickerItem[] found = null;
				Exception error = null;
				try
				{
					found = searchModel.DataLoader.SearchEntities(text)
						.Where(e => e != null)
						.OrderBy(e => e.EntityName)
						.Select(e => new EntityPickerItem(e.EntityName, e))
						.ToArray();
				}
				catch (Exception ex)
				{
					error = ex;
				}

				SilverDispatcher.SafeSend(() => this.ShowSearchResults(number, found, error));
			});
		}

		private void ShowSearchResults(int number, EntityPickerItem[] found, Exception error)
		{
			if (number != this.searchNumber)
				return;

			if (error != null)
			{
				log.LogError(this, error);
				this.txtStatus.Text = "Search failed: " + error.Message;
				return;
			}

			this.lstSearchResults.ItemsSource = found;
			this.txtStatus.Text = found.Length == 0 ? "Nothing found." : string.Format("{0} found.", found.Length);
		}

		private void CancelSearch()
		{
			this.searchNumber++;
			bool wasSearching = this.lstSearchResults.Visibility == Visibility.Visible;

			this.txtSearch.Text = string.Empty;
			this.lstSearchResults.ItemsSource = null;
			this.ShowTree();

			if (wasSearching)
			{
				this.SetPickedItem(null);
				if (this.SearchCanceledAction != null)
					this.SearchCanceledAction();
			}
		}

		private void OnSearchResultSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.SetPickedItem(this.lstSearchResults.SelectedItem as EntityPickerItem);
		}

		#endregion

		#region Blind pick

		private void ShowBlindPick(string identifierName)
		{
			this.tree.Visibility = Visibility.Collapsed;
			this.lstSearchResults.Visibility = Visibility.Collapsed;
			this.searchGrid.Visibility = Visibility.Collapsed;
			this.blindPanel.Visibility = Visibility.Visible;
			this.txtBlindLabel.Text = string.Format("Enter the {0}:", identifierName);
		}

		private void OnBlindKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
				this.FindBlindly();
		}

		private void OnBlindFindClick(object sender, RoutedEventArgs e)
		{
			this.FindBlindly();
		}

		/// <summary>
		/// The server resolves the typed name within the picker's types and filters; only an exact
		/// answer becomes the pick.
		/// </summary>
		private void FindBlindly()
		{
			string name = this.txtBlind.Text;
			this.SetPickedItem(null);
			if (string.IsNullOrWhiteSpace(name))
				return;

			this.txtStatus.Text = "Searching...";
			BaseEntityPickerModel blindModel = this.model;
			SilverDispatcher.StartThread(() =>
			{
				EntityHeaderData header = null;
				Exception error = null;
				try
				{
					header = blindModel.DataLoader.FetchEntityHeaderBlindly(name.Trim());
				}
				catch (Exception ex)
				{
					error = ex;
				}

				SilverDispatcher.SafeSend(() =>
				{
					if (error != null)
					{
						log.LogError(this, error);
						this.txtStatus.Text = "Search failed: " + error.Message;
					}
					else if (header == null)
					{
						this.txtStatus.Text = "Nothing found.";
					}
					else
					{
						this.txtStatus.Text = header.EntityName;
						this.SetPickedItem(new EntityPickerItem(header.EntityName, header));
					}
				});
			});
		}

		#endregion
	}
}
