/*
 * Runs an action that needs no user input for one entity or several on a background thread,
 * raising completion on the UI thread afterwards. The single-entity path also shows the action's
 * message when it has visible text; the batch path shows none.
 */
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Actions.Interfaces;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using Welnotec.Core.Helpers;
using System;
using System.Windows;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;
namespace Welnotec.Host.Actions.Handlers {
	public class SimpleActionHandler : BaseActionHandler, IMultipleActionHandler {
		#region Public Properties
		public string Message {
			get;
			set;
		}
		#endregion

		#region Public Overrides Functions

		/// <summary>
		/// Executes the action
		/// </summary>
		/// <remarks>
		/// EntityID is the RefID(long) as a string.
		/// </remarks>
		public override void Execute(AbstractUserContext userContext, 
                                       DecisionsFramework.ServiceLayer.Actions.BaseActionType action,
		                               string entityID,
		                               string entityTypeName,
		                               string folderID ) {
			// Direct cast, so an action of any other type throws InvalidCastException before
			// anything runs.
			SimpleAction a = (SimpleAction)action;
			SilverInvoker.SafeExecuteAsync ( () => {
					// The action is identified by its unique name; per the remarks above, entityID
					// holds a numeric reference ID as a string.
					CommonActionService.ProcessSimpleAction( userContext, a.ActionUniqueName, entityID );
					// The null check guards the Trim call; a whitespace-only message trims to ""
					// and is skipped, so e.g. "   " shows nothing.
					if(!string.IsNullOrEmpty(a.Message) && !string.IsNullOrEmpty(a.Message.Trim()))
					{
                        MessageDialog.Show(a.Message);
					}
					SilverInvoker.SafeExecuteUI( OnExecutionCompleted );
		   } );
		}


		public void Execute( AbstractUserContext userContext, 
		                     BaseActionType action, 
		                     EntityActionInfo[] actionIds, 
		                     string folderID ) {

			 SimpleAction a = (SimpleAction)action;
		     SilverInvoker.SafeExecuteAsync(
				   () => {
						// All selected entity infos are converted to entity actions and processed
						// in one batch call.
						CommonActionService.ProcessMultiSimpleAction( userContext,
						                                              ActionMessageUtils.GetEntityActions( actionIds ) );
						// Completion is queued only after the batch call returns.
						SilverInvoker.SafeExecuteUI( OnExecutionCompleted );
				   } );

			
		}


		#endregion
	}
}
