namespace NorbeTix.UI.Controls.RichText
{
	/// <summary>
	/// A merge data loader that also tells whether the merged text may be formatted (the merge
	/// editor turns formatting on or off by it).
	/// </summary>
	public interface IMergeDataLoaderWithFormatOption : IMergeDataLoader
	{
		bool AllowFormatting { get; }
	}
}
