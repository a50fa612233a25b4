/*
 * Three ways a folder view can be shown: portal, window or layer.
 */
namespace Welnotec.Host.LocalServices
{
	public enum FolderViewMode
	{
		Portal,
		Window,
		Layer
	}
}
