/*
 * Shows a list of labelled links and routes add, edit, delete and move requests to handler
 * properties that the host assigns. SetItems wraps plain strings into LinkArrayItem rows that keep
 * their array position and optional entity data. SetLinkItems binds those rows, optionally sorted
 * by label. Row buttons select their row before calling the host handler, so the host finds the
 * target through the selection getters. The actions button builds a context menu from the
 * Initialize flags plus entity actions loaded in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using Welnotec.Controls.Helpers;

namespace Welnotec.Controls
{
    /// <summary>
    /// ArrayIndex keeps the row's position in the array given to SetItems, so it still names the
    /// right element after sorting by Label.
    /// </summary>
    public class LinkArrayItem
    {
        public LinkArrayItem(string label, int arrayIndex)
        {
            this.ArrayIndex = arrayIndex;
            this.Label = label;
        }

	    public int ArrayIndex { get; set; }
	    public string Label { get; set; }
		public bool IsEditable { get; set; }
		public bool IsDeletable { get; set; }

		public string EntityId { get; set; }
		public string EntityClassName { get; set; }
		public string FolderId { get; set; }

		public DelegateCommand EditCommand { get; set; }
		public DelegateCommand RemoveCommand { get; set; }
		public DelegateCommand ActionsCommand { get; set; }
		public DelegateCommand MoveUpCommand { get; set; }
		public DelegateCommand MoveDownCommand { get; set; }

	}

	public partial class LinkArrayControl : UserControl
	{
		/// <summary>
		/// These flags are set by Initialize and decide which menu entries appear; SetItems also
		/// copies canEdit and canDelete onto each row.
		/// </summary>
		private bool canEdit;
		private bool canAdd;
		private bool canDelete;
		private bool canMove;
		public LinkArrayControl()
		{
			InitializeComponent();
		}
		public void Initialize(bool canEdit)
		{
			Initialize(canEdit, true, true, true);
		}
		public void Initialize(bool canEdit, bool canAdd, bool canDelete, bool canMove)
		{
			this.canEdit = canEdit;
			this.canAdd = canAdd;
			this.canDelete = canDelete;
			this.canMove = canMove;

			if(!canAdd)
				this.addButton.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Row buttons, menu entries and the add button call these directly, so each must be
		/// assigned before its action is used.
		/// </summary>
		public RoutedEventHandler OnAddClick { get; set; }
		public RoutedEventHandler OnEditClick { get; set; }
		public RoutedEventHandler OnDeleteClick { get; set; }

		public RoutedEventHandler OnMoveUpClick { get; set; }
		public RoutedEventHandler OnMoveDownClick { get; set; }

		private void CheckForNoItems()
		{
			this.lbNoItems.Visibility = this.list.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
		}

		public void SetLinkItems(LinkArrayItem[] items, ArraySortOrder sorting = ArraySortOrder.None)
		{
			// Selection is restored by position, not by item. With 5 rows and index 3 selected, a
			// new 3-row list gives 3 > 3 false and clears the selection to -1; with no selection,
			// -1 stays -1.
			int saveIndex = this.list.SelectedIndex;
			switch(sorting)
			{
				case ArraySortOrder.None:
					this.list.ItemsSource = items;
					break;
				case ArraySortOrder.SortAscending:
					this.list.ItemsSource = items.OrderBy(l => l.Label).ToArray();
					break;
				case ArraySortOrder.SortDescending:
					this.list.ItemsSource = items.OrderByDescending(l => l.Label).ToArray();
					break;
				default:
					throw new Exception("Unknown sort order: " + sorting);
			}

			// After a sorted load, move entries stop appearing in the actions menu; Initialize is
			// the only shown code that sets canMove again.
			if(sorting != ArraySortOrder.None)
				canMove = false;

			this.list.SelectedIndex = this.list.Items.Count > saveIndex ? saveIndex : -1;
			CheckForNoItems();
		}

		public void SetItems(string[] items, string typeName = null, string[] ids = null, ArraySortOrder sorting = ArraySortOrder.None)
		{
			List<LinkArrayItem> itemsList = new List<LinkArrayItem>();
			int arrayIdx = 0;
			foreach(string item in items)
			{
				LinkArrayItem currentItem = new LinkArrayItem(item, arrayIdx);
				// ids may be shorter than items. With 3 items and 2 ids the third row gets no
				// EntityId, so HandleActions loads no server actions for it.
				if(ids != null && ids.Length > arrayIdx)
				{
					currentItem.EntityId = ids[arrayIdx];
					currentItem.EntityClassName = typeName;
					currentItem.FolderId = this.CurrentFolderId;
				}
				// The command parameter becomes the sender, and the row is selected only if it is
				// a FrameworkElement whose DataContext is a LinkArrayItem; move commands are not
				// set here.
				currentItem.ActionsCommand = new DelegateCommand((object param) => this.OnLinkActionsClick(param, new RoutedEventArgs()));
				currentItem.RemoveCommand = new DelegateCommand((object param) => this.OnLinkDeleteClick(param, new RoutedEventArgs()));
				currentItem.EditCommand = new DelegateCommand((object param) => this.OnLinkEditClick(param, new RoutedEventArgs()));
				currentItem.IsEditable = this.canEdit;
				currentItem.IsDeletable = this.canDelete;

				itemsList.Add(currentItem);
				arrayIdx++;
			}

			this.SetLinkItems(itemsList.ToArray(), sorting);
		}

		/// <summary>
		/// Edit is forwarded only after the clicked row became the selected item.
		/// </summary>
		private void OnLinkEditClick(object sender, RoutedEventArgs routedEventArgs)
		{
			if(this.SelectItemBySenderContext(sender))
				this.OnEditClick(sender, routedEventArgs);
		}

		private void OnLinkDeleteClick(object sender, RoutedEventArgs routedEventArgs)
		{
			if(this.SelectItemBySenderContext(sender))
				this.OnDeleteClick(sender, routedEventArgs);
		}

		private void OnLinkActionsClick(object sender, RoutedEventArgs e)
		{
			HyperlinkButton b = sender as HyperlinkButton;
			if(b != null && this.list != null)
			{
				LinkArrayItem item = b.DataContext as LinkArrayItem;
				if(item != null)
				{
					this.list.SelectedItem = item;
					GlobalPoint stickTo = new GlobalPoint(b, new Point(b.RenderSize.Width, b.RenderSize.Height / 2));
					HandleActions(stickTo, item.EntityId, item.EntityClassName, item.FolderId);
				}
			}
		}

		private void HandleActions(GlobalPoint stickTo, string entityId, string entityClassName, string folderId)
		{

			List<ContextMenuItem> menuItems = new List<ContextMenuItem>();
			// Local entries are built first on the calling thread. With 3 rows and index 2
			// selected, only Move Up is offered.
			if(this.canEdit)
				menuItems.Add(new ContextMenuItem("Edit", string.Empty, this.ContextMenuItemEditAction, false));
			if(this.canDelete)
				menuItems.Add(new ContextMenuItem("Remove", string.Empty, this.ContextMenuItemRemoveAction, false));
			if(this.canMove)
			{
				if(this.list.SelectedIndex > 0)
					menuItems.Add(new ContextMenuItem("Move Up", string.Empty, this.ContextMenuItemMoveUpAction, false));
				if(this.list.SelectedIndex < this.GetItemsCount() - 1)
					menuItems.Add(new ContextMenuItem("Move Down", string.Empty, this.ContextMenuItemMoveDownAction, false));
			}
			ActionHeader[] actions = null;

			// Action headers are loaded off the UI thread, and only when both entity id and class
			// name are present. Menu assembly and display are then sent back to the UI thread.
			SilverDispatcher.StartSafeThread(() =>
				{
					if(!string.IsNullOrEmpty(entityId) && !string.IsNullOrEmpty(entityClassName))
					{
						actions = ActionHelper.LoadActionHeaders(entityId, entityClassName, false, null, false, null);
					}
					SilverDispatcher.Send(() =>
						{
							if(!ArrayUtilities.IsEmpty(actions))
							{
								if(menuItems.Count > 0)
									menuItems.Add(ContextMenuItem.SeparatorItem);
								menuItems.AddRange(ContextMenuItemsBuilder.BuildActions(actions, entityClassName,
								                                                        entityId, folderId, false, true, false));
							}
							// No menu is shown when neither the permission flags nor the loaded
							// actions give an entry.
							if(menuItems.Count > 0)
							{
								ContextMenuView view = new ContextMenuView(menuItems)
								{
									StickTo = stickTo,
									HasLeftConnector = true,
									HorizontalAlignment = HorizontalAlignment.Left,
									VerticalAlignment = VerticalAlignment.Top,
									AutoCloseMenu = true,
									AutoHideMenu = true
								};
								view.Show();
							}
						});
				});
		}

		/// <summary>
		/// Menu entries pass the ContextMenuItem as sender and act on the row selected in
		/// OnLinkActionsClick.
		/// </summary>
		private void ContextMenuItemEditAction(ContextMenuItem item)
		{
			this.OnEditClick(item, new RoutedEventArgs());
		}

		private void ContextMenuItemRemoveAction(ContextMenuItem item)
		{
			this.OnDeleteClick(item, new RoutedEventArgs());
		}

		private void ContextMenuItemMoveUpAction(ContextMenuItem item)
		{
			this.OnMoveUpClick(item, new RoutedEventArgs());
		}

		private void ContextMenuItemMoveDownAction(ContextMenuItem item)
		{
			this.OnMoveDownClick(item, new RoutedEventArgs());
		}


		private string CurrentFolderId
		{
			get
			{
				return LocalServicesHelper.NavigationService.CurrentFolderId;
			}
		}

		/// <summary>
		/// Returns true only when the sender's DataContext is a LinkArrayItem, after selecting it;
		/// this guards the edit and delete forwarding.
		/// </summary>
		public bool SelectItemBySenderContext(object sender)
		{
			if(this.list == null)
				return false;
			FrameworkElement element = sender as FrameworkElement;
			if(element != null)
			{
				LinkArrayItem item = element.DataContext as LinkArrayItem;
				if(item != null)
				{
					this.list.SelectedItem = item;
					return true;
				}
			}
			return false;
		}
		private void addButton_Click(object sender, RoutedEventArgs e)
		{
			this.OnAddClick(sender, e);
		}

		public string GetSelectedItemLabel()
		{
			// Returns null when nothing is selected and throws when the selection is some other
			// type.
			if(this.list.SelectedItem == null)
				return null;

			LinkArrayItem item = this.list.SelectedItem as LinkArrayItem;
			if(item == null)
				throw new Exception("Selected Item is not LinkArrayItem");
			return item.Label;
		}
		public int GetSelectedItemArrayIndex()
		{
			// Gives the position in the array passed to SetItems, not the displayed index, or -1
			// when nothing is selected.
			if(this.list.SelectedItem == null)
				return -1;

			LinkArrayItem item = this.list.SelectedItem as LinkArrayItem;
			if(item == null)
				throw new Exception("Selected Item is not LinkArrayItem");
			return item.ArrayIndex;
		}

		public void SelectItemByArrayIndex(int index)
		{
			// Selects the first row with a matching ArrayIndex; when none matches, the selection
			// is left unchanged.
			foreach(var item in this.list.ItemsSource)
			{
				LinkArrayItem a = (LinkArrayItem)item;
				if(a.ArrayIndex == index)
				{
					this.list.SelectedItem = item;
					break;
				}
			}
		}

		public int GetItemsCount()
		{
			return this.list.Items.Count;
		}

		public Button GetAddButton()
		{
			return this.addButton;
		}
	}
}
