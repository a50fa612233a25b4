/*
 * Contract for a dialog that is set up from a user context, an action and an entity.
 */
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Core.Actions
{
	public interface IWelnotecActionDialog
	{
		void SetupDialog(AbstractUserContext userContext, SilverlightAction action, string entityID, string entityTypeName);
	}
}
