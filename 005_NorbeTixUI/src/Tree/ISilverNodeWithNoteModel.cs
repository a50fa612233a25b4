namespace NorbeTix.UI.Tree
{
	/// <summary>
	/// A node that carries a note to show beside its label.
	/// </summary>
	public interface ISilverNodeWithNoteModel : ISilverNodeModel
	{
		string Note { get; }
	}
}
