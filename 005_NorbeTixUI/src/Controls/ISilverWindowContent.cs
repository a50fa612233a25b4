/*
 * Window options that content may supply; each one is nullable, so content can leave any setting
 * unspecified.
 */
using System.Windows;

namespace NorbeTix.UI.Controls
{
	public interface ISilverWindowContent
	{
		bool? AutoFocusContent { get; }
		bool? CanMaximize { get; }
		bool? CanResize { get; }
		bool? CanMove { get; }
		bool? CanClose { get; }
		string WindowTitle { get; }
		Size? DefaultWindowSize { get; }
	}
}
