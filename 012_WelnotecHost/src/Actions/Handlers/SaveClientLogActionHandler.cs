/*
 * Opens a save dialog through SaveFileDialogHelper, using a lambda that reads the persistent
 * client log as the content and OnExecutionCompleted as the completion callback.
 */
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Logging;

namespace Welnotec.Host.Actions.Handlers
{
    public class SaveClientLogActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            OnLayoutResized(200, 200);
            SaveFileDialogHelper.Show(action, () => SilverLog.ReadPersistentLog(), OnExecutionCompleted);
        }
    }
}
