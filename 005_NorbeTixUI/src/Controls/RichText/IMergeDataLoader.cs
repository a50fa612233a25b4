using DecisionsFramework.Utilities;

namespace NorbeTix.UI.Controls.RichText
{
	/// <summary>
	/// Supplies merge-field data and labels for a given path.
	/// </summary>
	public interface IMergeDataLoader
	{
    /// <summary>
		/// If the data loader is loading
		/// </summary>
		bool IsLoadingAsync
		{
			get;
		}
		string[] LoadData(string path);
		string GetLabel(string path);
	}
}
