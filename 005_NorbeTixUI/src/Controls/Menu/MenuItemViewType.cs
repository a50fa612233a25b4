/*
 * The kinds of menu entry: a normal item, a separator, or an items indicator.
 */
namespace NorbeTix.UI.Controls.Menu
{
	public enum MenuItemViewType
	{
		Normal,
		Separator,
		ItemsIndicator,

	}
}
