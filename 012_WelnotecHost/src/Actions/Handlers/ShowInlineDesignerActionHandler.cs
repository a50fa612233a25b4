/*
 * Asks the application's root layer manager to show the inline page designer, after checking that
 * the current user's portal setup permits it.
 */
using System;
using static NorbeTix.UI.SilverServices;
using NorbeTix.UI.Controls.Layers;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Core;
using System.Windows;
using DecisionsFramework.ServiceLayer.Services.Portal;
using NorbeTix.UI;
using System.Windows.Controls;

namespace Welnotec.Host.Actions.Handlers {
	public class ShowInlineDesignerActionHandler : BaseActionHandler {
		public override void Execute( DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID ) {
			// Any other action type is ignored without error.
			var a = action as ShowInlineDesignerAction;
			if( a == null )
				return;

			UserPortalSetupInfo conf = SilverApplication.Current.UserPortalSetupInfo;
			// With no setup info loaded the check is skipped and the designer is requested anyway;
			// only an explicit false throws.
			if( conf != null && !conf.CanUseInlinePageDesigner )
				throw new InvalidOperationException( "Current user is not allowed to use the inline designer." );

			// When the root visual is not a layer manager, nothing is shown and no error is
			// raised.
			ISilverLayerManager mgr = SilverApplication.Current.RootVisual as ISilverLayerManager;
			if( mgr != null )
				mgr.InvokeShouldShowInlinePageDesigner();
		}
	}
}
