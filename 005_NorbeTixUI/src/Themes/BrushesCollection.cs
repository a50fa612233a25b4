using System.Collections.Generic;
using System.Windows.Media;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// A named brush in a theme's brushes collection.
	/// </summary>
	public class BrushInfo
	{
		public string Key { get; set; }

		public Brush Value { get; set; }
	}

	/// <summary>
	/// A theme resource that groups the brushes of one control by name (such as the data grid
	/// rows' Foreground, SelectedForeground, Background and SelectedBackground).
	/// </summary>
	public class BrushesCollection : List<BrushInfo>
	{
	}
}
