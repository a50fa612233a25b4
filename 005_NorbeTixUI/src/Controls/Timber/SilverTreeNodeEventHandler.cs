/*
 * Event signature for node events in the silver tree, with SilverTreeNodeEventArgs.
 */
namespace NorbeTix.UI.Controls.Timber
{
	public delegate void SilverTreeNodeEventHandler(object sender, SilverTreeNodeEventArgs args);
}
