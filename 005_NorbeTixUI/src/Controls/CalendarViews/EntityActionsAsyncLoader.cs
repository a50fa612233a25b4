/*
 * Delegate type that returns the actions available for one entity, given its type name and id.
 */
using DecisionsFramework.ServiceLayer.Actions;

namespace NorbeTix.UI.Controls.CalendarViews
{
	public delegate ActionHeader[] EntityActionsAsyncLoader(string entityTypeName, string entityId);
}
