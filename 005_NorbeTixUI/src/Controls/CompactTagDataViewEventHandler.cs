/*
 * Event signature for tag data events raised by a CompactTagsView.
 */
namespace NorbeTix.UI.Controls
{
	public delegate void CompactTagDataViewEventHandler(CompactTagsView sender, CompactTagDataViewEventArgs args);
}
