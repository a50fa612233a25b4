/*
 * Copies the action's TextToCopy to the clipboard and always signals completion. Null or empty
 * text copies nothing and logs nothing.
 */
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using System;
using System.Windows.Browser;

namespace Welnotec.Host.Actions.Handlers
{
    public class CopyTextToClipboardActionHandler : BaseActionHandler
    {
        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            CopyTextAction realAction = (CopyTextAction)action;
            // Skipping empty text leaves any earlier clipboard content in place.
            if (!String.IsNullOrEmpty(realAction.TextToCopy))
            {
                NorbeTix.UI.ClipboardUtils.SetText(realAction.TextToCopy);
            }
            this.OnExecutionCompleted();
        }
    }
}
