/*
 * A merge data loader that adds factory categories and factory data, looked up by path.
 */
namespace NorbeTix.UI.Controls.RichText
{
	public interface IMergeFactoryDataLoader : IMergeDataLoader
	{
		string[] LoadFactoryCategories(string path);
		string[] LoadFactoryData(string path);
	}
}
