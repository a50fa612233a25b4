/*
 * Builds arrays of context-menu items from action descriptions: group actions that apply to
 * several selected entities, flows run on selected report rows, single-entity actions and folder
 * actions. The action builders first filter their input. They then group it by category, sorted by
 * category key. Items with no category go at the top level, and each named category becomes one
 * submenu item; the result is returned as an array. Clicking an item later runs a delegate that
 * executes the action or flow. The builders return null when handed a null collection.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Navigation;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Actions.Interfaces;

namespace NorbeTix.UI.Actions
{
	public static class ContextMenuItemsBuilder
	{
		private static Log log = new Log(typeof(ContextMenuItemsBuilder));

		#region Group Actions

		/// <summary>
		/// Returns null when groupActions is null; otherwise uncategorized items come first,
		/// followed by one submenu per non-empty category name.
		/// </summary>
		public static ContextMenuItem[] BuildGroupActions(GroupAction[] groupActions, int entitiesCount, string folderId = null)
		{
			ContextMenuItem[] retval = null;
			if (groupActions != null)
			{
				// Drops group actions with no handler class name, or whose class name does not
				// resolve to a type implementing IMultipleActionHandler.
				groupActions = groupActions.Where(groupAction =>
				{
					if (groupAction.Action.SilverLightActionHandler == null || groupAction.Action.SilverLightActionHandler.ClassName == null)
						return false;

					Type type = TypeUtilities.FindTypeByFullName(groupAction.Action.SilverLightActionHandler.ClassName);
					if (type == null || !typeof(IMultipleActionHandler).IsAssignableFrom(type))
						return false;

					return true;
				}).ToArray();

				// Null and empty categories form separate groups here, but both are later placed
				// at the top level; the default string ordering sorts a null key first.
				var categoryGroups = from a in groupActions
									 group a by a.Action.Category into g
									 orderby g.Key
									 select new { Category = g.Key, Actions = g };

				var actionItems = new List<ContextMenuItem>();
				var items = new List<ContextMenuItem>();
				foreach (var group in categoryGroups)
				{
					var groupItems = new List<ContextMenuItem>();
					// The second OrderBy re-sorts the whole sequence, so items end up ordered by
					// Name, with Order breaking ties because LINQ sorting is stable.
					foreach (GroupAction groupAction in group.Actions.OrderBy(a => a.Action.Order).OrderBy(a => a.Action.Name))
					{
						var entities = groupAction.Entities;
						// Each entity's own folder id wins; the folderId argument is only the
						// fallback when an entity has none.
						var menuItem = new ActionHandlerMenuItem(entities.Select(x => ActionMessageUtils.BuildEntityActionInfo(x.EntityFolderId ?? folderId, x.EntityTypeName, x.EntityId, x.ActionUniqueName))
						.ToArray(), groupAction.Action);
						// Shows how many of the selected entities the action covers, e.g. "Delete
						// 3/5" when 3 of 5 selected entities support it.
						menuItem.Label = groupAction.Name + string.Format(" {0}/{1}", groupAction.Entities.Length, entitiesCount);
						groupItems.Add(menuItem);
					}

					if (String.IsNullOrEmpty(group.Category))
					{
						items.AddRange(groupItems);
					}
					else
					{
						actionItems.Add(new ContextMenuItem(group.Category, groupItems.ToArray()));
					}
				}

				// Puts uncategorized items ahead of the category submenus, e.g. [Copy, Move] +
				// [Edit ▸] gives Copy, Move, Edit ▸.
				actionItems.InsertRange(0, items);
				retval = actionItems.ToArray();
			}

			return retval;
		}

		/// <summary>
		/// One item per flow, running it on the selected rows of the report (inputs ReportContextId
		/// and RowIds); null when flows is null.
		/// </summary>
		public static ContextMenuItem[] BuildFlowGroupAction(DecisionsFramework.Data.DataTypes.FlowReference[] flows, string reportContextId, int[] rowIds)
		{
			if (flows == null)
				return null;
			// Flows that are null or have an empty Id are skipped, and an item's label falls back
			// to the Id when Name is null.
			return flows.Where(flow => flow != null && !string.IsNullOrEmpty(flow.Id)).Select(flow => new ContextMenuItem(flow.Name ?? flow.Id, item =>
			{
				// The data is built when the item is clicked, using the reportContextId and rowIds
				// captured at build time; null rowIds are sent as an empty array.
				DecisionsFramework.ServiceLayer.Services.ContextData.DataPair[] data = new[]
				{
					new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair { Name = "ReportContextId", OutputValue = reportContextId },
					new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair { Name = "RowIds", OutputValue = rowIds ?? new int[0] }
				};
				NorbeTix.UI.LocalServices.IDesignerService designer = NorbeTix.UI.LocalServices.LocalServicesHelper.DesignerService;
				// When no designer service is available, clicking the item does nothing.
				if (designer != null)
					designer.RunFlowWithData(flow.Id, data);
			})).ToArray();
		}

		#endregion

		#region Actions

		/// <summary>
		/// The overloads forward with ignoreNavigateAction false and the other flags at their
		/// defaults; the three-argument overload also passes a null folderId.
		/// </summary>
		public static ContextMenuItem[] BuildActions(IEnumerable<BaseActionType> actions, string entityClassName, string entityId, string folderId)
		{
			return BuildActions(actions, entityClassName, entityId, folderId, false);
		}

		public static ContextMenuItem[] BuildActions(IEnumerable<ActionHeader> actions, string entityClassName, string entityId)
		{
			return BuildActions(actions, entityClassName, entityId, null, false);
		}

		public static ContextMenuItem[] BuildActions(IEnumerable<ActionHeader> actions, string entityClassName, string entityId, string folderId)
		{
			return BuildActions(actions, entityClassName, entityId, folderId, false);
		}

		/// <summary>
		/// ignoreNavigateAction drops navigation to the entity itself (FolderId equals entityId),
		/// and ignoreNavigateToParent drops navigation to folderId. navigateInNewWindow switches
		/// navigation actions to open a new window.
		/// </summary>
		public static ContextMenuItem[] BuildActions(IEnumerable<ActionHeader> actions, string entityClassName, string entityId, string folderId, bool ignoreNavigateAction, bool ignoreNavigateToParent = false, bool navigateInNewWindow = false)
		{
			ContextMenuItem[] retval = null;
			if (null != actions)
			{
				var actionItems = new List<ContextMenuItem>();
				var items = new List<ContextMenuItem>();

				Predicate<ActionHeader> includeItemsPredicate = delegate (ActionHeader item)
				{
					// Actions that disallow single use are excluded before any navigation check.
					if (!item.AllowSingleActions)
						return false;

					if (!(item is NavigateActionHeader))
						return true;

					// This changes the caller's header object itself and lasts beyond this call;
					// it runs before the ignore checks, so navigation headers that are later
					// excluded are changed too.
					if (navigateInNewWindow) {
						(item as NavigateActionHeader).NavigationType = NavigateType.NewWindow;
					}

					if (ignoreNavigateAction && ((item as NavigateActionHeader).FolderId == entityId))
						return false;

					if (ignoreNavigateToParent && ((item as NavigateActionHeader).FolderId == folderId))
						return false;

					// A navigation action that survives the folder checks is still hidden when it
					// is the grid's default action.
					return !item.IsDefaultGridAction;
				};

				var categoryGroups = from a in actions
									 group a by a.Category into g
									 orderby g.Key
									 select new { Category = g.Key, Actions = g };

				foreach (var categoryGroup in categoryGroups)
				{
					// The query is lazy: the predicate and the ContextMenuItem constructors run
					// each time it is enumerated. The Count() and ToArray() below enumerate it
					// twice for named categories. Each click lambda captures its own action a.
					IEnumerable<ContextMenuItem> contextMenuItems = 
						from a in categoryGroup.Actions
						orderby a.Order, a.Name
						where includeItemsPredicate(a)
						select new ContextMenuItem(a.Name, ThemeManager.Instance.GetThemedImageByKey("ActionRun"), item => ActionHelper.ExecuteCommand(a, SilverServices.Context, entityClassName, entityId, folderId), false);

					// Named categories become submenus only when they contain at least one item,
					// so empty submenus never appear.
					if (string.IsNullOrEmpty(categoryGroup.Category))
					{
						items.AddRange(contextMenuItems);
					}
					else if (contextMenuItems.Count() > 0)
					{
						actionItems.Add(new ContextMenuItem(categoryGroup.Category,contextMenuItems.ToArray()));
					}
				}

				actionItems.InsertRange(0, items);
				retval = actionItems.ToArray();
			}

			return retval;
		}

		/// <summary>
		/// Mirrors the ActionHeader overload, applying the same rules to NavigateToFolderAction
		/// instances, including the in-place change of NavigationType.
		/// </summary>
		public static ContextMenuItem[] BuildActions(IEnumerable<BaseActionType> actions, string entityClassName, string entityId, string folderId, bool ignoreNavigateAction, bool ignoreNavigateToParent = false, bool navigateInNewWindow = false)
		{
			ContextMenuItem[] retval = null;
			if (null != actions)
			{
				var actionItems = new List<ContextMenuItem>();
				var items = new List<ContextMenuItem>();

				Predicate<BaseActionType> includeItemsPredicate = delegate (BaseActionType item)
				{
					if (!item.AllowSingleActions)
						return false;

					if (!(item is NavigateToFolderAction))
						return true;

					if (navigateInNewWindow) {
						(item as NavigateToFolderAction).NavigationType = NavigateType.NewWindow;
					}

					if (ignoreNavigateAction && ((item as NavigateToFolderAction).FolderId == entityId))
						return false;

					if (ignoreNavigateToParent && ((item as NavigateToFolderAction).FolderId == folderId))
						return false;

					return !(item as NavigateToFolderAction).IsDefaultGridAction;
				};

				var categoryGroups = from a in actions
									 group a by a.Category into g
									 orderby g.Key
									 select new { Category = g.Key, Actions = g };

				foreach (var categoryGroup in categoryGroups)
				{
					IEnumerable<ContextMenuItem> contextMenuItems = 
						from a in categoryGroup.Actions
						orderby a.Order, a.Name
						where includeItemsPredicate(a)
						select new ContextMenuItem(a.Name, ThemeManager.Instance.GetThemedImageByKey("ActionRun"), item => ActionHelper.ExecuteCommand(a, SilverServices.Context, entityClassName, entityId, folderId), false);

					if (string.IsNullOrEmpty(categoryGroup.Category))
					{
						items.AddRange(contextMenuItems);
					}
					else if (contextMenuItems.Count() > 0)
					{
						actionItems.Add(new ContextMenuItem(categoryGroup.Category,contextMenuItems.ToArray()));
					}
				}

				actionItems.InsertRange(0, items);
				retval = actionItems.ToArray();
			}

			return retval;
		}

		#endregion

		#region Folder Actions

		/// <summary>
		/// Unlike BuildActions, navigation actions whose name starts with "Preview" are removed.
		/// Uncategorized top-level items are sorted by label before they are inserted.
		/// </summary>
		public static ContextMenuItem[] BuildFolderActions(IEnumerable<ActionHeader> actions, string entityClassName, string entityId, string folderId)
		{
			ContextMenuItem[] retval = null;
			if (null != actions)
			{
				var actionItems = new List<ContextMenuItem>();
				var items = new List<ContextMenuItem>();

				Predicate<ActionHeader> includeItemsPredicate = item =>
				{
					if (!item.AllowSingleActions)
						return false;

					if (!(item is NavigateActionHeader))
						return true;

					if (item.Name.StartsWith("Preview"))
						return false;

					// A navigation action is kept if it opens a new window or targets a folder
					// other than the entity; navigating in place to the entity's own folder is
					// dropped.
					return (((NavigateActionHeader)item).NavigationType == NavigateType.NewWindow) || ((NavigateActionHeader)item).FolderId != entityId;
				};

				var categoryGroups = from a in actions
									 group a by a.Category into g
									 orderby g.Key
									 select new { Category = g.Key, Actions = g };

				foreach (var categoryGroup in categoryGroups)
				{
					IEnumerable<ContextMenuItem> contextMenuItems = from a in categoryGroup.Actions
						orderby a.Order, a.Name
						where includeItemsPredicate(a)
						select new ContextMenuItem(a.Name, ThemeManager.Instance.GetThemedImageByKey("ActionRun"), item => ActionHelper.ExecuteCommand(a, SilverServices.Context, entityClassName, entityId, folderId), false);

					if (string.IsNullOrEmpty(categoryGroup.Category))
					{
						items.AddRange(contextMenuItems);
					}
					else if (contextMenuItems.Count() > 0)
					{
						actionItems.Add(new ContextMenuItem(categoryGroup.Category,contextMenuItems.ToArray()));
					}
				}

				// Only the top-level uncategorized items are re-sorted by label; category submenus
				// keep their key order and their children keep Order then Name.
				actionItems.InsertRange(0, items.OrderBy(a => a.Label));
				retval = actionItems.ToArray();
			}

			return retval;
		}

		/// <summary>
		/// BaseActionType counterpart of the folder builder, applying the same Preview and
		/// same-folder navigation rules to NavigateToFolderAction.
		/// </summary>
		public static ContextMenuItem[] BuildFolderActions(IEnumerable<BaseActionType> actions, string entityClassName, string entityId, string folderId)
		{
			ContextMenuItem[] retval = null;
			if (null != actions)
			{
				var actionItems = new List<ContextMenuItem>();
				var items = new List<ContextMenuItem>();

				Predicate<BaseActionType> includeItemsPredicate = item =>
				{
					if (!item.AllowSingleActions)
						return false;

					if (!(item is NavigateToFolderAction))
						return true;

					if (item.Name.StartsWith("Preview"))
						return false;

					return ((item as NavigateToFolderAction).NavigationType == NavigateType.NewWindow) || (item as NavigateToFolderAction).FolderId != entityId;
				};

				var categoryGroups = from a in actions
									 group a by a.Category into g
									 orderby g.Key
									 select new { Category = g.Key, Actions = g };

				foreach (var categoryGroup in categoryGroups)
				{
					IEnumerable<ContextMenuItem> contextMenuItems = from a in categoryGroup.Actions
						orderby a.Order, a.Name
						where includeItemsPredicate(a)
						select new ContextMenuItem(a.Name, ThemeManager.Instance.GetThemedImageByKey("ActionRun"), item => ActionHelper.ExecuteCommand(a, SilverServices.Context, entityClassName, entityId, folderId), false);

					if (string.IsNullOrEmpty(categoryGroup.Category))
					{
						items.AddRange(contextMenuItems);
					}
					else if (contextMenuItems.Count() > 0)
					{
						actionItems.Add(new ContextMenuItem(categoryGroup.Category,contextMenuItems.ToArray()));
					}
				}

				actionItems.InsertRange(0, items.OrderBy(a => a.Label));
				retval = actionItems.ToArray();
			}

			return retval;
		}

		public static ContextMenuItem[] BuildContextFolderActions(IEnumerable<BaseActionType> actions, string entityClassName, string entityId, string folderId)
		{
			if (null == actions)
				return null;

			// Uses BuildActions with ignoreNavigateAction true. The Preview filter only checks
			// top-level labels, so a Preview item inside a category submenu stays.
			return BuildActions(actions, entityClassName, entityId, folderId, true).Where(item => !item.Label.StartsWith("Preview")).ToArray();
		}

		public static ContextMenuItem[] BuildContextFolderActions(IEnumerable<ActionHeader> actions, string entityClassName, string entityId, string folderId)
		{
			if (null == actions)
				return null;

			return BuildActions(actions, entityClassName, entityId, folderId, true).Where(item => !item.Label.StartsWith("Preview")).ToArray();
		}

		#endregion

		/// <summary>
		/// Returns true as soon as GetDifferences yields any element under the ActionsAreEqual
		/// comparison, without enumerating the rest.
		/// </summary>
		public static bool AreDifferent(IEnumerable<GroupAction> x, IEnumerable<GroupAction> y)
		{
			var retval = false;
			foreach(var difference in x.GetDifferences(y, ActionsAreEqual))
			{
				retval = true;
				break;
			}

			return retval;
		}

		#region Private Methods

		/// <summary>
		/// Two non-null group actions count as equal when their names match or when their actions
		/// match under the overload below. For example, the same Name with different Actions
		/// compares equal, and a pair whose Names are both null relies on the action comparison
		/// alone.
		/// </summary>
		private static bool ActionsAreEqual(GroupAction x, GroupAction y)
		{
			if (x == null && y == null)
				return true;

			if (x != null && y == null)
				return false;

			if (x == null && y != null)
				return false;

			bool equal = false;
			if (x.Name != null && y.Name != null) equal |= (x.Name.Equals(y.Name));
			if (x.Action != null && y.Action != null) equal |= (ActionsAreEqual(x.Action, y.Action));
			
			return equal;
		}

		/// <summary>
		/// Equal requires at least one of ActionGroupName or Name to match, and Order to be the
		/// same. For example, the same Name with Order 1 and Order 2 gives false; a different Name
		/// but the same group name and Order gives true.
		/// </summary>
		private static bool ActionsAreEqual(BaseActionType x, BaseActionType y)
		{
			if (x == null && y == null)
				return true;

			if (x != null && y == null)
				return false;

			if (x == null && y != null)
				return false;

			bool equal = false;
			if (x.ActionGroupName != null && y.ActionGroupName != null) equal |= (x.ActionGroupName.Equals(y.ActionGroupName));
			if (x.Name != null && y.Name != null) equal |= (x.Name.Equals(y.Name));

			return equal && (x.Order == y.Order);
		}

		#endregion

	}
}
