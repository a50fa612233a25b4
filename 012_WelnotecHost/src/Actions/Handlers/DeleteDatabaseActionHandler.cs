/*
 * Deletes one database or several after the user confirms in a dialog. On OK, a background worker
 * window opens and runs DeleteDatabase or DeleteDatabases, which read the ids that the matching
 * Execute overload stored in fields. Each routine moves off the UI thread before calling the
 * database service. It reports completion on success and shows an error popup on failure. The
 * multi-item routine stops at its first failed delete, and the worker window is closed on the UI
 * thread once it completes.
 */
namespace Welnotec.Host.Actions.Handlers;

using System;
using System.Linq;

using NorbeTix.UI;
using NorbeTix.UI.Actions.Interfaces;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Workers;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;

public class DeleteDatabaseActionHandler : BaseActionHandler, IMultipleActionHandler
{
	public override void Execute(AbstractUserContext userContext, BaseActionType action, String entityID, String entityTypeName, String folderID)
	{
		if (entityTypeName == null) throw new ArgumentNullException("entityTypeName");
		if (string.IsNullOrEmpty(entityID)) throw new ArgumentNullException("entityID");

		if (!(action is DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.Actions.DeleteDatabaseAction))
			throw new ArgumentException("action must be DeleteDatabaseAction");

		parentFolderId = folderID;
		dataBaseId = entityID;

		MessageDialog.Show("Delete Database",
						   "Are you sure you want to delete this database?",
						   MessageDialogButton.OKCancel,
						   MessageDialogIcon.Question,
						   (MessageDialogBase sender, MessageDialogEventArgs args) =>
						   {
							   if (args.MessageDialogResult == MessageDialogButton.OK)
							   {
								   // The Completed handler reads the worker field when it fires,
								   // so it closes whichever worker the field holds at that moment.
								   worker = new BackgroundWorker();
								   worker.SetWindowTitle("Deleting database");
								   worker.Completed += (s, e) => SilverDispatcher.Send(() => worker.Close());
								   worker.Show();
								   worker.Start(DeleteDatabase);
							   }
						   });
	}

	public void Execute(AbstractUserContext userContext, BaseActionType action, EntityActionInfo[] actionIds, String folderID)
	{
		// A null actionIds throws here, while an empty array skips the loop in DeleteDatabases and
		// goes straight to completion. Unlike the single-item overload, this overload does not
		// check the action type.
		dataBaseIds = actionIds.Select(s => s.EntityID).ToArray();

		MessageDialog.Show("Delete Databases",
						   "Are you sure you want to delete this databases?",
						   MessageDialogButton.OKCancel,
						   MessageDialogIcon.Question,
						   (MessageDialogBase sender, MessageDialogEventArgs args) =>
						   {
							   if (args.MessageDialogResult == MessageDialogButton.OK)
							   {
								   worker = new BackgroundWorker();
								   worker.SetWindowTitle("Deleting databases");
								   worker.Completed += (s, e) => SilverDispatcher.Send(() => worker.Close());
								   worker.Show();
								   worker.Start(DeleteDatabases);
							   }
						   });
		
	}

	void DeleteDatabase(IBackgroundWorker worker)
	{
		// The name lookup and the message come before the thread check, so both run a second time
		// when the method restarts on a worker thread.
		worker.ShowMessage("Deleting database '{0}'...", SilverServices.DatabaseService.GetByID(SilverServices.Context, dataBaseId).EntityName);

		if (SilverDispatcher.IsOnUIThread)
		{
			SilverDispatcher.StartThread(DeleteDatabase, worker);
		}
		else
		{
			Exception exception = null;
			try
			{
				SilverServices.DatabaseService.Delete(SilverServices.Context, dataBaseId);
			}
			catch (Exception e)
			{
				exception = e;			
			}
			
			// Completion is reported only on success; a failure shows just the error popup.
			if (exception == null)
			{
                SilverDispatcher.Send(OnExecutionCompleted);
			}
			else
			{
				SilverErrorPopup.ShowErrorPopup(exception);
			}
		}
	}

	void DeleteDatabases(IBackgroundWorker worker)
	{
		Exception exception = null;
		foreach (var id in dataBaseIds)
		{
			worker.ShowMessage("Deleting database '{0}'...", SilverServices.DatabaseService.GetByID(SilverServices.Context, id).EntityName);

			// On the UI thread the whole method restarts on a worker thread from the first id, so
			// the first message is shown again.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(DeleteDatabases, worker);
				return;
			}
			
			try
			{
				SilverServices.DatabaseService.Delete(SilverServices.Context, id);
			}
			catch (Exception e)
			{
				exception = e;
				// The loop stops at the first failure. With ids a, b, c and b failing, a stays
				// deleted, c is never tried and the popup shows b's error.
				break;
			}
		}

		if (exception == null)
		{
            SilverDispatcher.Send(OnExecutionCompleted);
		}
		else
		{
			SilverErrorPopup.ShowErrorPopup(exception);
		}
	}

	string parentFolderId;
	string dataBaseId;
	string[] dataBaseIds;
	BackgroundWorker worker;
}
