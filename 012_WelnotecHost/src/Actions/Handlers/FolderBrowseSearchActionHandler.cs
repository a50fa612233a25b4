/*
 * Lets the user pick a folder of a given behavior type, then applies that pick to one entity or to
 * several entities through CommonActionService. Both public Execute overloads pass the shared
 * dialog method a callback. The dialog calls it with the picked ID on OK, and the callback makes
 * the service call asynchronously before completing the action on the UI thread.
 */
using System;
using System.Linq;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Actions.Interfaces;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Cache;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Core.Helpers;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Host.Actions.UI;

namespace Welnotec.Host.Actions.Handlers
{
	public class FolderBrowseSearchActionHandler : BaseActionHandler, IMultipleActionHandler
	{
		/// <summary>
		/// On OK, the picked ID goes to callback, which must then call OnExecutionCompleted itself;
		/// any other result completes the action here.
		/// </summary>
		public void Execute(AbstractUserContext userContext, BaseActionType action, string folderID, System.Action<string> callback)
		{
			var folderBrowseSearchAction =
				(FolderBrowseSearchAction) action;
			var dialog = new OKCancelDialog();
			var editor = new FolderEntityBrowseSearchControl();
			editor.Setup(userContext, typeof(Folder).FullName, null);
			// For a given folder ID, lists the folders the service returns for the action's
			// behavior type, turning a null reply into an empty list.
			editor.FolderContentFetcher = selectedFolderId =>
				(SilverServices.FolderService.GetFoldersByBehaviorType(userContext, selectedFolderId, folderBrowseSearchAction.FolderBehaviorTypeName) ?? new Folder[0])
					.Select(f => ConvertToReportRow(f)).ToArray();
			dialog.SetupDialog(folderBrowseSearchAction.Name, null, editor);
			dialog.Closed += (a, b) =>
			{
				if (dialog.DialogResult == true)
				{
					callback(editor.GetAnswer().PickEntityID);
				}
				else OnExecutionCompleted();
			};
			OnLayoutResized(200, 300);
			dialog.Show();
		}
		
		public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
		{
			// Applies the picked folder to the single entity, then completes the action on the UI
			// thread.
			Execute(userContext, action, folderID, selectedFolderId => SilverInvoker.SafeExecuteAsync(() =>
			{
				SilverServices.CommonActionService.PickFolderByBehaviorType(userContext,
					action.ActionUniqueName, entityID, selectedFolderId);
				SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
			}));
		}

		public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, string folderID)
		{
			// Applies the picked folder to all entities in actionIds in one service call, then
			// completes the action on the UI thread.
			Execute(userContext, action, folderID, selectedFolderId => SilverInvoker.SafeExecuteAsync(() =>
			{
				SilverServices.CommonActionService.MultiPickFolderByBehaviorType(userContext,
					ActionMessageUtils.GetEntityActions(actionIds), selectedFolderId);
				SilverInvoker.SafeExecuteUI(OnExecutionCompleted);
			}));
		}

		/// <summary>
		/// Maps a folder to name/value pairs, one per shown field. The Id pair carries FolderID and
		/// TypeName is fixed to the Folder type name.
		/// </summary>
		private ReportRow ConvertToReportRow(Folder folder)
		{
			var row = new ReportRow
			{
				EntityActions = null,
				PreviewText = null,
				Data = new[]
				{
					new DataPair
					{
						Name = "EntityName",
						OutputValue = folder.EntityName
					},
					new DataPair
					{
						Name = "ShortTypeName",
						OutputValue = folder.FolderTypeName
					},
					new DataPair
					{
						Name = "LastSavedBy",
						OutputValue = folder.ModifiedBy
					},
					new DataPair
					{
						Name = "LastSavedOn",
						OutputValue = folder.ModifiedDate
					},
					new DataPair
					{
						Name = "Id",
						OutputValue = folder.FolderID
					},
					new DataPair
					{
						Name = "TypeName",
						OutputValue = typeof(Folder).FullName
					}
				}
			};
			return row;
		}
	}
}
