using DecisionsFramework.ServiceLayer.Actions;

namespace NorbeTix.UI.Actions
{
	/// <summary>
	/// What the action service is asked for when an entity's context menu is built.
	/// </summary>
	public static class ActionServiceClient
	{
		/// <summary>
		/// The action types of an entity's context menu: the single default entry, as the context
		/// menus of this library ask (ContactEditor, DesignerElementView).
		/// </summary>
		public static EntityActionType[] ContextMenuItemTypes
		{
			get { return new EntityActionType[1]; }
		}
	}
}
