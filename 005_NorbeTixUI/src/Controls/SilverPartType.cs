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
		Chromeless
	}
}
