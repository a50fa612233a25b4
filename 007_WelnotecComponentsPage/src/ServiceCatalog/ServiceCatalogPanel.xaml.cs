/*
 * Shows one service catalog item as a card. On load it takes the item from Tag as its data context
 * and chooses which icon element to show, and on which side. Clicking the card or its icon looks
 * up the item's actions and runs the first one that matches the default rule. Hovering highlights
 * the card and shows its action buttons: these are grouped by category, cached by catalog id once
 * a fetch completes, and put Manage last. A group with several actions opens a context menu, and
 * the isMouseOver and areActionsShown flags keep the highlight in place until that menu closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Image;
using DecisionsFramework.ServiceLayer.Services.ServiceCatalog;

using DecisionsFramework.SL;

using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using Welnotec.Controls.Helpers;
using Welnotec.Core.Helpers;

using System.Windows.Media;

namespace Welnotec.Components.Page.ServiceCatalog
{
	public partial class ServiceCatalogPanel : UserControl
	{
		/// <summary>
		/// Set on mouse enter and cleared on mouse leave. The menu-hidden handler and the fetch
		/// callback read it, so they only show or hide the action row to match where the pointer is
		/// now.
		/// </summary>
		private bool isMouseOver;
		/// <summary>
		/// Catalog ids whose actions are already bound to the action row. An id is added only after
		/// binding on the UI thread, so a second hover before that starts another fetch.
		/// </summary>
		private List<string> actionsFetchedList = new List<string>();
		/// <summary>
		/// True while an action menu is open. Mouse leave then keeps the highlight and the action
		/// row, and OnMenuHidden clears them later.
		/// </summary>
		private bool areActionsShown;

		public ElementRegistration[] Reports { get; set; }

		/// <summary>
		/// When true, the icon goes in grid column 2 with an extra margin and the action panel
		/// aligns left. Otherwise the icon goes in column 0 and the actions align right.
		/// </summary>
		public bool ShowIconOnRight { get; set; }

		public ServiceCatalogPanel()
		{
			InitializeComponent();
		}

		public void ServiceCatalogPanel_Loaded(object sender, RoutedEventArgs e)
		{
			// A Tag that is not a ServiceCatalogItem leaves DataContext null, and no icon is made
			// visible.
			var item = Tag as ServiceCatalogItem;
			DataContext = item;

			if (item != null && item.ImageInfo != null)
			{
				// Embedded, file and URL images always use the bindable image. A REF image uses it
				// only when it carries raw data. Every other type, including a REF without data,
				// falls back to the plain image element.
				switch (item.ImageInfo.ImageType)
				{
					case ImageInfoType.EmbeddedImage:
					case ImageInfoType.FileImage:
					case ImageInfoType.Url:
					case ImageInfoType.REF when item.ImageInfo.RawData != null:
						ShowIcon(bindable_image);
						break;
						
					default:
						ShowIcon(image);
						break;
				}
			}
		}

		private void ShowIcon(FrameworkElement element)
		{
			element.SetValue(Grid.ColumnProperty, ShowIconOnRight ? 2 : 0);

			// Only right-side placement changes the margin; on the left the element keeps the
			// margin it already has.
			if (ShowIconOnRight)
				element.Margin = new Thickness(0, 15, 15, 20);

			element.Visibility = Visibility.Visible;
		}

		private void RunDefaultAction(ServiceCatalogItem item)
		{
			if (item == null)
				return;

			SilverInvoker.SafeExecuteAsync(
				() =>
				{
					ActionHeader[] headers = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(
						SilverServices.Context,
						new EntityActionType[1],
						typeof(ServiceCatalogItem).FullName,
						item.ServiceCatalogId);

					// The first header, in the order returned, whose name is exactly Open URL,
					// contains Navigate To [, or matches the formatted entity name becomes the
					// default. For example, headers Edit, Navigate To [Home], Open URL pick
					// Navigate To [Home].
					ActionHeader defaultAction =
						headers.FirstOrDefault(
							actionItem =>
							actionItem.Name == "Open URL" ||
							actionItem.Name.Contains("Navigate To [") ||
							actionItem.Name == string.Format(item.EntityName));

					// If no header matches, the click does nothing.
					if (defaultAction == null)
						return; 

					SilverInvoker.SafeExecuteUI(
						() =>
						NorbeTix.UI.Actions.ActionHelper.ExecuteCommand(
							defaultAction,
							SilverServices.Context,
							typeof(ServiceCatalogItem).FullName,
							item.ServiceCatalogId,
							item.ServiceCatalogId)
					);
				}
			);
		}

		private void OnMainContentMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The item is read from the grid's own DataContext rather than from the panel's.
			var grid = sender as Grid;
			if (grid == null)
				return;

			var item = grid.DataContext as ServiceCatalogItem;

			if (item != null)
			{
				RunDefaultAction(item);
			}
		}

		private void HyperlinkButtonReport_Click(object sender, RoutedEventArgs e)
		{
			var button = sender as HyperlinkButton;

			if (button != null)
			{
				var refItem = button.DataContext as ElementRegistration;

				if (refItem != null)
				{
					// Opens a preview of the report bound to the button, passing no input data.
					LocalServicesHelper.DesignerService.ShowReportPreview(refItem.EntityFolderID, refItem.ComponentRegistrationId, new DataPair[0]);
				}
			}
		}

		private void hyperlinkAction_Click(object sender, RoutedEventArgs e)
		{
			var button = sender as HyperlinkButton;

			if (button != null)
			{
				if (button.Tag != null)
				{
					// The tag holds catalog id, folder id, one group's actions and a flag, as
					// built by FetchAndDisplayActions.
					var tuple = button.Tag as Tuple<string, string, ActionHeader[], bool>;

					if (tuple != null && tuple.Item3 != null && tuple.Item3.Length > 0)
					{
						// A group of exactly one uncategorised action runs directly. A larger
						// group, or a single categorised action, opens a menu instead.
						if (tuple.Item3.Length == 1 && string.IsNullOrEmpty(tuple.Item3[0].Category))
						{
							NorbeTix.UI.Actions.ActionHelper.ExecuteCommand(tuple.Item3[0], SilverServices.Context, typeof(ServiceCatalogItem).FullName, tuple.Item1, tuple.Item2);
						}
						else
						{
							// Clears each header's category before building the menu, so the menu
							// lists the actions directly. The categories are put back afterwards.
							List<ActionHeader> actions = new List<ActionHeader>();
							// Categories are saved by position so they can be restored by index
							// once the menu items are built. The headers are the same objects held
							// in the button's tag, so leaving them cleared would change later
							// clicks.
							string[] categories = tuple.Item3.Select(h => h.Category).ToArray();

							foreach (ActionHeader i in tuple.Item3)
							{
								i.Category = null;
								actions.Add(i);
							}

							var actionItems = ContextMenuItemsBuilder.BuildActions(actions, typeof(ServiceCatalogItem).Name, tuple.Item1, tuple.Item2);
							for (int c = 0; c < categories.Length; c++)
								tuple.Item3[c].Category = categories[c];
							GlobalRectangle rect = new GlobalRectangle(button);
							var point = new GlobalRelativePoint(rect, double.NaN, double.NaN, double.NaN, double.NaN);

							var menu = new ContextMenuView(actionItems);
							menu.HorizontalAlignment = HorizontalAlignment.Right;
							menu.VerticalAlignment = VerticalAlignment.Top;
							menu.HasTitle = false;
							menu.MenuCorners = Corners.All;
							menu.Highlighted = true;
							menu.Margin = new Thickness(1);
							menu.HasIcons = false;
							menu.AutoCloseMenu = true;
							menu.AutoHideMenu = true;
							// Clicking a menu item closes the enclosing action layer. Hiding the
							// menu resets areActionsShown and may remove the highlight.
							menu.MenuItemClicked += menu_MenuItemClicked;
							menu.MenuHidden += OnMenuHidden;
							menu.StickTo = point;
							menu.Show();

							// Set once the menu is shown, so a mouse leave while it is open keeps
							// the card highlighted and the actions visible.
							areActionsShown = true;
						}
					}
				}
			}
		}

		private void OnMenuHidden(ContextMenuView menu, ContextMenuHiddenEventArgs args)
		{
			areActionsShown = false;

			// If the pointer left while the menu was open, the leave handler skipped its reset, so
			// the reset is done here.
			if (!isMouseOver)
			{
				borderServiceCatalogItem.Background = new SolidColorBrush(Colors.Transparent);
				itemsControlActions.Visibility = Visibility.Collapsed;
			}
		}

		private void menu_MenuItemClicked(ContextMenuView menu, ContextMenuItem item)
		{
			//after clicking on action item destroy it's container i.e. layer
			CloseLayer();
		}

		private void CloseLayer()
		{
			// Walks up from this panel and closes the first ServiceCatalogActionLayer in the
			// result. Nothing happens when the panel is not inside one.
			var closestLayering = ControlTreeHelper.FindUpInTree(this, typeof (ServiceCatalogActionLayer));

			if (closestLayering != null && closestLayering.Any())
			{
				var closestLayer = closestLayering.OfType<ServiceCatalogActionLayer>().FirstOrDefault();

				if (closestLayer != null)
				{
					closestLayer.Close();
				}
			}
		}

		private void itemsControlReports_Loaded(object sender, RoutedEventArgs e)
		{
			var itemsControl = sender as ItemsControl;

			if (itemsControl != null)
			{
				// The folder id comes from the control's Tag. An empty or missing id hides the
				// report list without a server call.
				var reportFolderId = itemsControl.Tag as String;

				if (!String.IsNullOrEmpty(reportFolderId))
				{
					SilverDispatcher.StartThread(
						() =>
						{
							// The folder is queried for reports on a separate thread, and the
							// result is applied through SilverDispatcher.Send.
							ElementRegistration[] reports = SilverServices.ConfigSerivce.FindConfigurationsInFolder(SilverServices.Context, reportFolderId, new[]{ ElementType.Report });

							SilverDispatcher.Send(
								() =>
								{
									if (reports != null)
									{
										// Reports are listed by name. An empty result is first
										// made visible and then collapsed by the next check, so
										// only a non-empty list stays shown.
										itemsControl.ItemsSource = reports.OrderBy(s => s.EntityName).ToArray();
										itemsControl.Visibility = Visibility.Visible;
									}

									if (reports == null || !reports.Any())
									{
										itemsControl.Visibility = Visibility.Collapsed;
									}
								}
							);
						}
					);
				}
				else
				{
					itemsControl.Visibility = Visibility.Collapsed;
				}
			}
		}

		private void imgCatalogItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var item = DataContext as ServiceCatalogItem;

			if (item != null)
			{
				RunDefaultAction(item);

				// Marking the event handled stops the click bubbling further, where the main
				// content handler could also run the default action.
				e.Handled = true;
			}
		}

		private void stackPanelActions_Loaded(object sender, RoutedEventArgs e)
		{
			var stackPanel = sender as StackPanel;

			if (stackPanel == null)
				return;

			stackPanel.HorizontalAlignment = ShowIconOnRight ? HorizontalAlignment.Left : HorizontalAlignment.Right;
		}

		private void main_MouseEnter(object sender, MouseEventArgs e)
		{
			// The flag is set before the sender check, so the pointer state is tracked even when
			// the sender is not a grid.
			isMouseOver = true;
			var gridMain = sender as Grid;

			if (gridMain == null)
				return;
			
			borderServiceCatalogItem.Background = NorbeTix.UI.Themes.ThemeManager.Instance.GetBrushByKey("Common.Menu.AlternateBack");
			ShowActionsOnServiceCatalogItem(gridMain);
		}

		private void main_MouseLeave(object sender, MouseEventArgs e)
		{
			isMouseOver = false;
			// While a menu is open, the highlight and action row stay, and OnMenuHidden finishes
			// the reset.
			if (areActionsShown)
				return;
			
			borderServiceCatalogItem.Background = new SolidColorBrush(Colors.Transparent);
			itemsControlActions.Visibility = Visibility.Collapsed;
		}

		private void ShowActionsOnServiceCatalogItem(Grid gridMain)
		{
			var serviceCatalogItem = gridMain.DataContext as ServiceCatalogItem;

			if (serviceCatalogItem == null)
				return;
		   
			// Actions already bound for this id are simply made visible again; otherwise they are
			// fetched.
			if (actionsFetchedList.Contains(serviceCatalogItem.ServiceCatalogId))
			{
				itemsControlActions.Visibility = Visibility.Visible;
			}
			else
			{
				FetchAndDisplayActions(itemsControlActions, serviceCatalogItem);
			}
		}

		private void FetchAndDisplayActions(ItemsControl itemsControl, ServiceCatalogItem serviceCatalogItem)
		{
			// When called on the UI thread, the method restarts itself on a new thread with the
			// same arguments. The other branch does the server call and the grouping there.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(FetchAndDisplayActions, itemsControl, serviceCatalogItem);
			}
			else
			{
				var actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[1], typeof (ServiceCatalogItem).FullName, serviceCatalogItem.ServiceCatalogId);
				var dictActions = new Dictionary<string, Tuple<string, string, ActionHeader[], bool>>();

				// A null action list is treated as empty. That binds an empty dictionary and still
				// marks the id as fetched.
				foreach (var action in actions ?? new ActionHeader[0])
				{
					if (!String.IsNullOrEmpty(action.Category))
					{
						if (dictActions.ContainsKey(action.Category))
						{
							// Each new member of a category rebuilds that group's array and tuple.
							// For example, two actions in the Reports category give one Reports
							// key holding both headers.
							var tmpActions = new List<ActionHeader>(dictActions[action.Category].Item3.ToList());
							tmpActions.Add(action);

							dictActions[action.Category] = new Tuple<string, string, ActionHeader[], bool>(serviceCatalogItem.ServiceCatalogId, serviceCatalogItem.EntityFolderID, tmpActions.ToArray(), true);
						}
						else
						{
							dictActions.Add(action.Category, new Tuple<string, string, ActionHeader[], bool>(serviceCatalogItem.ServiceCatalogId, serviceCatalogItem.EntityFolderID, new[] { action }, true));
						}
					}
					else
					{
						// Uncategorised actions appear only for these two display types, each
						// keyed by its own name. An action whose name matches an earlier key is
						// added to that entry.
						if (action.DisplayType == ActionDisplayType.AnyEntity || action.DisplayType == ActionDisplayType.EntityList)
						{
							// Keying by name means a later uncategorised action with the same
							// name, or one matching a category key, is appended to that existing
							// group.
							ActionHeader[] existing = dictActions.ContainsKey(action.Name) ? dictActions[action.Name].Item3 : new ActionHeader[0];
							dictActions[action.Name] = new Tuple<string, string, ActionHeader[], bool>(serviceCatalogItem.ServiceCatalogId, serviceCatalogItem.EntityFolderID, existing.Concat(new[] { action }).ToArray(), true);
						}
					}
				}

				// Groups are sorted by key, with Manage held out and appended after the sorted
				// groups; only Manage gets false as its fourth item. For example, keys Manage,
				// Edit, Add become Add, Edit, then Manage.
				var sortedDictionary = dictActions.
											Where(dic => dic.Key != "Manage").
											OrderBy(dic => dic.Key).
											ToDictionary(p => p.Key, p => p.Value);

				if (dictActions.ContainsKey("Manage"))
				{
					var manageDictionary = new Tuple<string, string, ActionHeader[], bool>(dictActions["Manage"].Item1, dictActions["Manage"].Item2, dictActions["Manage"].Item3, false);
					sortedDictionary.Add("Manage", manageDictionary);
				}

				SilverInvoker.SafeExecuteUI(() =>
				{
					// Binding, showing the row and recording the id all happen on the UI thread.
					// The row is shown only if the pointer is still over the card.
					itemsControl.ItemsSource = sortedDictionary;

					if (isMouseOver)
						itemsControlActions.Visibility = Visibility.Visible;

					actionsFetchedList.Add(serviceCatalogItem.ServiceCatalogId);
				});
				
			}
		}
	}
}
