/*
 * Opens a save dialog through SaveFileDialogHelper, using a lambda that reads the recorded
 * performance data as the content and OnExecutionCompleted as the completion callback.
 */
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Core;

namespace Welnotec.Host.Actions.Handlers
{
    public class SavePerformanceDataActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            OnLayoutResized(200, 200);
            SaveFileDialogHelper.Show(action, () => PerformanceMonitor.ReadPerformanceData(), OnExecutionCompleted);
        }
    }
}
