using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Core.Actions
{
	public interface IWelnotecEntityActionPanel
	{
		/// <summary>
		/// Called prior to show the dialog, setting the entity ID is optional.
		/// </summary>
		void SetEntityID(string entityId, string entityClassName);
		/// <summary>
		/// Supplies the user context that the panel uses for its service calls.
		/// </summary>
		void SetUserContext(AbstractUserContext userContext);
	}
}
