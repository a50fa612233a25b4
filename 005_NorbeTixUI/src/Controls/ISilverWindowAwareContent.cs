/*
 * Window content that is handed its ISilverWindow through SetWindow.
 */
namespace NorbeTix.UI.Controls
{
	public interface ISilverWindowAwareContent : ISilverWindowContent
	{
		void SetWindow(ISilverWindow window);
	}
}
