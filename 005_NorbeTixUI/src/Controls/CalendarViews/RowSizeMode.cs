/*
 * Three row sizing choices; GrowToFit gets the display name "Grow To Fit" from its Description.
 */
using System.ComponentModel;

namespace NorbeTix.UI.Controls.CalendarViews
{
	public enum RowSizeMode
	{
		Auto,
		Specified,
		[Description("Grow To Fit")]
		GrowToFit
	}
}
