/*
 * Event signature for tag events raised by a CompactTagsView, with CompactTagsViewEventArgs.
 */
namespace NorbeTix.UI.Controls
{
	public delegate void CompactTagsViewEventHandler(CompactTagsView sender, CompactTagsViewEventArgs args);
}
