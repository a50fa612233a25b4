namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// The role a part plays in the layout.
	/// </summary>
	public enum SilverPartType
	{
		BaseContent,
		Container,
		Child,
		Chromeless,
		/// <summary>
		/// A part placed as the content of a page (e.g. a report on a report page).
		/// </summary>
		PageContent
	}
}
