/*
 * Handles the logout action by passing it to the host's shared NavigationService instance; every
 * Execute argument is ignored.
 */
namespace Welnotec.Host.Actions.Handlers
{
    using NorbeTix.UI;
    using NorbeTix.UI.Actions;
    using NorbeTix.UI.Dialogs;

    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.Actions.Common;
    using DecisionsFramework.ServiceLayer.Services;
    using DecisionsFramework.ServiceLayer.Utilities;

    using Welnotec.Host.LocalServices;


    public class LogoutActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            Welnotec.Host.LocalServices.NavigationService.Instance.Logout();
        }
    }
}
