namespace NorbeTix.UI.Controls.RichText
{
	/// <summary>
	/// How much of the toolbar is shown.
	/// </summary>
	public enum ToolbarDisplayMode
	{
		Full,
		Simple,
		None,
		/// <summary>Same as Full (the whole toolbar, always shown).</summary>
		Always = Full,
		/// <summary>Same as Full.</summary>
		Permanent = Full,
		/// <summary>Same as Simple (the small, one-row toolbar).</summary>
		CondensedToolbarOnly = Simple,
		/// <summary>Same as Simple.</summary>
		SingleRow = Simple
	}
}
