namespace NorbeTix.UI.Core
{
	/// <summary>
	/// Where the label sits relative to the editor.
	/// </summary>
	public enum PropertyEditorLabelPlacement
	{
		None,
		Left,
		Top,
		/// <summary>Left of the editor, aligned with its top (for editors taller than one line).</summary>
		LeftTop,
		/// <summary>In a column of its own before the editor.</summary>
		Column,
		/// <summary>Same as Top.</summary>
		Above = Top,
		/// <summary>Same as Left.</summary>
		OnLeft = Left,
		/// <summary>Same as None.</summary>
		Hidden = None
	}
}
