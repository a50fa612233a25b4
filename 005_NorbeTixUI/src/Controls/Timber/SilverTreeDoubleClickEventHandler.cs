/*
 * Event signature for double-clicks in the silver tree, with SilverTreeDoubleClickEventArgs.
 */
namespace NorbeTix.UI.Controls.Timber
{
	public delegate void SilverTreeDoubleClickEventHandler(object sender, SilverTreeDoubleClickEventArgs args);
}
