namespace NorbeTix.UI.Controls.RichText
{
	/// <summary>
	/// How much of the toolbar is shown.
	/// </summary>
	public enum ToolbarDisplayMode
	{
		Full,
		Simple,
		None
	}
}
