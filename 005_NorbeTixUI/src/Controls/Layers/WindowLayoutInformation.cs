using DecisionsFramework.Design.ConfigurationStorage.Attributes;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// The stored layout of a window or popup (see WindowLayoutHelper): where it was, its size,
	/// the size of the area it was shown in, and its state.
	/// </summary>
	[Writable]
	public class WindowLayoutInformation
	{
		[WritableValue]
		public double Left { get; set; }

		[WritableValue]
		public double Top { get; set; }

		[WritableValue]
		public double Width { get; set; }

		[WritableValue]
		public double Height { get; set; }

		[WritableValue]
		public double HostWidth { get; set; }

		[WritableValue]
		public double HostHeight { get; set; }

		[WritableValue]
		public SilverWindowState WindowState { get; set; }
	}
}
