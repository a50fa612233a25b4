/*
 * Extends the selectable list with setup from choices, adding items, and taking out the current
 * selection.
 */
using DecisionsFramework.ServiceLayer.Actions.Common;

namespace Welnotec.Host.Actions.UI.UserSelection
{
	public interface ISettableItemList : ISelectableItemsList
	{
        void Setup(ActionSelectionItem[] choices, string[] currentSelection, bool isSource);
		ActionSelectionItem[] GetAndRemoveSelection();
		void AddItems(ActionSelectionItem[] choices);	
	}
}
