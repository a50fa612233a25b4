/*
 * Bit flags that pick corners and combine with |; All is 2|4|8|16 = 30, which sets all four.
 */
using System;

namespace NorbeTix.UI.Controls
{
	[Flags]
	public enum Corners
	{
		None = 0,
		UseTopLeft = 2,
		UseTopRight = 4,
		UseBottomLeft = 8,
		UseBottomRight = 16,
		All = UseTopLeft | UseTopRight | UseBottomLeft | UseBottomRight
	}
}
