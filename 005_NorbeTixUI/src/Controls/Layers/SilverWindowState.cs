namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// The window state
	/// </summary>
	public enum SilverWindowState
	{
		/// <summary>
		/// Default state, using the window's own size and position.
		/// </summary>
		Normal,
		/// <summary>
		/// Maximized to the bounds of its container
		/// </summary>
		Maximized
	}
}
