using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Utilities
{
	/// <summary>
	/// Labels that explain themselves with a tool tip.
	/// </summary>
	public static class ToolTipMode
	{
		/// <summary>
		/// A header showing title, with toolTip as its tool tip when there is one.
		/// </summary>
		public static object CreateLabelHeader(string title, string toolTip)
		{
			TextBlock header = new LabelHeader { Text = title ?? string.Empty };
			if (!string.IsNullOrWhiteSpace(toolTip))
				ToolTipService.SetToolTip(header, toolTip);
			return header;
		}

		/// <summary>
		/// Its text is its string form, so code reading a column's Header.ToString() gets the title.
		/// </summary>
		private sealed class LabelHeader : TextBlock
		{
			public override string ToString()
			{
				return this.Text;
			}
		}
	}
}
