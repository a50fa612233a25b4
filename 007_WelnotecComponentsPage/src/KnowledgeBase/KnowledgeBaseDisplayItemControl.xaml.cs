/*
 * Shows a context menu of actions for a knowledge base link when the pointer enters its button.
 * The hovered button's CommandParameter gives the result, and the action headers for that link
 * type are fetched on a background task. The menu is then built and shown on the UI thread, fixed
 * to the button's area. Each MouseEnter starts a new fetch and shows a new menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.KnowledgeBase;

namespace Welnotec.Components.Page.KnowledgeBase
{
	public partial class KnowledgeBaseDisplayItemControl : UserControl
	{
		public KnowledgeBaseDisplayItemControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Nothing happens when the button's CommandParameter is not a KnowledgeBaseResult.
		/// </summary>
		private void btnExtLinkAction_MouseEnter(object sender, MouseEventArgs e)
		{
			var stickTo = (NorbeTix.UI.GlobalRelativePoint)null;
			Button btn = sender as Button;
            KnowledgeBaseResult item = btn.CommandParameter as KnowledgeBaseResult;
			if (item != null)
			{
				// The ids are copied before the task starts, and the task's lambdas capture these
				// locals.
				string itemId = item.ID;
				string itemFolderId = item.EntityFolderId;
				string fullname = string.Empty;
				string name = string.Empty;

				Welnotec.Core.Helpers.SilverInvoker.SafeExecuteAsync(() =>
				{
					// The full type name is used to request the actions, and the short name is
					// used when building the menu items.
					if (item.IsExternalLink)
					{
                        fullname = typeof(ExternalLink).FullName;
                        name = typeof(ExternalLink).Name;
					}
					else if (item.IsInternalLink)
					{
                        fullname = typeof(InternalLink).FullName;
                        name = typeof(InternalLink).Name;
					}

					// This service call runs on the background task, and only the menu work below
					// goes back to the UI thread.
					var actions = NorbeTix.UI.SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context,
						ActionServiceClient.ContextMenuItemTypes,
						fullname, itemId);

					Welnotec.Core.Helpers.SilverInvoker.SafeExecuteUI(() =>
					{
						if (btn != null)
						{
							// The rectangle is taken from the button at the moment the menu is
							// built, not at the moment of hovering.
							stickTo = new NorbeTix.UI.GlobalRelativePoint(new NorbeTix.UI.GlobalRectangle(btn), double.NaN, double.NaN, double.NaN, double.NaN);
							if (stickTo != null)
							{
								// The menu items are built from the short type name together with
								// the result's id and its folder id.
								var items = ContextMenuItemsBuilder.BuildActions(actions, name, itemId, itemFolderId);
								var menu = new ContextMenuView(items);
								menu.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
								menu.VerticalAlignment = System.Windows.VerticalAlignment.Center;
								menu.HasTitle = false;
								menu.Highlighted = true;
								menu.HasIcons = false;
								menu.AutoCloseMenu = true;
								menu.AutoHideMenu = true;
								// A left-aligned menu with a left connector and no title or icons
								// sits beside the button, vertically centred on it.
								menu.HasLeftConnector = true;
								menu.Margin = new Thickness(32, 0, 0, 0);// fixed width of the icon to move the menu to the right...
								menu.StickTo = stickTo;
								menu.Show();
							}
						}
					});
				});
			}
		}
	}
}
