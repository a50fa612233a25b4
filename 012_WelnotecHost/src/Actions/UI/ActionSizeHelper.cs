/*
 * Sizing constants and an extension that gives any framework element a minimum list size of 200 by
 * 230.
 */
namespace Welnotec.Host.Actions.UI
{
	public static class ActionSizeHelper
	{
		public const int DEFAULT_EDITOR_HEIGHT = 23;

		public static void SetDefaultListSize(this System.Windows.FrameworkElement element)
		{
			element.MinHeight = 230;
			element.MinWidth = 200;
		}
	}
}
