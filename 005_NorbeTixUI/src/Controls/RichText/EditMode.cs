namespace NorbeTix.UI.Controls.RichText
{
	/// <summary>
	/// The current value for the rich text editor
	/// </summary>
	public enum EditMode
	{
		/// <summary>
		/// Which representation the rich text editor is currently editing.
		/// </summary>
		Html,
		Text
	}
}
