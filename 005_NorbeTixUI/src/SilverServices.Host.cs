using System.Windows;

namespace NorbeTix.UI
{
	public static partial class SilverServices
	{
		/// <summary>
		/// The element the application shows itself in (its root visual); null before it is set.
		/// </summary>
		public static FrameworkElement Host
		{
			get
			{
				Application app = Application.Current;
				return app == null ? null : app.RootVisual as FrameworkElement;
			}
		}
	}
}
