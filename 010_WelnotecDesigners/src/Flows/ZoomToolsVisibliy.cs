/*
 * Choices for showing only the zoom slider or every zoom tool.
 */
namespace Welnotec.Designers.Flows
{
	public enum ZoomToolsVisibliy
	{
		OnlySlider=0,
		All=1
	}
}
