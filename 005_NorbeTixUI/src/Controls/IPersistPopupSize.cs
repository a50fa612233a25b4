/*
 * Gives popup content a window id that serves as the key for keeping its size.
 */
namespace NorbeTix.UI.Controls
{
	public interface IPersistPopupSize
	{
		string WindowId { get; }
	}
}
