/*
 * A container that is notified when a child designer element's tags change.
 */
namespace NorbeTix.UI.Controls
{
	public interface IDesignerElementContainer
	{
		void ElementTagsChanged(DesignerElementView view, CompactTagsViewEventArgs args);
	}
}
