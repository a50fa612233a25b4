/*
 * Four matrix cell sizing choices; Description attributes give display names to three of them.
 */
using System.ComponentModel;

namespace NorbeTix.UI.Controls.Matrix
{
	public enum MatrixCellSizeMode
	{
		[Description("Auto Size")]
		Auto,
		Stretch,
		[Description("Use Minimum")]
		UseMinimum,
		[Description("Use Specified Value")]
		UseValue
	}
}
