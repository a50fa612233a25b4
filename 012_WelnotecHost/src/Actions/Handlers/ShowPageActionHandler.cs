/*
 * Opens a portal page in a new window by translating a ShowPageAction into an OpenPortalUrlAction
 * and running that handler with the same arguments. The entity ID becomes the page ID in the query
 * string, and the inner handler runs through the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;

namespace Welnotec.Host.Actions.Handlers {
	public class ShowPageActionHandler : BaseActionHandler {
		#region Public Overrides Functions

		/// <summary>
		/// Executes the action
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="action"></param>
		/// <param name="entityID"></param>
		/// <param name="entityTypeName"></param>
		/// <param name="folderID"></param>
        public  override void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, 
                                       DecisionsFramework.ServiceLayer.Actions.BaseActionType action, 
		                               string entityID, 
		                               string entityTypeName, 
		                               string folderID ) {
			// The type name may be empty but not null, while the entity ID must be non-empty;
			// checks run in this order, so a null type name is reported first.
			if( entityTypeName == null )
				throw new ArgumentNullException( "entityTypeName" );

			if( string.IsNullOrEmpty( entityID ) )
				throw new ArgumentNullException( "entityID" );

			if( !( action is ShowPageAction ) ) {
				throw new ArgumentException( "action must be an ShowPageAction" );
			}

            // The relative URL carries PageId and Action=view; OpenInNewWindow keeps the current
            // page in place.
            OpenPortalUrlAction openUrlAction = new OpenPortalUrlAction()
            {
                RelativeUrl = PortalHelper.MakePortalBaseUrl("?PageId=" + HttpUtility.UrlEncode(entityID) + "&Action=view"),
                OpenInNewWindow = true
            };

			OpenPortalUrlActionHandler openUrlActionHandler = new OpenPortalUrlActionHandler();

			// Workaround for handling asynchronously triggered on the application popups.
			// Accessing Window.Current will throw InvalidOperationException on asynchronous thread.
			SilverDispatcher.Send( () => openUrlActionHandler.Execute( userContext, openUrlAction, entityID, entityTypeName, folderID ) );
		}

		#endregion
	}
}
