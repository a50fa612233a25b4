/*
 * Contract for a list that reports its selected values as strings.
 */
using DecisionsFramework.ServiceLayer.Actions.Common;

namespace Welnotec.Host.Actions.UI.UserSelection
{
	public interface ISelectableItemsList
	{		
		string[] GetSelectedValues();
	}
}
