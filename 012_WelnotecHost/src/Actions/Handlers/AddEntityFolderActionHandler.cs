/*
 * Subclasses the edit-object handler and overrides the confirm step only to call the base version,
 * so confirming behaves exactly as inherited.
 */
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Host.Actions.UI;

namespace Welnotec.Host.Actions.Handlers
{
    public class AddEntityFolderActionHandler : EditObjectActionHandler
    {
        protected override void OnEditConfirmed()
        {
            base.OnEditConfirmed();
        }
    }
}
