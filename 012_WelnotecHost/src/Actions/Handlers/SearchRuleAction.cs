/*
 * Opens a resizable modal window holding a rule search control each time the action runs; the user
 * context, action and entity arguments are ignored.
 */
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.Rule;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Host.Actions.Handlers
{
    public class SearchRuleAction : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            var ruleSearchControl = new RuleSearchControl();
            var modal = new SilverWindow(ruleSearchControl) { CanResize = true };
            modal.Show();
        }
    }
}
