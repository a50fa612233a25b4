namespace NorbeTix.UI.Core
{
	/// <summary>
	/// Where the label sits relative to the editor.
	/// </summary>
	public enum PropertyEditorLabelPlacement
	{
		None,
		Left,
		Top
	}
}
