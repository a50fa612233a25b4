/*
 * Answers every run-rule action with a "Not yet available." warning dialog and ignores all
 * arguments.
 */
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Host.Actions.Handlers
{
    public sealed class RunRuleActionHandler : BaseActionHandler
    {
        public override void Execute(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // Nothing is started and OnExecutionCompleted is not called.
            MessageDialog.Warn("Not yet available.");
        }
    }
}
