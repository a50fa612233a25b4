using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.Layers;
using System.Windows.Browser;
using Welnotec.Core;

namespace Welnotec.Host.Views
{
	/// <summary>
	/// Type of view.
	/// </summary>	
	public enum SubmenuItemViewType
	{
		/// <summary>
		/// Item will be drawn with possible icon on the left, and text on the right, standard tile.
		/// </summary>
		Normal,

		/// <summary>
		/// An inline horizontal separator will be drawn instead of the tile.
		/// </summary>
		Separator,
		
		/// <summary>
		/// The Kendo "ItemsIndicator" style.
		/// </summary>
		ItemsIndicator
	}
}
