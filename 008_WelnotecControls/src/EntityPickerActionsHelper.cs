using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI;

namespace Welnotec.Controls
{
	/// <summary>
	/// Actions offered on a pickable node of the entity picker (its favourite menu): the server's
	/// actions for the entity picker header of that entity.
	/// </summary>
	internal static class EntityPickerActionsHelper
	{
		public static BaseActionType[] GetActionsForEntity(AbstractUserContext userContext, EntityHeaderData entity)
		{
			if (entity == null)
				return new BaseActionType[0];

			return SilverServices.FolderService.GetActionsForAnyEntity(userContext, new EntityActionType[1], typeof(ActionsForEntityPickerHeader).FullName, entity.Id);
		}
	}
}
