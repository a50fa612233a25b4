using System.Windows;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// What a SilverWindow provides to the elements it shows (GetProvidedStuff): the window and
	/// its content. An element that finds one is shown in a window rather than in the page.
	/// </summary>
	public sealed class SilverWindowContent
	{
		public SilverWindowContent(SilverWindow window)
		{
			this.Window = window;
		}

		public SilverWindow Window { get; private set; }

		public UIElement Content
		{
			get { return this.Window.Content; }
		}
	}
}
