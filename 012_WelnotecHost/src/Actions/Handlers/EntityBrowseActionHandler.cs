/*
 * Shows a browse dialog listing entity data for an action. Execute builds an OKCancelDialog around
 * an EntityBrowseControl on the calling thread. It then fetches the rows asynchronously from the
 * common action service. Back on the UI thread, the control is filled with those rows before the
 * dialog appears, so the dialog never shows empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.ConfigurationStorage.Impl;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.TypeConversion;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.ConfigurationStorage;
using Welnotec.Core.Helpers;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Host.Actions.Handlers
{
	public class EntityBrowseActionHandler : BaseActionHandler
	{
		public override void Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // A direct cast, so any other action type throws InvalidCastException before any UI is
            // built.
            EntityBrowseAction entityBrowseAction = (EntityBrowseAction)action;

            // create the browse dialog
            var dialog = new OKCancelDialog();
            var editor = new UI.EntityBrowseControl();
            // The action's Name becomes the dialog title.
            dialog.SetupDialog(entityBrowseAction.Name, null, editor);

            // load the browse data
            SilverInvoker.SafeExecuteAsync(() =>
                {
                    // This service call runs inside SafeExecuteAsync, away from the UI thread, and
                    // is keyed by the action's unique name and entityID.
                    var entityData = NorbeTix.UI.SilverServices.CommonActionService.GetEntityBrowseData(userContext, entityBrowseAction.ActionUniqueName, entityID);
                    SilverInvoker.SafeExecuteUI(() => // build the ui with the browse data
                        {
                            // Setup runs before Show, so the control has its rows when the dialog
                            // first renders.
                            editor.Setup(userContext, entityBrowseAction, entityData.Rows);
                            dialog.Show();
                        });
                });
        }
	}
}
